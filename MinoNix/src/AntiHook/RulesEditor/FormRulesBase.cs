/*
 * Shows one rule entry in a modal dialog: three check boxes for enabled, allowed and apply-to-all,
 * and two read-only panes for the host and target files with icon, path and version details. The
 * constructor titles the window by rule subclass, fills the controls through DataBind, and only
 * then hooks the apply-to-all warning. Each file pane reads live details from disk when the file
 * exists and falls back to the values stored in the rule when it does not. Pressing OK sets the
 * dialog result and writes the three check box states back into the same entry object.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace MinoNix.AntiHook.RulesEditor
{
	/// <summary>
	/// Modal dialog that edits one RuleEntry in place. It copies the three check boxes back to the
	/// entry only when OK is pressed.
	/// </summary>
	public class FormRulesBase : System.Windows.Forms.Form
	{
		#region Members
		private System.Windows.Forms.Button				btnOK;
		private System.Windows.Forms.Button				btnCancel;
		private System.Windows.Forms.GroupBox			groupBox2;
		private System.Windows.Forms.CheckBox			cbAllow;
		private System.Windows.Forms.GroupBox			groupBox3;
		private System.Windows.Forms.GroupBox			groupBox4;
		private System.Windows.Forms.CheckBox			cbEntryEnabled;
		private System.Windows.Forms.CheckBox			cbApplyToAll;
		private System.Windows.Forms.GroupBox			gbHostFileInfo;
		private System.Windows.Forms.TextBox			tbHostFileLocation;
		private System.Windows.Forms.TextBox			tbHostVersionInfo;
		private System.Windows.Forms.TextBox			tbTargetFileLocation;
		private System.Windows.Forms.TextBox			tbTargetVersionInfo;
		private System.Windows.Forms.PictureBox			pbHostFileIcon;
		private System.Windows.Forms.PictureBox			pbTargetFileIcon;
		private System.Windows.Forms.GroupBox			gbTargetFileInfo;
		/// <summary>
		/// The entry being edited; btnOK_Click writes straight into this object, so the caller sees
		/// the changes through its own reference to it.
		/// </summary>
		private RuleEntry								m_RuleEntry;						
		private System.ComponentModel.Container components = null;
		#endregion
		#region Constructor
		/// <summary>
		/// Binds no rule, so the controls keep the designer's placeholder texts.
		/// </summary>
		public FormRulesBase()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Needs a rule entry with a Host and a Target. The title names the rule kind, and any
		/// other kind keeps the default "Entry Rule".
		/// </summary>
		public FormRulesBase(RuleEntry ruleEntry)
		{
			InitializeComponent();
			m_RuleEntry = ruleEntry;

			if (ruleEntry is RuleEntryDllBeingLoaded) {
				this.Text = "Rule Entry for DLL being loaded";
			}
			else if (ruleEntry is RuleEntryProcessBeingModified) {
				this.Text = "Rule Entry for process being modified";
			}
			// Must run after m_RuleEntry is set, because DataBind reads every field from it.
			DataBind();
			// Subscribed only after DataBind so that loading a rule that already has ApplyToAll
			// set does not pop up the warning.
			cbApplyToAll.CheckedChanged += new EventHandler(cbApplyToAll_CheckedChanged);
		}
		#endregion
		#region Destructor 
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region InitializeComponent
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormRulesBase));
            this.gbHostFileInfo = new System.Windows.Forms.GroupBox();
            this.tbHostVersionInfo = new System.Windows.Forms.TextBox();
            this.tbHostFileLocation = new System.Windows.Forms.TextBox();
            this.pbHostFileIcon = new System.Windows.Forms.PictureBox();
            this.gbTargetFileInfo = new System.Windows.Forms.GroupBox();
            this.tbTargetVersionInfo = new System.Windows.Forms.TextBox();
            this.tbTargetFileLocation = new System.Windows.Forms.TextBox();
            this.pbTargetFileIcon = new System.Windows.Forms.PictureBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbAllow = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cbEntryEnabled = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.cbApplyToAll = new System.Windows.Forms.CheckBox();
            this.gbHostFileInfo.SuspendLayout();
            this.gbTargetFileInfo.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbHostFileInfo
            // 
            this.gbHostFileInfo.BackColor = System.Drawing.SystemColors.Control;
            this.gbHostFileInfo.Controls.Add(this.tbHostVersionInfo);
            this.gbHostFileInfo.Controls.Add(this.tbHostFileLocation);
            this.gbHostFileInfo.Controls.Add(this.pbHostFileIcon);
            this.gbHostFileInfo.Location = new System.Drawing.Point(8, 224);
            this.gbHostFileInfo.Name = "gbHostFileInfo";
            this.gbHostFileInfo.Size = new System.Drawing.Size(568, 104);
            this.gbHostFileInfo.TabIndex = 4;
            this.gbHostFileInfo.TabStop = false;
            this.gbHostFileInfo.Text = "Host Program File Module Information";
            // 
            // tbHostVersionInfo
            // 
            this.tbHostVersionInfo.BackColor = System.Drawing.SystemColors.Control;
            this.tbHostVersionInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbHostVersionInfo.Location = new System.Drawing.Point(24, 43);
            this.tbHostVersionInfo.Multiline = true;
            this.tbHostVersionInfo.Name = "tbHostVersionInfo";
            this.tbHostVersionInfo.ReadOnly = true;
            this.tbHostVersionInfo.Size = new System.Drawing.Size(504, 53);
            this.tbHostVersionInfo.TabIndex = 2;
            this.tbHostVersionInfo.Text = "HostFileLocation";
            // 
            // tbHostFileLocation
            // 
            this.tbHostFileLocation.BackColor = System.Drawing.SystemColors.Control;
            this.tbHostFileLocation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbHostFileLocation.Location = new System.Drawing.Point(48, 24);
            this.tbHostFileLocation.Name = "tbHostFileLocation";
            this.tbHostFileLocation.ReadOnly = true;
            this.tbHostFileLocation.Size = new System.Drawing.Size(504, 14);
            this.tbHostFileLocation.TabIndex = 1;
            this.tbHostFileLocation.Text = "HostFileLocation";
            this.tbHostFileLocation.WordWrap = false;
            // 
            // pbHostFileIcon
            // 
            this.pbHostFileIcon.Location = new System.Drawing.Point(24, 23);
            this.pbHostFileIcon.Name = "pbHostFileIcon";
            this.pbHostFileIcon.Size = new System.Drawing.Size(16, 16);
            this.pbHostFileIcon.TabIndex = 0;
            this.pbHostFileIcon.TabStop = false;
            // 
            // gbTargetFileInfo
            // 
            this.gbTargetFileInfo.BackColor = System.Drawing.SystemColors.Control;
            this.gbTargetFileInfo.Controls.Add(this.tbTargetVersionInfo);
            this.gbTargetFileInfo.Controls.Add(this.tbTargetFileLocation);
            this.gbTargetFileInfo.Controls.Add(this.pbTargetFileIcon);
            this.gbTargetFileInfo.Location = new System.Drawing.Point(8, 336);
            this.gbTargetFileInfo.Name = "gbTargetFileInfo";
            this.gbTargetFileInfo.Size = new System.Drawing.Size(568, 112);
            this.gbTargetFileInfo.TabIndex = 5;
            this.gbTargetFileInfo.TabStop = false;
            this.gbTargetFileInfo.Text = "Target File Module Information";
            // 
            // tbTargetVersionInfo
            // 
            this.tbTargetVersionInfo.BackColor = System.Drawing.SystemColors.Control;
            this.tbTargetVersionInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbTargetVersionInfo.Location = new System.Drawing.Point(24, 43);
            this.tbTargetVersionInfo.Multiline = true;
            this.tbTargetVersionInfo.Name = "tbTargetVersionInfo";
            this.tbTargetVersionInfo.ReadOnly = true;
            this.tbTargetVersionInfo.Size = new System.Drawing.Size(504, 61);
            this.tbTargetVersionInfo.TabIndex = 2;
            this.tbTargetVersionInfo.Text = "TargetFileLocation";
            // 
            // tbTargetFileLocation
            // 
            this.tbTargetFileLocation.BackColor = System.Drawing.SystemColors.Control;
            this.tbTargetFileLocation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbTargetFileLocation.Location = new System.Drawing.Point(48, 24);
            this.tbTargetFileLocation.Name = "tbTargetFileLocation";
            this.tbTargetFileLocation.ReadOnly = true;
            this.tbTargetFileLocation.Size = new System.Drawing.Size(504, 14);
            this.tbTargetFileLocation.TabIndex = 1;
            this.tbTargetFileLocation.Text = "TargetFileLocation";
            this.tbTargetFileLocation.WordWrap = false;
            // 
            // pbTargetFileIcon
            // 
            this.pbTargetFileIcon.Location = new System.Drawing.Point(24, 23);
            this.pbTargetFileIcon.Name = "pbTargetFileIcon";
            this.pbTargetFileIcon.Size = new System.Drawing.Size(16, 16);
            this.pbTargetFileIcon.TabIndex = 0;
            this.pbTargetFileIcon.TabStop = false;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(400, 456);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(496, 456);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbAllow);
            this.groupBox2.Location = new System.Drawing.Point(8, 64);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(568, 88);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Allowed / Disallowed";
            // 
            // cbAllow
            // 
            this.cbAllow.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cbAllow.Location = new System.Drawing.Point(8, 24);
            this.cbAllow.Name = "cbAllow";
            this.cbAllow.Size = new System.Drawing.Size(552, 56);
            this.cbAllow.TabIndex = 0;
            this.cbAllow.Text = "Allow";
            this.cbAllow.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cbEntryEnabled);
            this.groupBox3.Location = new System.Drawing.Point(8, 8);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(568, 48);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Turn On / Off the Rule";
            // 
            // cbEntryEnabled
            // 
            this.cbEntryEnabled.Location = new System.Drawing.Point(8, 16);
            this.cbEntryEnabled.Name = "cbEntryEnabled";
            this.cbEntryEnabled.TabIndex = 0;
            this.cbEntryEnabled.Text = "Rule Active";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.cbApplyToAll);
            this.groupBox4.Location = new System.Drawing.Point(8, 160);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(568, 56);
            this.groupBox4.TabIndex = 3;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "System-wide setting";
            // 
            // cbApplyToAll
            // 
            this.cbApplyToAll.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cbApplyToAll.Location = new System.Drawing.Point(8, 16);
            this.cbApplyToAll.Name = "cbApplyToAll";
            this.cbApplyToAll.Size = new System.Drawing.Size(552, 32);
            this.cbApplyToAll.TabIndex = 0;
            this.cbApplyToAll.Text = "SystemWide";
            this.cbApplyToAll.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // FormRulesBase
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(586, 488);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gbTargetFileInfo);
            this.Controls.Add(this.gbHostFileInfo);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormRulesBase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Entry Rule";
            this.gbHostFileInfo.ResumeLayout(false);
            this.gbTargetFileInfo.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		#region DataBind
		private void DataBind()
		{
			cbEntryEnabled.Checked = m_RuleEntry.EntryEnabled;
			// The designer's "Allow" label is replaced by the rule's own description of the
			// action.
			cbAllow.Text = m_RuleEntry.AttackDescription;
			cbAllow.Checked	= m_RuleEntry.Allowed;
			cbApplyToAll.Text = m_RuleEntry.ApplyToAllDesc;
			cbApplyToAll.Checked = m_RuleEntry.ApplyToAll;

			// Both Exists checks for the host below get the same answer, since FileInfo caches the
			// file state on first read until Refresh is called.
			FileInfo fi = new FileInfo(m_RuleEntry.Host.FullModuleName);
			gbHostFileInfo.Text = "Host Program File Module Information " + m_RuleEntry.Host.BaseModuleName;
			// If the file is missing, no icon is shown.
			if(fi.Exists) {		// Checking this host program is also existing?
				Icon ico = IconReader.GetFileIcon(m_RuleEntry.Host.FullModuleName,
					IconReader.EnumIconSize.Small, false);
				// ToBitmap builds a separate Bitmap, so the Icon can be disposed at once while the
				// picture box keeps the image.
				this.pbHostFileIcon.Image = ico.ToBitmap();
				ico.Dispose();
			}
			this.tbHostFileLocation.Text = m_RuleEntry.Host.FullModuleName;

			string ver, company, desc;
			// If the file is missing, the version and description stored in the rule are shown.
			// The rule holds no company, so "n/a" is shown instead.
			if (fi.Exists) {	// This host program is existing..
				System.Diagnostics.FileVersionInfo vi = System.Diagnostics.FileVersionInfo.GetVersionInfo(m_RuleEntry.Host.FullModuleName);
				ver = vi.FileVersion;
				company = vi.CompanyName;
				desc = vi.FileDescription;
			}
			else {
				ver = m_RuleEntry.Host.FileVersion;
				company = "n/a";
				desc = m_RuleEntry.Host.FileDesc;
			}
			// For a missing host stored with version 1.0 and description X, the pane shows
			// "Version: 1.0", "Company: n/a" and "Description: X" on three lines of the multiline
			// box.
			this.tbHostVersionInfo.Text = string.Format("Version: {0}\r\nCompany: {1}\r\nDescription: {2}", ver, company, desc);

			// target program version information
			XmlFileModule target = m_RuleEntry.Target as XmlFileModule;
			// The Target must be an XmlFileModule for the path, name and version fields below.
			fi = new FileInfo(target.FullModuleName);
			gbTargetFileInfo.Text = "Target File Module Information " + target.BaseModuleName;
			if(fi.Exists) {	// Checking this target program file is also existing?
				Icon ico = IconReader.GetFileIcon(target.FullModuleName,
					IconReader.EnumIconSize.Small, false);
				this.pbTargetFileIcon.Image = ico.ToBitmap();
				ico.Dispose();
			}
			this.tbTargetFileLocation.Text = target.FullModuleName;

			// commandLine decides the layout at 368: when it is empty the pane has three lines,
			// otherwise a Command Line line comes first.
			string commandLine = string.Empty;
			if (m_RuleEntry.Target is CAttackedProcess) {
				commandLine = string.Empty;
			}
			// The same fallback as for the host: live version info from disk, or the rule's stored
			// version and description with "n/a" for the company.
			if (fi.Exists) {
				System.Diagnostics.FileVersionInfo vi = System.Diagnostics.FileVersionInfo.GetVersionInfo(target.FullModuleName);
				ver = vi.FileVersion;
				company	= vi.CompanyName;
				desc = vi.FileDescription;
			}
			else {
				ver = target.FileVersion;
				company = "n/a";
				desc = target.FileDesc;
			}
			if (commandLine == string.Empty)
				this.tbTargetVersionInfo.Text = string.Format("Version: {0}\r\nCompany: {1}\r\nDescription: {2}", ver, company, desc);
			else
				this.tbTargetVersionInfo.Text = string.Format("Command Line: {0}\r\nVersion: {1}\r\nCompany: {2}\r\nDescription: {3}", commandLine, ver, company, desc);
		}
		#endregion
		#region Control events
		/// <summary>
		/// Only warns when the option is turned on. Turning it off says nothing.
		/// </summary>
		private void cbApplyToAll_CheckedChanged(object sender, System.EventArgs e)
		{
			// Also runs when OK is not pressed, since the user may toggle the box while the dialog
			// is open.
			if (cbApplyToAll.Checked)
				MessageBox.Show(this, "When you turn on this option all redundant rules will be automatically deactivated.", "AntiHook");
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The rule entry is written only on OK. Cancel closes through its DialogResult and
			// leaves the entry unchanged.
			this.DialogResult = DialogResult.OK;
			m_RuleEntry.EntryEnabled = cbEntryEnabled.Checked;
			m_RuleEntry.Allowed = cbAllow.Checked;
			m_RuleEntry.ApplyToAll = cbApplyToAll.Checked;
		}
		#endregion
	}
}
