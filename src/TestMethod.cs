/*
 * Pairs one reflected test method with a selection flag and a free tag; TestCase.RunTest invokes
 * Method and skips the method while Selected is false.
 */
using System;
using System.Reflection;

namespace RalsaBex.QA.UnitTestFramework
{
	/// <summary>
	/// One test method of a test case.
	/// </summary>
	public class TestMethod
	{
		private MethodInfo method;
		private bool selected = true;
		private object tag;

		public TestMethod(MethodInfo method)
		{
			this.method = method;
		}

		public MethodInfo Method
		{
			get {return method;}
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
	}
}
