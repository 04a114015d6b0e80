/*
 * Callbacks a runner receives as test cases and their test methods start, succeed or fail, with
 * the exception passed on failure.
 */
using System;

namespace RalsaBex.QA.UnitTestFramework
{
	/// <summary>
	/// Summary description for TestListener.
	/// </summary>
	public interface TestListener
	{
		void CaseStarted(TestCase testCase);
		void CaseSucceeded(TestCase testCase);
		void CaseFailed(TestCase testCase,  Exception ex);
		void TestStarted(TestMethod testMethod);
		void TestSucceeded(TestMethod testMethod);
		void TestFailed(TestMethod testMethod, Exception ex);
	
	}
}
