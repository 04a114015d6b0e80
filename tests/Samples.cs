using System;
using System.Collections;
using RalsaBex.QA.UnitTestFramework;

// The sample cases that the tests run. AddCases on this assembly finds X.A.B and X.Stopper.
namespace X.A
{
	[TestCase]
	public class B : TestCase
	{
		public void Passes() {}
		public void Fails() { throw new InvalidOperationException("fails"); }
		public int NotATest { get { return 0; } }
		public void AlsoNotATest(int i) {}
		public static void StaticNotATest() {}
	}
}

namespace X
{
	[TestCase]
	public class Stopper : TestCase
	{
		public static Action Hook;
		public static ArrayList Ran = new ArrayList();
		public void First() { Ran.Add("First"); Hook(); }
		public void Second() { Ran.Add("Second"); }
	}

	[TestCase]
	public class NoDefault : TestCase
	{
		public NoDefault(int i) {}
	}
}

namespace Y
{
	public class Unmarked : X.A.B {}
}
