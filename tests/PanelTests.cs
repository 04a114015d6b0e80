/*
 * Drives the real TestRunnerPanel through its own controls: Show builds a panel over a suite, runs
 * the test body from the panel's Shown event, closes it and rethrows any failure once Run has
 * returned. The helpers reach controls by name, tree nodes by their text path and context menu
 * items by text. Each test starts with the settings file deleted, so a panel loads defaults unless
 * an earlier panel in the same test saved them on close.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using RalsaBex.QA.UnitTestFramework;
using Xunit;

namespace RalsaBex.QA.UnitTestFramework.Tests
{
	/// <summary>
	/// Opens the real panel (under Xvfb) and drives it through its own controls from its Shown event.
	/// </summary>
	public class PanelTests
	{
		/// <summary>
		/// xUnit builds a new instance per test, so this resets the Stopper statics and the saved
		/// settings before every test; the empty Hook lets First finish normally.
		/// </summary>
		public PanelTests()
		{
			File.Delete("TestRunnerPanel.xml");
			X.Stopper.Ran.Clear();
			X.Stopper.Hook = delegate {};
		}

		static TestSuite Suite()
		{
			TestSuite suite = new TestSuite();
			suite.AddCase(new X.A.B());
			suite.AddCase(new X.Stopper());
			suite.AddCase(new Y.Unmarked());
			return suite;
		}

		/// <summary>
		/// Close is called even when the body throws, so that Run can return; the captured error is
		/// then rethrown with its original stack trace.
		/// </summary>
		static void Show(TestSuite suite, Action<TestRunnerPanel> act)
		{
			TestRunnerPanel panel = new TestRunnerPanel("X");
			Exception error = null;
			panel.Shown += delegate
			{
				try { act(panel); }
				catch(Exception ex) { error = ex; }
				panel.Close();
			};
			panel.Run(suite);
			if(error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		static Control Find(Form panel, string name)
		{
			return panel.Controls.Find(name, true)[0];
		}

		static void Click(Form panel, string name)
		{
			((Button)Find(panel, name)).PerformClick();
		}

		/// <summary>
		/// Walks the tree one level per path element: for A, B, Passes it takes root A, then its
		/// child B, then Passes. A step with no match leaves node null, and node.Nodes then throws.
		/// </summary>
		static TreeNode Node(Form panel, params string[] path)
		{
			TreeNodeCollection nodes = ((TreeView)Find(panel, "treeView1")).Nodes;
			TreeNode node = null;
			foreach(string text in path)
			{
				node = null;
				foreach(TreeNode child in nodes)
					if(child.Text == text)
						node = child;
				nodes = node.Nodes;
			}
			return node;
		}

		static void Menu(Form panel, TreeNode node, string text)
		{
			TreeView tree = (TreeView)Find(panel, "treeView1");
			// The node is selected first, as the menu items act on the tree's selected node.
			tree.SelectedNode = node;
			foreach(MenuItem item in tree.ContextMenu.MenuItems)
				if(item.Text == text)
					item.PerformClick();
		}

		static void AssertCounters(Form panel, string passed, string failed)
		{
			Assert.Equal(passed, Find(panel, "passedCntLabel").Text);
			Assert.Equal(failed, Find(panel, "failedCntLabel").Text);
		}

		[Fact]
		public void TreeShowsFoldersCasesAndMethodsUnderThePrefix()
		{
			Show(Suite(), delegate(TestRunnerPanel panel)
			{
				TreeView tree = (TreeView)Find(panel, "treeView1");
				// The panel's prefix X is dropped: X.A.B becomes folder A holding case B,
				// X.Stopper a root case, and Y.Unmarked, outside the prefix, adds no root.
				Assert.Equal(2, tree.Nodes.Count);
				TreeNode folder = Node(panel, "A");
				Assert.Null(folder.Tag);
				Assert.IsType<X.A.B>(Node(panel, "A", "B").Tag);
				Assert.Equal(new string[] { "Passes", "Fails" }, new string[] { folder.Nodes[0].Nodes[0].Text, folder.Nodes[0].Nodes[1].Text });
				Assert.IsType<X.Stopper>(Node(panel, "Stopper").Tag);
			});
		}

		[Fact]
		public void RunEnabledCountsAndColoursTheResults()
		{
			Show(Suite(), delegate(TestRunnerPanel panel)
			{
				Click(panel, "runSelected");
				// Passes, First and Second pass and Fails fails; Y.Unmarked declares no methods of
				// its own, so it adds none.
				AssertCounters(panel, "3", "1");
				Assert.Equal(Color.Green, Node(panel, "A", "B", "Passes").ForeColor);
				Assert.Equal(Color.Red, Node(panel, "A", "B", "Fails").ForeColor);
				Assert.Equal(Color.Red, Node(panel, "A", "B").ForeColor);
				// A failed method turns its case and the folder above it red.
				Assert.Equal(Color.Red, Node(panel, "A").ForeColor);
				Assert.Equal(Color.Green, Node(panel, "Stopper").ForeColor);
			});
		}

		[Fact]
		public void DisabledTestsDoNotRunAndTheContextMenuEnablesAndDisablesOneNode()
		{
			Show(Suite(), delegate(TestRunnerPanel panel)
			{
				Click(panel, "disableAllBtn");
				Click(panel, "runSelected");
				AssertCounters(panel, "0", "0");
				Assert.Empty(X.Stopper.Ran);

				Menu(panel, Node(panel, "A", "B"), "Enable");
				// Enabling the case re-enables its methods, shown black; a disabled method is
				// shown gray.
				Assert.Equal(Color.Black, Node(panel, "A", "B", "Fails").ForeColor);
				Menu(panel, Node(panel, "A", "B", "Fails"), "Disable");
				Assert.Equal(Color.Gray, Node(panel, "A", "B", "Fails").ForeColor);
				Click(panel, "runSelected");
				// Only Passes runs now: Fails is disabled and Stopper is still disabled from
				// Disable All.
				AssertCounters(panel, "1", "0");
			});
		}

		[Fact]
		public void ContextMenuRunRunsOnlyTheSelectedMethod()
		{
			Show(Suite(), delegate(TestRunnerPanel panel)
			{
				Menu(panel, Node(panel, "Stopper", "Second"), "Run");
				AssertCounters(panel, "1", "0");
				Assert.Equal(new object[] { "Second" }, X.Stopper.Ran.ToArray());
			});
		}

		[Fact]
		public void StopTestingStopsTheRunBeforeTheNextMethod()
		{
			Show(Suite(), delegate(TestRunnerPanel panel)
			{
				// Stop is pressed from inside First, so the run ends before Second, and afterwards
				// the panel has cleared the flag again.
				X.Stopper.Hook = delegate { Click(panel, "stopTestBtn"); };
				Click(panel, "runSelected");
				Assert.Equal(new object[] { "First" }, X.Stopper.Ran.ToArray());
				Assert.False(TestCase.StoppingFlag);
			});
		}

		[Fact]
		public void SelectFailedEnablesExactlyTheFailedMethods()
		{
			TestSuite suite = Suite();
			Show(suite, delegate(TestRunnerPanel panel)
			{
				Click(panel, "runSelected");
				Click(panel, "selectFailedBtn");
				foreach(TestCase testCase in suite.CaseList)
					foreach(TestMethod method in testCase.TestList)
						Assert.Equal(method.Method.Name == "Fails", method.Selected);
			});
		}

		[Fact]
		public void CollapseAllAndExpandAll()
		{
			Show(Suite(), delegate(TestRunnerPanel panel)
			{
				Node(panel, "A").Expand();
				// With A expanded, the first click collapses all and relabels the button; the
				// second expands every level.
				Click(panel, "expandBtn");
				Assert.False(Node(panel, "A").IsExpanded);
				Assert.Equal("Expand All", Find(panel, "expandBtn").Text);
				Click(panel, "expandBtn");
				Assert.True(Node(panel, "A").IsExpanded && Node(panel, "A", "B").IsExpanded);
			});
		}

		[Fact]
		public void RepeatsThatAreNotANumberRunOnceAndAreSavedAsOne()
		{
			Show(Suite(), delegate(TestRunnerPanel panel)
			{
				Find(panel, "repeatsTbox").Text = "";
				Click(panel, "runSelected");
				AssertCounters(panel, "3", "1");
				// This invalid value is saved on close, and the next panel restores it as 1.
				Find(panel, "repeatsTbox").Text = "x";
			});
			Show(Suite(), delegate(TestRunnerPanel panel)
			{
				Assert.Equal("1", Find(panel, "repeatsTbox").Text);
			});
		}

		[Fact]
		public void CloseSavesTheSettingsThatTheNextPanelRestores()
		{
			Show(Suite(), delegate(TestRunnerPanel panel)
			{
				// Closing saves which method is disabled, which nodes are expanded and the repeat
				// count; the second panel restores all three over a fresh suite.
				Menu(panel, Node(panel, "A", "B", "Fails"), "Disable");
				Node(panel, "A", "B").Expand();
				Find(panel, "repeatsTbox").Text = "3";
			});
			Assert.True(File.Exists("TestRunnerPanel.xml"));

			TestSuite suite = Suite();
			Show(suite, delegate(TestRunnerPanel panel)
			{
				TestCase b = (TestCase)suite.CaseList[0];
				Assert.True(((TestMethod)b.TestList[0]).Selected);
				Assert.False(((TestMethod)b.TestList[1]).Selected);
				Assert.True(Node(panel, "A", "B").IsExpanded);
				Assert.False(Node(panel, "Stopper").IsExpanded);
				Assert.Equal("3", Find(panel, "repeatsTbox").Text);
			});
		}
	}
}
