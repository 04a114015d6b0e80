using System;

namespace RalsaBex.QA.UnitTestFramework
{
	/// <summary>
	/// Marks the start of a case in the results; it holds the case's name.
	/// </summary>
	public class TestCaseResult : TestResult
	{
		public TestCaseResult(string name) : base(name, 0)
		{
		}
	}
}
