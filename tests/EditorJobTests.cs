/*
 * Drives the rules editor's main form and its dialogs through private handlers and fields, reached
 * by name with Store.Field and Store.Call. Every test calls Store.Load first, so each starts from
 * the same records. A test then shows FormMain or a dialog and clicks panel entries or grid cells
 * by calling OnClick and the mouse handlers directly. It checks both what the grid shows and what
 * the RuleEntry objects and the saved store hold. Modal confirmations are answered by a timer in
 * AnswerYes. The last tests cover the single-instance helper and the About box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MinoNix.AntiHook.RulesEditor;
using MinoNix.SpecialServices;
using OutlookBar;
using Xunit;

namespace Tests
{
    public class EditorJobTests
    {
        [Fact]
        public void OutlookBarShowsEachCategoryPageWithItsRules()
        {
            Store.Load();
            using (FormMain form = new FormMain())
            {
                form.Show();
                // m_ipRules holds two controls per category, icon then label, so category i has
                // its icon at i*2 and its label at i*2+1.
                IconPanel rules = Store.Field<IconPanel>(form, "m_ipRules");
                TabControl tabs = Store.Field<TabControl>(form, "m_TabControl");

                for (int i = 0; i < Store.Kinds.Length; i++)
                {
                    // Every other category is opened by its icon, the others by its label.
                    Control label = rules.Controls[i * 2 + 1];
                    // i % 2 picks the icon for even i and the label for odd i. For i = 2 the index
                    // is 4, the icon; for i = 3 it is 3*2+1 = 7, the label.
                    Store.Call(rules.Controls[i * 2 + i % 2], "OnClick", EventArgs.Empty);

                    // The opened category is shown as tab page 0, titled with its label's text.
                    Assert.Equal(label.Text, tabs.TabPages[0].Text);
                    DataGrid grid = (DataGrid)tabs.TabPages[0].Controls[0];
                    RuleEntryList list = (RuleEntryList)grid.DataSource;
                    // Same instance, not an equal copy: the grid is bound to the store's own list,
                    // so grid edits change the stored rules.
                    Assert.Same(Store.List(Store.Kinds[i]), list);

                    GridColumnStylesCollection columns = grid.TableStyles[0].GridColumnStyles;
                    // The first two columns map the two flags. The last maps Id at zero width, so
                    // it is hidden yet still readable from the grid.
                    Assert.Equal(new[] { "EntryEnabled", "Allowed" }, columns.Cast<DataGridColumnStyle>().Take(2).Select(c => c.MappingName));
                    Assert.Equal("Id", columns[columns.Count - 1].MappingName);
                    Assert.Equal(0, columns[columns.Count - 1].Width);
                    // Column 3 is the WhoDoesWhat text column and must be wider than an icon cell.
                    Assert.True(columns[3].Width > 16);
                    // grid[row, column] reads the bound cell value; row 0 of the grid is list item
                    // 0.
                    Assert.Equal(((RuleEntry)list[0]).WhoDoesWhat, grid[0, 3]);
                    Assert.Equal(((RuleEntry)list[0]).Id, grid[0, columns.Count - 1]);
                }
            }
        }

        [Fact]
        public void WhoDoesWhatIconFollowsTheRuleKindAndItsAllowedFlag()
        {
            Store.Load();
            using (FormMain form = new FormMain())
            {
                form.Show();
                IconPanel rules = Store.Field<IconPanel>(form, "m_ipRules");
                // Opens the page by its label and asks the form for the icon of the given row,
                // passing null as the sender.
                Func<int, int, EnumAntiHookIcons> icon = (page, row) =>
                {
                    Store.Call(rules.Controls[page * 2 + 1], "OnClick", EventArgs.Empty);
                    return (EnumAntiHookIcons)Store.Call(form, "OnGetIconIndexForRowForEntryEnabledColumn", null, row);
                };

                // Page and row select a rule. The icon depends on the page's kind and on that
                // rule's Allowed flag as loaded from the store.
                Assert.Equal(EnumAntiHookIcons.DllAttackPrevented, icon(0, 0));
                Assert.Equal(EnumAntiHookIcons.DllAttackAllowed, icon(0, 1));
                Assert.Equal(EnumAntiHookIcons.ProcessModificationPrevented, icon(1, 0));
                Assert.Equal(EnumAntiHookIcons.SystemAttackAllowed, icon(2, 1));
                Assert.Equal(EnumAntiHookIcons.SystemAttackPrevented, icon(4, 0));
                Assert.Equal((EnumAntiHookIcons)(-1), icon(4, 1));
            }
        }

        [Fact]
        public void ClickOnAFlagCellFlipsTheRuleAndEnablesApply()
        {
            Store.Load();
            using (FormMain form = new FormMain())
            {
                form.Show();
                // The grid of DllBeingLoaded rules, so grid row 1 is list item 1.
                DataGrid grid = Store.Field<DataGrid>(form, "m_dgDLLsBeingLoaded");
                RuleEntry rule = (RuleEntry)Store.List(XmlEntityType.DllBeingLoaded)[1];
                // Apply starts disabled because nothing has changed yet.
                Assert.False(Store.Field<Button>(form, "btnApply").Enabled);

                // Column 0 flips EntryEnabled and column 1 flips Allowed. Column 2 holds no flag,
                // so the third click changes neither and both stay false.
                Click(form, grid, 1, 0);
                Assert.False(rule.EntryEnabled);
                Click(form, grid, 1, 1);
                Assert.False(rule.Allowed);
                Click(form, grid, 1, 2);
                Assert.False(rule.EntryEnabled);
                Assert.False(rule.Allowed);

                // Any flip marks unsaved changes, enabling both the Apply button and the Apply
                // menu item.
                Assert.True(Store.Field<Button>(form, "btnApply").Enabled);
                Assert.True(Store.Field<MenuItem>(form, "miApply").Enabled);
            }
        }

        /// <summary>
        /// Presses and releases the left button at the centre of the cell. For example, bounds of
        /// (10, 20, 100, 16) give the point (60, 28). Both handlers are called, as a real click
        /// sends both.
        /// </summary>
        private static void Click(FormMain form, DataGrid grid, int row, int column)
        {
            Rectangle cell = grid.GetCellBounds(row, column);
            MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            Store.Call(form, "DataGrid_MouseDown", grid, click);
            Store.Call(form, "DataGrid_MouseUp", grid, click);
        }

        [Fact]
        public void EachPropertiesDialogShowsTheRuleAndOkWritesItBack()
        {
            Store.Load();
            RuleEntry module = (RuleEntry)Store.List(XmlEntityType.DllBeingLoaded)[1];
            FormRulesBase rulesBase = new FormRulesBase(module);
            // The module is a file on this disk: its icon and version information are shown.
            Assert.NotNull(Store.Field<PictureBox>(rulesBase, "pbTargetFileIcon").Image);
            Assert.Contains("Mono C# Compiler", Store.Field<TextBox>(rulesBase, "tbTargetVersionInfo").Text);
            // Confirm checks that the dialog shows the rule, flips both boxes and presses OK.
            Confirm(rulesBase, module);

            // For the other dialogs, null is passed and the rule is read from each dialog's
            // m_RuleEntry. Each list item is cast to the rule type that dialog takes.
            Confirm(new FormRulesBase((RuleEntry)Store.List(XmlEntityType.ProcessBeingModified)[0]), null);
            Confirm(new FormRuleRegistry((RuleEntryRegistryModification)Store.List(XmlEntityType.LoadAtStartup)[0]), null);
            Confirm(new FormRuleRegistry((RuleEntryRegistryModification)Store.List(XmlEntityType.DriverIsBeingInstalled)[0]), null);
            Confirm(new FormRuleWindowsHook((RuleEntryWindowsHook)Store.List(XmlEntityType.WindowsHook)[0]), null);
            Confirm(new FormRuleLaunchedTerminated((RuleEntryCreatedTerminated)Store.List(XmlEntityType.LaunchedAndTerminatedProcesses)[0]), null);
            Confirm(new FormRuleAny((RuleEntrySingle)Store.List(XmlEntityType.CanBeTerminatedByAny)[0]), null);
        }

        private static void Confirm(Form dialog, RuleEntry rule)
        {
            // With no rule given, the rule comes from the dialog's own m_RuleEntry field, which
            // every dialog class tested here must have.
            rule = rule ?? Store.Field<RuleEntry>(dialog, "m_RuleEntry");
            CheckBox enabled = Store.Field<CheckBox>(dialog, "cbEntryEnabled");
            CheckBox allow = Store.Field<CheckBox>(dialog, "cbAllow");
            Assert.Equal(rule.EntryEnabled, enabled.Checked);
            Assert.Equal(rule.Allowed, allow.Checked);
            // The allow box carries the rule's description text as its label.
            Assert.Equal(rule.AttackDescription, allow.Text);

            enabled.Checked = !enabled.Checked;
            allow.Checked = !allow.Checked;
            // Calls the OK handler directly. The dialog is never shown, yet DialogResult is still
            // set.
            Store.Call(dialog, "btnOK_Click", null, EventArgs.Empty);

            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            // The rule now holds the flipped states, which shows that OK writes into the same
            // object the dialog was given.
            Assert.Equal(enabled.Checked, rule.EntryEnabled);
            Assert.Equal(allow.Checked, rule.Allowed);
            // Disposed by hand, since the dialog was never shown or closed.
            dialog.Dispose();
        }

        [Fact]
        public void EditedFlagsOfEveryRuleKindAreSavedAndReadBack()
        {
            Store.Load();
            // For the first rule of each kind, both flags are inverted and the new pair is
            // recorded, in Store.Kinds order.
            bool[][] flipped = Store.Kinds.Select(kind =>
            {
                RuleEntry rule = (RuleEntry)Store.List(kind)[0];
                rule.EntryEnabled = !rule.EntryEnabled;
                rule.Allowed = !rule.Allowed;
                return new[] { rule.EntryEnabled, rule.Allowed };
            }).ToArray();

            // Writes the store and reads it back, so the values checked below are the ones read
            // from the file.
            Store.SaveAndReload();

            // Equal pairs for every kind show that both flags of every rule kind survive the file.
            Assert.Equal(flipped, Store.Kinds.Select(kind =>
            {
                RuleEntry rule = (RuleEntry)Store.List(kind)[0];
                return new[] { rule.EntryEnabled, rule.Allowed };
            }));
        }

        [Fact]
        public void ApplyToAllDeactivatesTheSameModuleUnderOtherHostsOnly()
        {
            Store.Load();
            RuleEntryList modules = Store.List(XmlEntityType.DllBeingLoaded);
            RuleEntry rule = (RuleEntry)modules[0];
            // With ApplyToAll set on this rule, ApplyToAllFor acts on rules for the same module
            // under other hosts.
            rule.ApplyToAll = true;

            RuleEditor.Instance.ApplyToAllFor(rule);

            // The same toolbar under the mail client is turned off; the rule itself and the other
            // module of its own host stay on.
            RuleEntry other = modules.GetRuleEntryById(3);
            Assert.False(other.EntryEnabled);
            Assert.False(other.ApplyToAll);
            Assert.True(rule.EntryEnabled);
            Assert.True(rule.ApplyToAll);
            // modules[1] shares the first rule's host, so it is left on.
            Assert.True(((RuleEntry)modules[1]).EntryEnabled);
        }

        [Fact]
        public void RemoveEntryTakesTheClickedRuleOfEachPageOutOfTheGridAndTheStore()
        {
            Store.Load();
            // Rule counts per kind before removal, in Store.Kinds order.
            int[] counts = Store.Kinds.Select(kind => Store.List(kind).Count).ToArray();
            using (FormMain form = new FormMain())
            {
                form.Show();
                IconPanel rules = Store.Field<IconPanel>(form, "m_ipRules");
                for (int i = 0; i < Store.Kinds.Length; i++)
                {
                    Store.Call(rules.Controls[i * 2 + 1], "OnClick", EventArgs.Empty);
                    DataGrid grid = (DataGrid)Store.Field<TabControl>(form, "m_TabControl").TabPages[0].Controls[0];
                    // Row 0, column 3 is the text column, so the click selects that rule without
                    // flipping a flag; only the removal changes the list.
                    Click(form, grid, 0, 3);
                    AnswerYes(form, "miRemoveEntry_Click");

                    Assert.Equal(counts[i] - 1, grid.VisibleRowCount);
                }
                Assert.True(Store.Field<Button>(form, "btnApply").Enabled);
                // Apply writes the store, which LoadFromDatabase then reads back below.
                Store.Call(form, "btnApply_Click", null, EventArgs.Empty);
            }

            RuleEditor.Instance.LoadFromDatabase();

            // Every kind lost exactly one rule in the saved file.
            Assert.Equal(counts.Select(count => count - 1), Store.Kinds.Select(kind => Store.List(kind).Count));

            // A process rule takes only the attacked process, not a module of the same path.
            CInspectedProcess host = new CInspectedProcess(@"C:\dir\host.exe");
            host.AddModule(new CInspectedModule(@"C:\dir\shared.exe"));
            host.AddProcess(new CAttackedProcess(@"C:\dir\shared.exe"));
            // Store.Load returns the store's path. The file is overwritten with a single host
            // whose module and attacked process share one path.
            File.WriteAllText(Store.Load(), "<root><InspectedProcesses>" + new CInspectedProcessMarshaller().Serialize(host, 2) + "</InspectedProcesses></root>");
            RuleEditor.Instance.LoadFromDatabase();
            RuleEditor.Instance.Remove((RuleEntry)Store.List(XmlEntityType.ProcessBeingModified)[0], true);
            Store.SaveAndReload();
            // The module with the shared path survives; only the process rule is gone.
            Assert.Single(Store.List(XmlEntityType.DllBeingLoaded));
            Assert.Empty(Store.List(XmlEntityType.ProcessBeingModified));
        }

        [Fact]
        public void RemoveAllEmptiesOnlyTheShownPageInTheGridAndTheStore()
        {
            Store.Load();
            using (FormMain form = new FormMain())
            {
                form.Show();
                // Index 5*2+1 = 11 is the label of category 5, the launched and terminated page.
                Store.Call(Store.Field<IconPanel>(form, "m_ipRules").Controls[5 * 2 + 1], "OnClick", EventArgs.Empty);
                DataGrid grid = (DataGrid)Store.Field<TabControl>(form, "m_TabControl").TabPages[0].Controls[0];
                // Selects a row on the page; removal still takes every rule of the page.
                Click(form, grid, 1, 3);
                AnswerYes(form, "miRemoveAll_Click");

                Assert.Equal(0, grid.VisibleRowCount);
                Assert.True(Store.Field<Button>(form, "btnApply").Enabled);
                Store.Call(form, "btnApply_Click", null, EventArgs.Empty);
            }

            RuleEditor.Instance.LoadFromDatabase();

            Assert.Empty(Store.List(XmlEntityType.LaunchedAndTerminatedProcesses));
            // Other pages keep their rules: the module list still holds its three.
            Assert.Equal(3, Store.List(XmlEntityType.DllBeingLoaded).Count);
        }

        // Calls a handler of the form and answers its confirmation with Yes, as the user does; a
        // message box after it, such as an error, is answered with No.
        private static void AnswerYes(FormMain form, string handler)
        {
            // The first modal form found gets Yes. Every later one, on this tick or later ticks,
            // gets No.
            DialogResult answer = DialogResult.Yes;
            using (Timer timer = new Timer())
            {
                // A Windows Forms timer ticks on the UI thread, and the modal box's own message
                // loop delivers the ticks while the handler waits.
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    // ToArray copies the list first, since setting DialogResult closes the form
                    // and would change Application.OpenForms during the loop.
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(open => open.Modal).ToArray())
                    {
                        open.DialogResult = answer;
                        answer = DialogResult.No;
                    }
                };
                timer.Start();
                // Returns only after the handler's message boxes are answered; the timer is
                // disposed then.
                Store.Call(form, handler, null, EventArgs.Empty);
            }
        }

        [Fact]
        public void WhoDoesWhatNamesWhatTheRuleAllowsOrPrevents()
        {
            Store.Load();
            RuleEntry startup = (RuleEntry)Store.List(XmlEntityType.LoadAtStartup)[0];
            Assert.Equal("Host is disallowed to install DLLs being loaded at startup", startup.WhoDoesWhat);
            startup.Allowed = true;
            Assert.Equal("Host is allowed to install DLLs being loaded at startup", startup.WhoDoesWhat);

            RuleEntry driver = (RuleEntry)Store.List(XmlEntityType.DriverIsBeingInstalled)[0];
            SuspiciousApplication installer = (SuspiciousApplication)driver.Host;
            Assert.Equal("Host is disallowed to install device drivers", driver.WhoDoesWhat);
            installer.AdditionalInfo = "<ValueName>Start</ValueName>";
            Assert.Equal("Host is disallowed to disable drivers or/and NT services", driver.WhoDoesWhat);
            installer.AdditionalInfo = "<ValueName>Other</ValueName>";
            Assert.Throws<NotImplementedException>(() => driver.WhoDoesWhat);

            RuleEntryList launched = Store.List(XmlEntityType.LaunchedAndTerminatedProcesses);
            Assert.Equal("Host is allowed to launch target application", ((RuleEntry)launched[0]).WhoDoesWhat);
            Assert.Equal("Host is disallowed to terminate target application", ((RuleEntry)launched[1]).WhoDoesWhat);

            Assert.Equal("Host program is disallowed to install a WH_KEYBOARD system wide hook",
                ((RuleEntry)Store.List(XmlEntityType.WindowsHook)[0]).WhoDoesWhat);
        }

        [Fact]
        public void SecondEditorBringsTheRunningOneForward()
        {
            // A fresh log per run. USER32_LOG names the file that receives the window calls, one
            // per line, as the final assertion reads.
            string log = Path.Combine(Path.GetTempPath(), "user32-" + Guid.NewGuid().ToString("N") + ".log");
            Environment.SetEnvironmentVariable("USER32_LOG", log);
            // Mono's named mutex is process-local, so two instances here stand for two editors.
            using (new SingleProgramInstance("x5k6yz"))
            using (SingleProgramInstance spi = new SingleProgramInstance("x5k6yz"))
            {
                // The second owner of the same name is not the single instance.
                Assert.False(spi.IsSingleInstance);
                // No other process of this program: nothing is asked of the window manager.
                spi.RaiseOtherProcess();
                Assert.False(File.Exists(log));

                string folder = Path.Combine(Path.GetTempPath(), "editor-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                // A copy of sleep named RulesEditor gives a running process with the editor's
                // name.
                File.Copy("/bin/sleep", Path.Combine(folder, "RulesEditor"));
                Process editor = Process.Start(Path.Combine(folder, "RulesEditor"), "60");
                // Now a process of that name exists, so the window calls are made, with handle 0.
                spi.RaiseOtherProcess();
                // Killed so the process does not outlive the test.
                editor.Kill();
            }

            // The stand-in has no windows, so none is minimized and none restored.
            Assert.Equal(new[] { "IsIconic(0)", "SetForegroundWindow(0)" }, File.ReadAllLines(log));

            // An owner that is never disposed is finalized on another thread without ending the
            // program.
            new Action(() => new SingleProgramInstance("undisposed"))();
            // Forces the finalizer of the unreferenced owner to run now, within this test.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact]
        public void AboutShowsTheEditorsVersion()
        {
            using (FormAbout about = new FormAbout())
            {
                // The label joins the product name with the editor assembly's version.
                Assert.Equal("MinoNix AntiHook Rules Editor " + typeof(FormMain).Assembly.GetName().Version,
                    Store.Field<Label>(about, "lblVersionInfo").Text);
            }
        }
    }
}
