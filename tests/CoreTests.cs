/*
 * Checks the framework's core without the panel: how TestSuite picks and selects cases and
 * methods, the order of events TestCase.RunTest sends to a listener, and the results and summary
 * of TestRunnerText. Parallel runs are off for the assembly because these tests share static state
 * with the panel tests: TestCase.StoppingFlag, Stopper.Ran, Stopper.Hook and the global Trace
 * listeners.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using RalsaBex.QA.UnitTestFramework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalsaBex.QA.UnitTestFramework.Tests
{
	public class CoreTests
	{
		/// <summary>
		/// Records each listener call as its event name and subject, in call order, and each
		/// exception passed, so that tests can compare whole sequences.
		/// </summary>
		class Recorder : TestListener
		{
			public ArrayList Events = new ArrayList();
			public ArrayList Errors = new ArrayList();
			public void CaseStarted(TestCase testCase) { Events.Add("CaseStarted " + testCase.Name); }
			public void CaseSucceeded(TestCase testCase) { Events.Add("CaseSucceeded " + testCase.Name); }
			public void CaseFailed(TestCase testCase, Exception ex) { Events.Add("CaseFailed " + testCase.Name); Errors.Add(ex); }
			public void TestStarted(TestMethod testMethod) { Events.Add("TestStarted " + testMethod.Method.Name); }
			public void TestSucceeded(TestMethod testMethod) { Events.Add("TestSucceeded " + testMethod.Method.Name); }
			public void TestFailed(TestMethod testMethod, Exception ex) { Events.Add("TestFailed " + testMethod.Method.Name); Errors.Add(ex); }
		}

		static string[] Names(ArrayList list)
		{
			ArrayList names = new ArrayList();
			foreach(object o in list)
				names.Add(o is TestCase ? ((TestCase)o).Name : ((TestMethod)o).Method.Name);
			return (string[])names.ToArray(typeof(string));
		}

		[Fact]
		public void AddCasesTakesMarkedCasesWithDefaultConstructorAndTheirTestMethods()
		{
			TestSuite suite = new TestSuite();
			suite.AddCases(typeof(X.A.B).Assembly);

			string[] names = Names(suite.CaseList);
			Array.Sort(names);
			// The marked X.NoDefault, which has no parameterless constructor, and Y.Unmarked are
			// both left out.
			Assert.Equal(new string[] { "X.A.B", "X.Stopper" }, names);
			// The sort changed only the copy, so the index is looked up in a fresh list that
			// follows the order of CaseList.
			TestCase b = (TestCase)suite.CaseList[Array.IndexOf(Names(suite.CaseList), "X.A.B")];
			// The property getter, the method with a parameter and the static method are not
			// tests, by the filter in TestCase's constructor.
			Assert.Equal(new string[] { "Passes", "Fails" }, Names(b.TestList));
			Assert.True(b.Selected && ((TestMethod)b.TestList[0]).Selected);
		}

		[Fact]
		public void SelectCaseSelectsTheCaseByShortNameWithItsMethods()
		{
			TestSuite suite = new TestSuite();
			suite.AddCase(new X.A.B());
			suite.AddCase(new X.Stopper());
			suite.SelectAllCases(false);
			suite.SelectCase("Stopper");

			TestCase b = (TestCase)suite.CaseList[0], stopper = (TestCase)suite.CaseList[1];
			Assert.False(b.Selected || ((TestMethod)b.TestList[0]).Selected);
			Assert.True(stopper.Selected && ((TestMethod)stopper.TestList[1]).Selected);
		}

		[Fact]
		public void RunTestReportsEachMethodInsideTheCaseAndTheMethodsOwnException()
		{
			Recorder recorder = new Recorder();
			new X.A.B().RunTest(recorder);

			Assert.Equal(new object[] { "CaseStarted X.A.B", "TestStarted Passes", "TestSucceeded Passes",
				"TestStarted Fails", "TestFailed Fails", "CaseFailed X.A.B" }, recorder.Events.ToArray());
			// Invoke's TargetInvocationException is unwrapped, and the case's failure is that same
			// exception object.
			Assert.IsType<InvalidOperationException>(recorder.Errors[0]);
			Assert.Same(recorder.Errors[0], recorder.Errors[1]);
		}

		[Fact]
		public void RunTestSkipsUnselectedMethods()
		{
			X.A.B b = new X.A.B();
			((TestMethod)b.TestList[1]).Selected = false;
			Recorder recorder = new Recorder();
			b.RunTest(recorder);

			// The disabled Fails gets no events at all, and with no failure recorded the case
			// succeeds.
			Assert.Equal(new object[] { "CaseStarted X.A.B", "TestStarted Passes", "TestSucceeded Passes",
				"CaseSucceeded X.A.B" }, recorder.Events.ToArray());
		}

		[Fact]
		public void RunTestStopsBeforeTheNextMethodOnceStoppingFlagIsSet()
		{
			X.Stopper.Ran.Clear();
			// Hook runs inside First, so the flag is set mid-run and the loop breaks before
			// Second; the finally resets the shared static flag for later tests.
			X.Stopper.Hook = delegate { TestCase.StoppingFlag = true; };
			try
			{
				new X.Stopper().RunTest(new Recorder());
				Assert.Equal(new object[] { "First" }, X.Stopper.Ran.ToArray());
			}
			finally
			{
				TestCase.StoppingFlag = false;
			}
		}

		[Fact]
		public void TestRunnerTextRunsSelectedCasesAndPrintsTheSummary()
		{
			TestSuite suite = new TestSuite();
			suite.AddCase(new X.A.B());
			TestCase stopper = new X.Stopper();
			stopper.Selected = false;
			suite.AddCase(stopper);
			StringWriter output = new StringWriter();
			TextWriterTraceListener listener = new TextWriterTraceListener(output);
			Trace.Listeners.Add(listener);
			TestRunnerText runner = new TestRunnerText();
			try
			{
				((TestRunner)runner).Run(suite);
			}
			finally
			{
				// Removed even when the run throws, since Trace.Listeners is global.
				Trace.Listeners.Remove(listener);
			}

			TestResult[] results = runner.GetResults();
			// One TestCaseResult opens X.A.B, then one result each for Passes and Fails; the
			// unselected Stopper adds none.
			Assert.Equal(3, results.Length);
			Assert.IsType<TestCaseResult>(results[0]);
			Assert.True(results[1].testState);
			Assert.False(results[2].testState);
			string text = output.ToString();
			Assert.Contains("Case: X.A.B:", text);
			Assert.Contains("Total: Successful Tests: 1   Failed Tests: 1", text);
			Assert.DoesNotContain("Stopper", text);
		}
	}
}
