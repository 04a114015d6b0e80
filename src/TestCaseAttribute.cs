using System;

namespace RalsaBex.QA.UnitTestFramework
{
	/// <summary>
	/// Marks a class as a test case, so that TestSuite.AddCases takes it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TestCaseAttribute : Attribute
	{
	}
}
