/*
 * Shows a suite's test cases in a Windows Forms tree grouped by their dot-separated names, lets
 * the user enable or disable cases and methods, runs them and colours each node by its result. Run
 * builds the tree and links each node and its test object both ways through their Tag fields. It
 * then restores settings from an XML file and shows the form modally; closing the form writes the
 * settings back. The form passes itself to TestCase.RunTest as the listener, and its callbacks
 * recolour nodes, update the counters and call Application.DoEvents so the window repaints during
 * a run. Node colour doubles as state: black is enabled, gray disabled, green passed and red
 * failed, and several methods read the colour back instead of the Selected flags.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
namespace RalsaBex.QA.UnitTestFramework {
    public class TestRunnerPanel : System.Windows.Forms.Form, TestRunner, TestListener {
        #region windows form components
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button disableAllBtn;
        private System.Windows.Forms.Button closeBtn;
        private System.Windows.Forms.Button enableAllBtn;
        private System.Windows.Forms.Button runSelected;
        private System.Windows.Forms.Button stopTestBtn;
		private System.Windows.Forms.ContextMenu treeCtxMenu;
		private System.Windows.Forms.MenuItem enableTestsMI;
		private System.Windows.Forms.MenuItem disableTestsMI;
		private System.Windows.Forms.MenuItem runTestsMI;
		private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label passedCntLabel;
        private System.Windows.Forms.Label failedCntLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label totalTimeLabel;
        private System.Windows.Forms.Button selectFailedBtn;
        private System.Windows.Forms.Button expandBtn;
        private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox repeatsTbox;
        #endregion
        #region variables
        private System.ComponentModel.Container components = null;

		private TestSuite suite;
		/// <summary>
		/// Start of the current test in milliseconds: DateTime ticks are 100 ns, so dividing by
		/// 10000 gives ms, truncated to int.
		/// </summary>
		private int testBegin;
		/// <summary>
		/// Sum of per-test durations in milliseconds for the current run, shown in seconds by
		/// ShowCounters.
		/// </summary>
		private int totalTime;
		private int passedCnt;
		private int failedCnt;
		/// <summary>
		/// Namespace prefix stripped from case names; cases outside it get no tree node.
		/// </summary>
		private string commonPrefix="";
        #endregion

        #region Constructor
        /// <summary>
        /// A null prefix keeps the empty default, which puts every case in the tree.
        /// </summary>
        public TestRunnerPanel(string commonPrefix) {
			if(commonPrefix!=null)
				this.commonPrefix=commonPrefix;
		}
        #endregion
        #region TestRunner Interface
		/// <summary>
		/// Controls are created here rather than in the constructor, so the form only works after
		/// Run. Example: prefix "A.B" and case "A.B.Core.Parser" give name "Core.Parser" and parts
		/// ["Core","Parser"]. A folder node "Core" with a null Tag is found or created, then
		/// "Parser" is added under it, tagged with the case, with one child per test method.
		/// </summary>
		public void Run(TestSuite suite){      
			InitializeComponent();
			this.suite=suite;

			treeView1.SuspendLayout();
			foreach(TestCase testCase in suite.CaseList) {
				string name = testCase.Name;
				// The trailing dot keeps "A.Bx.Thing" out when the prefix is "A.B".
				if(commonPrefix.Length>0 && !name.StartsWith(commonPrefix+".")) continue;
				if(commonPrefix.Length>0) name = name.Substring(commonPrefix.Length+1);
				string[] parts = name.Split(new char[]{'.'});
				TreeNodeCollection nodes = treeView1.Nodes;
				// Every part but the last becomes a folder node with a null Tag, matched by text
				// at each level, so cases sharing a namespace share folders.
				for(int i=0;i<parts.Length-1;i++) {
					TreeNode theNode = null;
					foreach(TreeNode n in nodes) {
						if(n.Text==parts[i]) {
							theNode = n;
							break;
						}
					}
					if(theNode==null) {
						theNode = new TreeNode(parts[i]);
						nodes.Add(theNode);
					}
					nodes = theNode.Nodes;
				}
				TreeNode newNode = new TreeNode(parts[parts.Length-1]);
				newNode.Tag = testCase;
				// The back link lets the listener callbacks go from a test object to its node.
				testCase.Tag = newNode;
				foreach(TestMethod method in testCase.TestList) {
					TreeNode node = new TreeNode(method.Method.Name);
					node.Tag = method;
					newNode.Nodes.Add(node);
					method.Tag = node;
				}
				nodes.Add(newNode);
			}


			// Needs the finished tree, because it reaches nodes through testCase.Tag and ends by
			// recolouring the tree.
			LoadConfig();
			treeView1.ResumeLayout(false);
			treeView1.DoubleClick += new EventHandler(treeView1_DoubleClick);
			// Blocks until the form closes; every test run happens inside event handlers on this
			// UI thread.
			ShowDialog();
		}
        #endregion
        //-------------------
        #region windows designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
			this.treeCtxMenu = new System.Windows.Forms.ContextMenu();
			this.enableTestsMI = new System.Windows.Forms.MenuItem();
			this.disableTestsMI = new System.Windows.Forms.MenuItem();
			this.runTestsMI = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.repeatsTbox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.expandBtn = new System.Windows.Forms.Button();
			this.selectFailedBtn = new System.Windows.Forms.Button();
			this.totalTimeLabel = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.failedCntLabel = new System.Windows.Forms.Label();
			this.passedCntLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.stopTestBtn = new System.Windows.Forms.Button();
			this.runSelected = new System.Windows.Forms.Button();
			this.enableAllBtn = new System.Windows.Forms.Button();
			this.closeBtn = new System.Windows.Forms.Button();
			this.disableAllBtn = new System.Windows.Forms.Button();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeCtxMenu
			// 
			this.treeCtxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.enableTestsMI,
																						this.disableTestsMI,
																						this.runTestsMI});
			// 
			// enableTestsMI
			// 
			this.enableTestsMI.Index = 0;
			this.enableTestsMI.Text = "Enable";
			this.enableTestsMI.Click += new System.EventHandler(this.enableTestsMI_Click);
			// 
			// disableTestsMI
			// 
			this.disableTestsMI.Index = 1;
			this.disableTestsMI.Text = "Disable";
			this.disableTestsMI.Click += new System.EventHandler(this.disableTestsMI_Click);
			// 
			// runTestsMI
			// 
			this.runTestsMI.Index = 2;
			this.runTestsMI.Text = "Run";
			this.runTestsMI.Click += new System.EventHandler(this.runTestsMI_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.repeatsTbox);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.expandBtn);
			this.panel1.Controls.Add(this.selectFailedBtn);
			this.panel1.Controls.Add(this.totalTimeLabel);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.failedCntLabel);
			this.panel1.Controls.Add(this.passedCntLabel);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.stopTestBtn);
			this.panel1.Controls.Add(this.runSelected);
			this.panel1.Controls.Add(this.enableAllBtn);
			this.panel1.Controls.Add(this.closeBtn);
			this.panel1.Controls.Add(this.disableAllBtn);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(224, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(96, 534);
			this.panel1.TabIndex = 2;
			// 
			// repeatsTbox
			// 
			this.repeatsTbox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.repeatsTbox.Location = new System.Drawing.Point(56, 250);
			this.repeatsTbox.Name = "repeatsTbox";
			this.repeatsTbox.Size = new System.Drawing.Size(24, 13);
			this.repeatsTbox.TabIndex = 14;
			this.repeatsTbox.Text = "1";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(0, 248);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 16);
			this.label4.TabIndex = 13;
			this.label4.Text = "Repeats:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// expandBtn
			// 
			this.expandBtn.Location = new System.Drawing.Point(16, 152);
			this.expandBtn.Name = "expandBtn";
			this.expandBtn.Size = new System.Drawing.Size(64, 40);
			this.expandBtn.TabIndex = 12;
			this.expandBtn.Text = "Collapse All";
			this.expandBtn.Click += new System.EventHandler(this.expandBtn_Click);
			// 
			// selectFailedBtn
			// 
			this.selectFailedBtn.Location = new System.Drawing.Point(16, 104);
			this.selectFailedBtn.Name = "selectFailedBtn";
			this.selectFailedBtn.Size = new System.Drawing.Size(64, 40);
			this.selectFailedBtn.TabIndex = 11;
			this.selectFailedBtn.Text = "Select Failed";
			this.selectFailedBtn.Click += new System.EventHandler(this.selectFailedBtn_Click);
			// 
			// totalTimeLabel
			// 
			this.totalTimeLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.totalTimeLabel.Location = new System.Drawing.Point(48, 400);
			this.totalTimeLabel.Name = "totalTimeLabel";
			this.totalTimeLabel.Size = new System.Drawing.Size(48, 16);
			this.totalTimeLabel.TabIndex = 10;
			this.totalTimeLabel.Text = "0";
			this.totalTimeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 400);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 16);
			this.label3.TabIndex = 9;
			this.label3.Text = "Time:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// failedCntLabel
			// 
			this.failedCntLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.failedCntLabel.Location = new System.Drawing.Point(48, 384);
			this.failedCntLabel.Name = "failedCntLabel";
			this.failedCntLabel.Size = new System.Drawing.Size(32, 16);
			this.failedCntLabel.TabIndex = 8;
			this.failedCntLabel.Text = "0";
			this.failedCntLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// passedCntLabel
			// 
			this.passedCntLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(192)), ((System.Byte)(0)));
			this.passedCntLabel.Location = new System.Drawing.Point(48, 368);
			this.passedCntLabel.Name = "passedCntLabel";
			this.passedCntLabel.Size = new System.Drawing.Size(40, 16);
			this.passedCntLabel.TabIndex = 7;
			this.passedCntLabel.Text = "0";
			this.passedCntLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 384);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Failed:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 368);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Passed:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// stopTestBtn
			// 
			this.stopTestBtn.Location = new System.Drawing.Point(16, 320);
			this.stopTestBtn.Name = "stopTestBtn";
			this.stopTestBtn.Size = new System.Drawing.Size(64, 40);
			this.stopTestBtn.TabIndex = 4;
			this.stopTestBtn.Text = "Stop Testing";
			this.stopTestBtn.Click += new System.EventHandler(this.stopTestBtn_Click);
			// 
			// runSelected
			// 
			this.runSelected.Location = new System.Drawing.Point(16, 272);
			this.runSelected.Name = "runSelected";
			this.runSelected.Size = new System.Drawing.Size(64, 40);
			this.runSelected.TabIndex = 3;
			this.runSelected.Text = "Run Enabled";
			this.runSelected.Click += new System.EventHandler(this.runSelected_Click);
			// 
			// enableAllBtn
			// 
			this.enableAllBtn.Location = new System.Drawing.Point(16, 56);
			this.enableAllBtn.Name = "enableAllBtn";
			this.enableAllBtn.Size = new System.Drawing.Size(64, 40);
			this.enableAllBtn.TabIndex = 2;
			this.enableAllBtn.Text = "Enable All";
			this.enableAllBtn.Click += new System.EventHandler(this.enableAllBtn_Click);
			// 
			// closeBtn
			// 
			this.closeBtn.Location = new System.Drawing.Point(16, 456);
			this.closeBtn.Name = "closeBtn";
			this.closeBtn.Size = new System.Drawing.Size(64, 48);
			this.closeBtn.TabIndex = 1;
			this.closeBtn.Text = "Close";
			this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
			// 
			// disableAllBtn
			// 
			this.disableAllBtn.Location = new System.Drawing.Point(16, 8);
			this.disableAllBtn.Name = "disableAllBtn";
			this.disableAllBtn.Size = new System.Drawing.Size(64, 40);
			this.disableAllBtn.TabIndex = 0;
			this.disableAllBtn.Text = "Disable All";
			this.disableAllBtn.Click += new System.EventHandler(this.disableAllBtn_Click);
			// 
			// treeView1
			// 
			this.treeView1.ContextMenu = this.treeCtxMenu;
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView1.ImageIndex = -1;
			this.treeView1.Location = new System.Drawing.Point(0, 0);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new System.Drawing.Size(224, 534);
			this.treeView1.TabIndex = 3;
			// 
			// TestRunnerPanel
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 534);
			this.Controls.Add(this.treeView1);
			this.Controls.Add(this.panel1);
			this.Name = "TestRunnerPanel";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Test Case Panel";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
        #endregion
        #region form events handler

		private void closeBtn_Click(object sender, System.EventArgs e) {
			this.Close();
		}
		private void RefreshNode(TreeNode node) {
            if (node == null) return;
			treeView1.SuspendLayout();
			RefreshNode0(node);
			treeView1.ResumeLayout(false);
		}
		/// <summary>
		/// Recolours a subtree from the Selected flags and returns whether the node ended up black.
		/// For a case, its Selected becomes true if any method is selected. For a method, being
		/// selected also marks its case selected. A folder turns black if any child returned true.
		/// </summary>
		private bool RefreshNode0(TreeNode node) {
			if(node.Tag is TestCase) {
				bool enabled=false;
				foreach(TreeNode child in node.Nodes) {
					TestMethod meth = child.Tag as TestMethod;
					if(meth.Selected) {
						child.ForeColor = Color.Black;
						enabled=true;
					} else child.ForeColor = Color.Gray;
				}
				node.ForeColor = enabled? Color.Black : Color.Gray;
				(node.Tag as TestCase).Selected = enabled;
			} else if(node.Tag is TestMethod) {
				TestMethod method = node.Tag as TestMethod;
				if(method.Selected) {
					node.ForeColor = Color.Black;
					(node.Parent.Tag as TestCase).Selected=true;
				} else node.ForeColor = Color.Gray;
            } else if (node.Tag == null) {
                bool enabled = false;
                foreach (TreeNode child in node.Nodes)
                    if (RefreshNode0(child)) enabled = true;
                node.ForeColor = enabled ? Color.Black : Color.Gray;
            }
			return node.ForeColor.Equals(Color.Black);
		}
		private void RefreshTree() {
			treeView1.SuspendLayout();
			foreach(TreeNode node in treeView1.Nodes) RefreshNode0(node);
			treeView1.ResumeLayout(false);
		}

		private void disableAllBtn_Click(object sender, System.EventArgs e) {
			suite.SelectAllCases(false);
			RefreshTree();
        }

		private void enableAllBtn_Click(object sender, System.EventArgs e) {
			suite.SelectAllCases(true);
			RefreshTree();
		}

		/// <summary>
		/// Example: 2345 ms shows "2.345"; 1,500,000 ms is 1500 s, above 1000, so it shows
		/// "1500.0".
		/// </summary>
		private void ShowCounters() {
			passedCntLabel.Text = passedCnt.ToString();
			failedCntLabel.Text = failedCnt.ToString();
			double t = totalTime/1000.0;
			if(t>1000) totalTimeLabel.Text = t.ToString("f1");
			else totalTimeLabel.Text = t.ToString("f3");
		}
		/// <summary>
		/// The Repeats box as a number. Text that is not a number counts as one run, the default.
		/// </summary>
		private int Repeats() {
			// A parsed zero or negative number is returned as is, so the run loops then execute
			// nothing.
			int repeats;
			return int.TryParse(repeatsTbox.Text,out repeats) ? repeats : 1;
		}
        private void ResetCounters() {
            totalTime = 0;
            passedCnt = 0;
            failedCnt = 0;
            ShowCounters();
        }
		#region TestListener
		/// <summary>
		/// Expands the case so its method nodes are visible while they run.
		/// </summary>
		public void CaseStarted(TestCase testCase) {
			TreeNode node = testCase.Tag as TreeNode;
			node.Expand();
		}
		/// <summary>
		/// Only black nodes turn green, so a red failure or a gray node keeps its colour; the same
		/// rule goes up through every ancestor.
		/// </summary>
		public void CaseSucceeded(TestCase testCase) {
			TreeNode node = testCase.Tag as TreeNode;
			if(node==null) return;
            if (node.ForeColor.Equals(Color.Black)) node.ForeColor = Color.Green;
			while(node.Parent!=null) {
                if (node.Parent.ForeColor.Equals(Color.Black)) node.Parent.ForeColor = Color.Green;
				node = node.Parent;
			}
			// Lets the window repaint and handle pending clicks, including Stop, which sets
			// TestCase.StoppingFlag between tests.
			Application.DoEvents();
		}
		/// <summary>
		/// A failure overrides any colour and turns every ancestor red up to the root.
		/// </summary>
		public void CaseFailed(TestCase testCase, Exception ex) {
			TreeNode node = testCase.Tag as TreeNode;
			if(node==null) return;
			node.ForeColor = Color.Red;
			while(node.Parent!=null) {
				node.Parent.ForeColor=Color.Red;
				node = node.Parent;
			}
			Application.DoEvents();
			Console.WriteLine("Test case "+testCase.Name+" failed: "+ex.Message);
			Console.WriteLine(ex.StackTrace);
		}
		public void TestStarted(TestMethod testMethod) {
			TreeNode node = testMethod.Tag as TreeNode;
			treeView1.SelectedNode = node;
			node.BackColor = Color.LightGray;
			Application.DoEvents();
			// Taken after DoEvents, so the repaint is not counted in the test's time.
			testBegin = (int)(DateTime.Now.Ticks/10000);
		}
		public void TestSucceeded(TestMethod testMethod) {
			// Example: testBegin 1000 and now 1250 add 250 ms to totalTime.
			int deltaTime = (int)(DateTime.Now.Ticks/10000)-testBegin;
			totalTime += deltaTime;
			System.Console.WriteLine(testMethod.Method.Name+": "+deltaTime);
			TreeNode node = testMethod.Tag as TreeNode;
            node.BackColor = Color.White;
			if(node.ForeColor.Equals(Color.Black)) 
				node.ForeColor=Color.Green;
			passedCnt++;
			ShowCounters();
			Application.DoEvents();
		}
		public void TestFailed(TestMethod testMethod, Exception ex) {
			totalTime += (int)(DateTime.Now.Ticks/10000)-testBegin;
			TreeNode node = testMethod.Tag as TreeNode;
			node.BackColor = Color.White;
			node.ForeColor=Color.Red;
			failedCnt++;
			System.Console.WriteLine("Test  "+testMethod.Method.Name+" failed: "+ex.Message);
			System.Console.WriteLine(ex.StackTrace);
			ShowCounters();
			Application.DoEvents();
		}
		#endregion

        private void runSelected_Click(object sender, System.EventArgs e) {
            RunSelectedProc();
        }
        /// <summary>
        /// RefreshTree first turns green and red back into black or gray from the flags, so the
        /// top-level nodes that are not gray are exactly those with an enabled test. The stop flag
        /// is checked after each top-level node and cleared before returning, so the next run
        /// starts unblocked.
        /// </summary>
        private void RunSelectedProc() {
            ResetCounters();
            RefreshTree();
			int repeats = Repeats();
			for(int i=0;i<repeats;i++) {
				foreach(TreeNode node in treeView1.Nodes) if(!node.ForeColor.Equals(Color.Gray)) {
					RunSelectedNode(node);
					if(TestCase.StoppingFlag) {
						TestCase.StoppingFlag=false;
						return;
					}
				}
			}
        }

		private void enableTestsMI_Click(object sender, System.EventArgs e) {
			EnableNode(treeView1.SelectedNode,true);
		}

		/// <summary>
		/// Only sets flags: a case sets all its methods and a folder recurses. The case's own
		/// Selected is left to RefreshNode to derive.
		/// </summary>
		private void EnableNode0(TreeNode node, bool enable) {
			if(node==null) return;
			if(node.Tag is TestCase) {
				TestCase testCase = node.Tag as TestCase;
				foreach(TestMethod method in testCase.TestList)
					method.Selected=enable;
			} else if(node.Tag is TestMethod) {
				TestMethod method = node.Tag as TestMethod;
				method.Selected = enable;
			} else if(node.Tag==null) {
				foreach(TreeNode child in node.Nodes) EnableNode0(child,enable);
			}
		}
		private void EnableNode(TreeNode node, bool enable) {
			EnableNode0(node,enable);
			RefreshNode(node);

		}

		private void disableTestsMI_Click(object sender, System.EventArgs e) {
			EnableNode(treeView1.SelectedNode,false);
		}

		/// <summary>
		/// A relative path, so it resolves against the process's current directory.
		/// </summary>
		const string cfgFile = @"TestRunnerPanel.xml";
		/// <summary>
		/// Each enabledTests entry is a list holding the case name followed by its enabled method
		/// names. Example: case "X.Y" with only method b enabled gives ["X.Y","b"]. Unselected
		/// cases are not written.
		/// </summary>
		private void SaveConfig() {
			PanelConfig cfg = new PanelConfig();
			cfg.winTop = this.Top;
			cfg.winLeft = this.Left;
			cfg.winWidth = this.Width;
			cfg.winHeight = this.Height;
			cfg.repeats = Repeats();
			cfg.expandedCases = new ArrayList();
			cfg.enabledTests = new ArrayList();
			foreach(TestCase testCase in suite.CaseList) {
				TreeNode node = testCase.Tag as TreeNode;
				if (node != null && node.IsExpanded)
					cfg.expandedCases.Add(testCase.Name);
			}
			foreach(TestCase testCase in suite.CaseList) {
				if(!testCase.Selected) continue;
				ArrayList caseConfig = new ArrayList();
				cfg.enabledTests.Add(caseConfig);
				caseConfig.Add(testCase.Name);
				foreach(TestMethod testMethod in testCase.TestList)
					if(testMethod.Selected) caseConfig.Add(testMethod.Method.Name);
			}
			cfg.Save(this);
		}
		/// <summary>
		/// Removing the case name leaves only method names in the list, but it changes the loaded
		/// entry, so a second lookup of the same case on the same cfg no longer matches it.
		/// </summary>
		private ArrayList GetTestList(PanelConfig cfg, TestCase testCase) {
			foreach(ArrayList list in cfg.enabledTests) {
				if(list.Count>0 && list[0].Equals(testCase.Name)) {
					list.RemoveAt(0);
					return list;
				}
			}
			return null;
		}
		private void LoadConfig() {
			PanelConfig cfg = PanelConfig.Load();
			// The default -1 means no saved bounds; a saved left edge of 0 is also treated as
			// none.
			if(cfg.winLeft>0)
				this.SetBounds(cfg.winLeft,cfg.winTop,cfg.winWidth,cfg.winHeight);
			repeatsTbox.Text = cfg.repeats.ToString();
			treeView1.SuspendLayout();
			// With saved selections, everything is cleared first and then only the listed cases
			// and methods are re-enabled.
			if(cfg.enabledTests!=null) {
				suite.SelectAllCases(false);
				foreach(TestCase testCase in suite.CaseList) {
					ArrayList list = GetTestList(cfg,testCase);
					if(list!=null) {
						testCase.Selected=true;
						foreach(TestMethod testMethod in testCase.TestList)
							if(list.Contains(testMethod.Method.Name))
								testMethod.Selected=true;
					}
				}
			}
			if(cfg.expandedCases!=null) {
				treeView1.SuspendLayout();
				foreach(TestCase testCase in suite.CaseList)
					if(cfg.expandedCases.Contains(testCase.Name)) {
						TreeNode node = testCase.Tag as TreeNode;
						// Expands the case's node and all its ancestors so it is visible; a case
						// with no node leaves n null and nothing happens.
						for(TreeNode n=node;n!=null;n=n.Parent)
							n.Expand();
					}
				treeView1.ResumeLayout(false);
			}
			treeView1.ResumeLayout(false);
			RefreshTree();
		}
		/// <summary>
		/// Public fields so XmlSerializer writes them; -1 marks window bounds that were never
		/// saved.
		/// </summary>
		public class PanelConfig {
			public int winTop=-1;
			public int winLeft=-1;
			public int winWidth=-1;
			public int winHeight=-1;
			public int repeats=1;

			public ArrayList expandedCases;
			public ArrayList enabledTests;
			public PanelConfig() {}
			public void Save(TestRunnerPanel panel) {
				XmlSerializer serializer = new XmlSerializer(typeof(PanelConfig));
				using(StreamWriter output = new StreamWriter(cfgFile))
					serializer.Serialize(output,this);
			}
			/// <summary>
			/// Any failure, such as a missing file or bad XML, yields defaults whose lists are
			/// null, so LoadConfig skips those steps.
			/// </summary>
			public static PanelConfig Load() {
				XmlSerializer serializer = new XmlSerializer(typeof(PanelConfig));
				FileStream fs = null;
				PanelConfig cfg;
				try {
					fs = new FileStream(cfgFile,FileMode.Open);
					cfg=(PanelConfig)serializer.Deserialize(fs);
					fs.Close();
				}catch(Exception) {
					if(fs!=null) fs.Close();
					cfg=new PanelConfig();
				}
				return cfg;
			}
		}

		/// <summary>
		/// Runs on every close, including through the Close button, so the settings always reflect
		/// the last state.
		/// </summary>
		protected override void OnClosing(CancelEventArgs args) {
			SaveConfig();
		}

		private void runTestsMI_Click(object sender, System.EventArgs e) {
			RunTestsMIProc();
		}
		/// <summary>
		/// Runs the highlighted node the requested number of times, stopping early on the flag. It
		/// then clears the flag and the selection in the tree.
		/// </summary>
		private void RunTestsMIProc() {
			ResetCounters();
			TreeNode node = treeView1.SelectedNode;
			if(node==null) return;
			RefreshNode(node);
			int repeats = Repeats();
			for(int i=0;i<repeats;i++) {
				RunSelectedNode(node);
				if(TestCase.StoppingFlag) {
					break;
				}
			}		
			treeView1.SelectedNode=null;	
			TestCase.StoppingFlag=false;

		}
		/// <summary>
		/// A case node runs only if selected. A method node disables its siblings so only that
		/// method runs; that narrowed selection persists afterwards and is saved on close. A folder
		/// recurses and stops on the flag without clearing it, leaving that to the caller.
		/// </summary>
		private void RunSelectedNode(TreeNode selectedNode) {
			if(selectedNode==null) return;
			if(selectedNode.Tag is TestCase) {
				TestCase testCase = selectedNode.Tag as TestCase;
                if (testCase.Selected) testCase.RunTest(this);
			} else if(selectedNode.Tag is TestMethod) {
				TestMethod method = selectedNode.Tag as TestMethod;
				TestCase testCase = selectedNode.Parent.Tag as TestCase;
				TreeNode caseNode = testCase.Tag as TreeNode;
				foreach(TreeNode child in caseNode.Nodes)
					(child.Tag as TestMethod).Selected=false;
				method.Selected=true;
				testCase.Selected = true;
				RefreshNode(selectedNode.Parent);
				testCase.RunTest(this);
            } else if (selectedNode.Tag == null) {
                foreach (TreeNode child in selectedNode.Nodes) {
                    RunSelectedNode(child);
                    if (TestCase.StoppingFlag) {
                        break;
                    }
                }
            }
		}

		/// <summary>
		/// Under each case, red methods become the only selected ones. Returns whether any failed,
		/// and collapses nodes with no failures.
		/// </summary>
		private bool SelectFailedMethods(TreeNode node) {
			bool anyFailed=false;
			if (node.Tag==null) {
                foreach (TreeNode child in node.Nodes)
                    if (SelectFailedMethods(child)) anyFailed = true;
			} else {
				foreach(TreeNode child in node.Nodes) 
					if(child.ForeColor.Equals(Color.Red)) {
						(child.Tag as TestMethod).Selected=true;
						anyFailed=true;
					} else 
						(child.Tag as TestMethod).Selected=false;
            }
			if(!anyFailed) node.Collapse();
			return anyFailed;
		}

		private void selectFailedBtn_Click(object sender, System.EventArgs e) {
            foreach (TreeNode node in treeView1.Nodes) SelectFailedMethods(node);
            // Recomputes each case's Selected and the colours from the new method flags.
            RefreshTree();
		}

		private void stopTestBtn_Click(object sender, System.EventArgs e) {
			// A static flag that the run loops here check after each node or repeat.
			TestCase.StoppingFlag=true;
		}

		private void expandBtn_Click(object sender, System.EventArgs e) {
			treeView1.SuspendLayout();
			// The button text doubles as the toggle state; the form's setup starts it at "Collapse
			// All".
			if(expandBtn.Text=="Expand All") {
			 	expandBtn.Text="Collapse All";
				foreach(TreeNode node in treeView1.Nodes) 
					node.ExpandAll();
		    } else {
				expandBtn.Text="Expand All";
				foreach(TreeNode node in treeView1.Nodes) 
					node.Collapse();
			}
			treeView1.ResumeLayout(false);
		}

		private void treeView1_DoubleClick(object sender, EventArgs e) {
			// A double-click runs the highlighted node, the same as the context menu's Run item.
			runTestsMI_Click(null,null);
		}
		#endregion
	}
}
