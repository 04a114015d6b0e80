using System;
using RalsaBex.QA.UnitTestFramework;

namespace Example.Numbers
{
	/// <summary>
	/// Sample case: arithmetic, with one test that fails on purpose.
	/// </summary>
	[TestCase]
	public class ArithmeticTest : TestCase
	{
		public void Addition()
		{
			if(2 + 2 != 4)
				throw new Exception("2 + 2 is not 4");
		}

		public void Division()
		{
			if(7 / 2 != 3.5)
				throw new Exception("7 / 2 is " + (7 / 2) + ", not 3.5: integer division");
		}
	}
}

namespace Example.Text
{
	/// <summary>
	/// Sample case: strings.
	/// </summary>
	[TestCase]
	public class StringTest : TestCase
	{
		public void Upper()
		{
			if("abc".ToUpper() != "ABC")
				throw new Exception("ToUpper failed");
		}

		public void Split()
		{
			if("a.b.c".Split('.').Length != 3)
				throw new Exception("Split failed");
		}
	}
}
