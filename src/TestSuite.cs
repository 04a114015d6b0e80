/*
 * Holds test cases, added one by one or by scanning an assembly, and sets the selection flags that
 * a runner checks before running a case.
 */
using System;
using System.Reflection;
using System.Collections;
using RalsaBex;
using System.Diagnostics;

namespace RalsaBex.QA.UnitTestFramework
{
	/// <summary>
	/// Summary description for TestSuite.
	/// </summary>
	public class TestSuite
	{
		private ArrayList caseList = new ArrayList();
		public TestSuite()
		{		
		}

		public void SelectAllCases(bool selected)
		{
			foreach(TestCase testCase in caseList)
			{
				testCase.Selected = selected;
				foreach(TestMethod testMethod in testCase.TestList)
				{
					testMethod.Selected = selected;
				}
			}
			

		}

		public ArrayList CaseList 
		{
			get {return caseList;}
		}

		public void SelectCase(string name)
		{
			foreach(TestCase testCase in caseList)
			{
				// Matches on the suffix after a dot, so Foo matches A.Foo but not A.BFoo; only the
				// first match is selected, and the other cases keep their flags.
				if(testCase.Name.EndsWith("."+name))
				{
					testCase.Selected = true;
					foreach(TestMethod testMethod in testCase.TestList)
					{
						testMethod.Selected = true;
					}
					break;
				}
			}
		}


		public virtual void AddCase(TestCase testCase)
		{
			this.caseList.Add(testCase);
		}

		public virtual void AddCases(Assembly asm)
		{
			Type[] types = asm.GetExportedTypes();

			for(int i = 0; i < types.Length; i++)
			{

				// Only exported types that declare the attribute directly, not through
				// inheritance, are created through their parameterless constructor; types without
				// one are skipped with a trace message.
				if(! types[i].IsDefined(typeof(TestCaseAttribute), false))
					continue;

				Type testCaseType = types[i];
				ConstructorInfo ctr = testCaseType.GetConstructor(new Type[0]);
				if(ctr != null)
				{
					AddCase((TestCase)ctr.Invoke(new object[0]));
				}
				else
					Trace.WriteLine("TestCase class " + types[i].ToString() + " must privde a default constructor without arguments");
			}
		}

	}
}
