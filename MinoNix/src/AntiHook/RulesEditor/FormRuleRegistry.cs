/*
 * Shows a modal dialog for editing one registry-modification rule: whether the rule is active and
 * whether its change is allowed. The constructor builds the controls, then DataBind copies the
 * entry's flags, attack description and host module details into them. It also picks the window
 * title from the host's entity type. The entry is held in m_RuleEntry, and btnOK_Click writes the
 * two checkbox states back to it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace MinoNix.AntiHook.RulesEditor {
	public class FormRuleRegistry : System.Windows.Forms.Form {

		/// <summary>
		/// Read by DataBind to fill the controls and updated by btnOK_Click; nothing else touches
		/// it.
		/// </summary>
		private RuleEntryRegistryModification m_RuleEntry;

		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox cbAllow;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox cbEntryEnabled;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.GroupBox gbHostFileInfo;
		private System.Windows.Forms.TextBox tbHostVersionInfo;
		private System.Windows.Forms.TextBox tbHostFileLocation;
		private System.Windows.Forms.PictureBox pbHostFileIcon;
		private System.ComponentModel.Container components = null;

		public FormRuleRegistry(RuleEntryRegistryModification ruleEntry) {
			// DataBind writes to the controls, so they must be created first.
			InitializeComponent();

			m_RuleEntry = ruleEntry;
			DataBind();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Pressing Enter runs btnOK_Click through AcceptButton, and Escape closes the dialog
		/// through CancelButton.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormRuleRegistry));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cbAllow = new System.Windows.Forms.CheckBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cbEntryEnabled = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.gbHostFileInfo = new System.Windows.Forms.GroupBox();
			this.tbHostVersionInfo = new System.Windows.Forms.TextBox();
			this.tbHostFileLocation = new System.Windows.Forms.TextBox();
			this.pbHostFileIcon = new System.Windows.Forms.PictureBox();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.gbHostFileInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.cbAllow);
			this.groupBox2.Location = new System.Drawing.Point(13, 69);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(595, 93);
			this.groupBox2.TabIndex = 9;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Allowed / Disallowed";
			// 
			// cbAllow
			// 
			this.cbAllow.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.cbAllow.Location = new System.Drawing.Point(9, 25);
			this.cbAllow.Name = "cbAllow";
			this.cbAllow.Size = new System.Drawing.Size(575, 59);
			this.cbAllow.TabIndex = 0;
			this.cbAllow.Text = "Allow";
			this.cbAllow.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(520, 288);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(87, 25);
			this.btnCancel.TabIndex = 14;
			this.btnCancel.Text = "Cancel";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.cbEntryEnabled);
			this.groupBox3.Location = new System.Drawing.Point(13, 7);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(595, 50);
			this.groupBox3.TabIndex = 8;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Turn On / Off the Rule";
			// 
			// cbEntryEnabled
			// 
			this.cbEntryEnabled.Location = new System.Drawing.Point(9, 16);
			this.cbEntryEnabled.Name = "cbEntryEnabled";
			this.cbEntryEnabled.Size = new System.Drawing.Size(122, 26);
			this.cbEntryEnabled.TabIndex = 0;
			this.cbEntryEnabled.Text = "Rule Active";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(408, 288);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(87, 25);
			this.btnOK.TabIndex = 13;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// gbHostFileInfo
			// 
			this.gbHostFileInfo.BackColor = System.Drawing.SystemColors.Control;
			this.gbHostFileInfo.Controls.Add(this.tbHostVersionInfo);
			this.gbHostFileInfo.Controls.Add(this.tbHostFileLocation);
			this.gbHostFileInfo.Controls.Add(this.pbHostFileIcon);
			this.gbHostFileInfo.Location = new System.Drawing.Point(13, 168);
			this.gbHostFileInfo.Name = "gbHostFileInfo";
			this.gbHostFileInfo.Size = new System.Drawing.Size(595, 109);
			this.gbHostFileInfo.TabIndex = 11;
			this.gbHostFileInfo.TabStop = false;
			this.gbHostFileInfo.Text = "Host Program File Module Information";
			//
			// tbHostVersionInfo
			//
			this.tbHostVersionInfo.BackColor = System.Drawing.SystemColors.Control;
			this.tbHostVersionInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbHostVersionInfo.Location = new System.Drawing.Point(28, 45);
			this.tbHostVersionInfo.Multiline = true;
			this.tbHostVersionInfo.Name = "tbHostVersionInfo";
			this.tbHostVersionInfo.ReadOnly = true;
			this.tbHostVersionInfo.Size = new System.Drawing.Size(556, 56);
			this.tbHostVersionInfo.TabIndex = 2;
			this.tbHostVersionInfo.Text = "HostFileLocation";
			//
			// tbHostFileLocation
			//
			this.tbHostFileLocation.BackColor = System.Drawing.SystemColors.Control;
			this.tbHostFileLocation.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbHostFileLocation.Location = new System.Drawing.Point(56, 25);
			this.tbHostFileLocation.Name = "tbHostFileLocation";
			this.tbHostFileLocation.ReadOnly = true;
			this.tbHostFileLocation.Size = new System.Drawing.Size(528, 13);
			this.tbHostFileLocation.TabIndex = 1;
			this.tbHostFileLocation.Text = "HostFileLocation";
			this.tbHostFileLocation.WordWrap = false;
			// 
			// pbHostFileIcon
			// 
			this.pbHostFileIcon.Location = new System.Drawing.Point(28, 24);
			this.pbHostFileIcon.Name = "pbHostFileIcon";
			this.pbHostFileIcon.Size = new System.Drawing.Size(19, 17);
			this.pbHostFileIcon.TabIndex = 0;
			this.pbHostFileIcon.TabStop = false;
			// 
			// FormRuleRegistry
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(616, 320);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.gbHostFileInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FormRuleRegistry";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FormRuleRegistry";
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.gbHostFileInfo.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// For entity types not tested below, the title set in the designer stays.
		/// </summary>
		private void DataBind() {
			SuspiciousApplication host ;

			if (m_RuleEntry.Host.XmlEntityType == XmlEntityType.AppInitDLLIsBeingInstalled) {
				this.Text = "Application Initialisation DLL settings";
			}
			else
			if (m_RuleEntry.Host.XmlEntityType == XmlEntityType.LoadAtStartupAppIsBeingInstalled) {
				this.Text = "Load at startup program settings";
			}
			else
			if (m_RuleEntry.Host.XmlEntityType == XmlEntityType.DriverIsBeingInstalled) {
				host = m_RuleEntry.Host as SuspiciousApplication;
				// The title depends on which value name appears in AdditionalInfo; if neither
				// appears, the title set in the designer stays.
				if (host.AdditionalInfo.IndexOf("<ValueName>Type</ValueName>") != -1)
					this.Text = "Device drivers and rootkits settings";
				else
					if (host.AdditionalInfo.IndexOf("<ValueName>Start</ValueName>") != -1)
					this.Text = "Disable drivers or/and NT services settings";
			}

			cbEntryEnabled.Checked	= m_RuleEntry.EntryEnabled;
			// The attack description becomes the checkbox caption, which wraps inside the tall
			// checkbox.
			cbAllow.Text			= m_RuleEntry.AttackDescription;
			cbAllow.Checked			= m_RuleEntry.Allowed;

			// Used only for its Exists check, which decides below whether icon and version data
			// come from the file on disk.
			FileInfo hostFileInfo = new FileInfo(m_RuleEntry.Host.FullModuleName);
			gbHostFileInfo.Text		= "Host Program File Module Information " + m_RuleEntry.Host.BaseModuleName;

			// The icon is loaded only from an existing file; otherwise the picture box stays
			// empty.
			if (hostFileInfo.Exists) {
				System.Drawing.Icon ic = IconReader.GetFileIcon(m_RuleEntry.Host.FullModuleName, IconReader.EnumIconSize.Small, false);
				pbHostFileIcon.Image       = ic.ToBitmap();
				ic.Dispose();
			}

			tbHostFileLocation.Text	= m_RuleEntry.Host.FullModuleName;

			String version, company, description;
			// Version details are read from the file when it exists; otherwise the stored
			// FileVersion and FileDesc are shown and the company reads "n/a", as the entry holds
			// no company.
			if (hostFileInfo.Exists) {
				FileVersionInfo vi	= FileVersionInfo.GetVersionInfo(m_RuleEntry.Host.FullModuleName);
				version				= vi.FileVersion;
				company				= vi.CompanyName;
				description			= vi.FileDescription;
			}
			else {
				version				= m_RuleEntry.Host.FileVersion;
				company				= "n/a";
				description			= m_RuleEntry.Host.FileDesc;
			}
			// Gives three lines, e.g. "Version: 1.0", "Company: n/a", "Description: X", which the
			// multiline text box shows one under another.
			tbHostVersionInfo.Text		= String.Format("Version: {0}" + "\r\n" + "Company: {1}" + "\r\n" + "Description: {2}", version, company, description);
		}

		/// <summary>
		/// Only the enabled and allowed flags are written back, and only here, so Cancel leaves the
		/// rule entry unchanged.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e) {
			m_RuleEntry.EntryEnabled	= cbEntryEnabled.Checked;
			m_RuleEntry.Allowed			= cbAllow.Checked;

			// Setting DialogResult closes the modal dialog. The OK button has no DialogResult of
			// its own, so without this line the dialog would stay open.
			DialogResult				= DialogResult.OK;
		}

	}
}
