namespace RalsaBex.QA.UnitTestFramework
{
	/// <summary>
	/// Summary description for TestRunner.
	/// </summary>
	public interface TestRunner
	{
		/// <summary>
		/// Runs the cases of the suite and reports their results.
		/// </summary>
		void Run(TestSuite suite);
	}
}
