using System;

namespace RalsaBex.QA.UnitTestFramework
{
	/// <summary>
	/// The result of one test method: its name, its time and whether it passed.
	/// </summary>
	public class TestResult
	{
		public string methodName;
		public int milliseconds;
		public bool testState;

		public TestResult(string methodName, int milliseconds)
		{
			this.methodName = methodName;
			this.milliseconds = milliseconds;
			this.testState = true;
		}

		public TestResult(string methodName, Exception ex, int milliseconds)
		{
			this.methodName = methodName;
			this.milliseconds = milliseconds;
			this.testState = false;
		}
	}
}
