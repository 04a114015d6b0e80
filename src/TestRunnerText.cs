/*
 * Runs each selected case of a suite, passing itself as the listener so that its callbacks record
 * timings and results for each method, then prints a summary through Trace. CaseStarted puts a
 * case marker into the same list that test results go into, so the summary can print case headers
 * in order. A single start time is shared, so each test must finish before the next one starts.
 */
using System;
using System.Diagnostics;
using System.Collections;
using RalsaBex;

namespace RalsaBex.QA.UnitTestFramework
{
	/// <summary>
	/// Summary description for TestRunnerText.
	/// </summary>
	public class TestRunnerText : TestListener, TestRunner
	{
		/// <summary>
		/// Milliseconds derived from DateTime ticks, set by TestStarted and read by the success or
		/// failure callback.
		/// </summary>
		private long startTime;
		private ArrayList results = new ArrayList();

		public TestRunnerText()
		{
		}

		public virtual void Run(TestSuite suite)
		{			
			// Results from earlier runs are dropped, so GetResults reflects only the latest run.
			results.Clear();
			foreach(TestCase testCase in suite.CaseList)
			{
				if(testCase.Selected)
					testCase.RunTest(this);
			}

			Trace.WriteLine("\n========================== Test Results ============================\n");
			TestResult[] testResults = GetResults();
            	
			int successful = 0;
			int failed = 0;
			int totalMilliseconds = 0;
			foreach(TestResult testResult in testResults)
			{
				// Case markers only start a new header and add no time or count.
				if(testResult is TestCaseResult)
				{
					Trace.WriteLine("");
					Trace.WriteLine("Case: " + testResult.methodName + ":");
					continue;				
				}

				totalMilliseconds += testResult.milliseconds;

				// For example, 1234 ms prints as 1.23 sec.
				string timeString = ((double)testResult.milliseconds/1000).ToString("f2") + " sec";

				string  msg = "    " + testResult.methodName;										

				if(testResult.testState)
				{
					msg = Padding(msg, 40) + Padding("OK", 8) + timeString;
					Trace.WriteLine(msg);
					successful ++;
				}
				else
				{
					msg = Padding(msg, 40) + Padding("Failed", 8)+ timeString;
					Trace.WriteLine(msg);
					failed ++;
				}
			}

			string totalTimeString = ((double)totalMilliseconds/1000).ToString("f1") + " sec";
			Trace.WriteLine("\nTotal: Successful Tests: " + successful + "   Failed Tests: " + failed + "   Time: "+ totalTimeString );
            Trace.WriteLine("");
		}
		
		public TestResult[] GetResults()
		{
			return (TestResult[])results.ToArray(typeof(TestResult));
		}

		#region TestListener Members

		public void TestStarted(TestMethod testMethod)
		{
			Trace.Write(Padding("   " + testMethod.Method.Name, 40));
			// Ticks are 100 ns, so dividing by 10000 gives milliseconds.
			startTime = DateTime.Now.Ticks/10000;
		}

		public void TestSucceeded(TestMethod testMethod)
		{
			int totalTime = (int)(DateTime.Now.Ticks /10000 - startTime);

			results.Add(new TestResult(testMethod.Method.Name, totalTime));
			Trace.WriteLine("OK");
		}

		public void TestFailed(TestMethod testMethod,  Exception ex)
		{
			int totalTime = (int)(DateTime.Now.Ticks /10000 - startTime);

			results.Add(new TestResult(testMethod.Method.Name, ex, totalTime));
			Trace.WriteLine("failed:\n      " + ex.ToString());
			Trace.WriteLine(ex.StackTrace);
		}

		#endregion

		#region TestListener Members


		public void CaseStarted(TestCase testCase)
		{
			results.Add(new TestCaseResult(testCase.Name));
		}

		public void CaseFailed(TestCase testCase, Exception ex)
		{
			Trace.WriteLine("Case: " + testCase.Name + " failed: " + ex.ToString());
		}

		public void CaseSucceeded(TestCase testCase)
		{
			Trace.WriteLine("Case: " + testCase.Name + " OK");
		}

		#endregion

		/// <summary>
		/// Pads with trailing spaces up to length but never truncates: "OK" padded to 8 gives OK
		/// plus six spaces, while a string longer than length is returned unchanged.
		/// </summary>
		public static string Padding(string str, int length)
		{
			int remaining = length - str.Length;
			if(remaining > 0)
				str += new string(' ', remaining);

			return str;
		}

	}

	


}
