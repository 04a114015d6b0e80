using System;
using System.Reflection;
using System.Collections;

namespace RalsaBex.QA.UnitTestFramework
{
	/// <summary>
	/// Base class of every test class. Its tests are the public instance methods that the class
	/// itself declares, without parameters and other than property accessors.
	/// </summary>
	public class TestCase
	{
		/// <summary>
		/// Set to stop a run before the next method; the panel's run loops clear it afterwards.
		/// </summary>
		public static bool StoppingFlag = false;

		private ArrayList testList = new ArrayList();
		private bool selected = true;
		private object tag;

		public TestCase()
		{
			MethodInfo[] methods = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			foreach(MethodInfo method in methods)
			{
				if(method.GetParameters().Length == 0 && !method.IsSpecialName)
					testList.Add(new TestMethod(method));
			}
		}

		public string Name
		{
			get {return GetType().FullName;}
		}

		public bool Selected
		{
			get {return selected;}
			set {selected = value;}
		}

		public object Tag
		{
			get {return tag;}
			set {tag = value;}
		}

		public ArrayList TestList
		{
			get {return testList;}
		}

		/// <summary>
		/// Runs the selected methods in turn and reports each to the listener, inside the case's
		/// own events.
		/// </summary>
		public void RunTest(TestListener listener)
		{
			listener.CaseStarted(this);
			Exception failure = null;
			foreach(TestMethod testMethod in testList)
			{
				if(StoppingFlag)
					break;
				if(!testMethod.Selected)
					continue;

				listener.TestStarted(testMethod);
				Exception ex = null;
				try
				{
					testMethod.Method.Invoke(this, new object[0]);
				}
				catch(TargetInvocationException tie)
				{
					ex = tie.InnerException;
				}
				if(ex == null)
					listener.TestSucceeded(testMethod);
				else
				{
					failure = ex;
					listener.TestFailed(testMethod, ex);
				}
			}
			if(failure == null)
				listener.CaseSucceeded(this);
			else
				listener.CaseFailed(this, failure);
		}
	}
}
