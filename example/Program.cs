using System;
using System.Diagnostics;
using RalsaBex.QA.UnitTestFramework;

namespace Example
{
	/// <summary>
	/// Runs the test cases of this assembly: "-text [NAME]" as text on the console, else in the panel.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			TestSuite suite = new TestSuite();
			suite.AddCases(typeof(Program).Assembly);

			TestRunner runner;
			if(args.Length > 0 && args[0] == "-text")
			{
				Trace.Listeners.Add(new ConsoleTraceListener());
				if(args.Length > 1)
				{
					suite.SelectAllCases(false);
					suite.SelectCase(args[1]);
				}
				runner = new TestRunnerText();
			}
			else
				runner = new TestRunnerPanel("Example");

			runner.Run(suite);
		}
	}
}
