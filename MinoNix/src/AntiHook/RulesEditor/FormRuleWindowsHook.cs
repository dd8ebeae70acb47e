/*
 * Shows one Windows hook rule in a fixed dialog and lets the user switch its active and allowed
 * flags. The constructor builds the controls, keeps the rule entry it was given, and then calls
 * DataBind. DataBind copies the two flags and the description text into the check boxes. It also
 * fills the host and injected-module panels from the files on disk when they exist, and from the
 * rule's own data when they do not. Only btnOK_Click writes back, and only EntryEnabled and
 * Allowed. Cancel closes with DialogResult.Cancel and leaves the rule as it was. DataBind expects
 * the rule's Target to be a WindowsHookTarget.
 */
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

namespace MinoNix.AntiHook.RulesEditor
{
	/// <summary>
	/// Summary description for FormRuleWindowsHook.
	/// </summary>
	public class FormRuleWindowsHook : System.Windows.Forms.Form
	{
		#region Control Declarations
		private System.Windows.Forms.GroupBox gbTargetFileInfo;
		private System.Windows.Forms.TextBox tbTargetVersionInfo;
		private System.Windows.Forms.TextBox tbTargetFileLocation;
		private System.Windows.Forms.PictureBox pbTargetFileIcon;
		private System.Windows.Forms.GroupBox gbHostFileInfo;
		private System.Windows.Forms.TextBox tbHostVersionInfo;
		private System.Windows.Forms.TextBox tbHostFileLocation;
		private System.Windows.Forms.PictureBox pbHostFileIcon;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox cbEntryEnabled;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox cbAllow;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		#endregion

		/// <summary>
		/// The rule being edited. OK writes the flags straight into this object, so whoever passed
		/// it in sees the change without a further step.
		/// </summary>
		private RuleEntryWindowsHook m_RuleEntry;

		private System.ComponentModel.Container components = null;

		public FormRuleWindowsHook(RuleEntryWindowsHook ruleEntry)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Set after InitializeComponent and before DataBind, because DataBind reads both the
			// controls and this field.
			m_RuleEntry = ruleEntry;

			DataBind();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormRuleWindowsHook));
			this.gbTargetFileInfo = new System.Windows.Forms.GroupBox();
			this.tbTargetVersionInfo = new System.Windows.Forms.TextBox();
			this.tbTargetFileLocation = new System.Windows.Forms.TextBox();
			this.pbTargetFileIcon = new System.Windows.Forms.PictureBox();
			this.gbHostFileInfo = new System.Windows.Forms.GroupBox();
			this.tbHostVersionInfo = new System.Windows.Forms.TextBox();
			this.tbHostFileLocation = new System.Windows.Forms.TextBox();
			this.pbHostFileIcon = new System.Windows.Forms.PictureBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cbEntryEnabled = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cbAllow = new System.Windows.Forms.CheckBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.gbTargetFileInfo.SuspendLayout();
			this.gbHostFileInfo.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbTargetFileInfo
			// 
			this.gbTargetFileInfo.BackColor = System.Drawing.SystemColors.Control;
			this.gbTargetFileInfo.Controls.Add(this.tbTargetVersionInfo);
			this.gbTargetFileInfo.Controls.Add(this.tbTargetFileLocation);
			this.gbTargetFileInfo.Controls.Add(this.pbTargetFileIcon);
			this.gbTargetFileInfo.Location = new System.Drawing.Point(8, 272);
			this.gbTargetFileInfo.Name = "gbTargetFileInfo";
			this.gbTargetFileInfo.Size = new System.Drawing.Size(568, 112);
			this.gbTargetFileInfo.TabIndex = 12;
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
			// gbHostFileInfo
			// 
			this.gbHostFileInfo.BackColor = System.Drawing.SystemColors.Control;
			this.gbHostFileInfo.Controls.Add(this.tbHostVersionInfo);
			this.gbHostFileInfo.Controls.Add(this.tbHostFileLocation);
			this.gbHostFileInfo.Controls.Add(this.pbHostFileIcon);
			this.gbHostFileInfo.Location = new System.Drawing.Point(8, 160);
			this.gbHostFileInfo.Name = "gbHostFileInfo";
			this.gbHostFileInfo.Size = new System.Drawing.Size(568, 104);
			this.gbHostFileInfo.TabIndex = 11;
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
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.cbEntryEnabled);
			this.groupBox3.Location = new System.Drawing.Point(8, 8);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(568, 48);
			this.groupBox3.TabIndex = 8;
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
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.cbAllow);
			this.groupBox2.Location = new System.Drawing.Point(8, 64);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(568, 88);
			this.groupBox2.TabIndex = 9;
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
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(496, 400);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 14;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(400, 400);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 13;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// FormRuleWindowsHook
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(584, 432);
			this.Controls.Add(this.gbTargetFileInfo);
			this.Controls.Add(this.gbHostFileInfo);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FormRuleWindowsHook";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "FormRuleWindowsHook";
			this.gbTargetFileInfo.ResumeLayout(false);
			this.gbHostFileInfo.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fills every control from m_RuleEntry. It runs once, from the constructor, so later
		/// changes to the rule are not shown.
		/// </summary>
		void DataBind()
		{
			// Replaces the designer caption set in InitializeComponent.
			this.Text="Windows Hook settings";
			// Rule Active
			cbEntryEnabled.Checked = m_RuleEntry.EntryEnabled;
			// allowed / disallowed

			cbAllow.Text = m_RuleEntry.AttackDescription;
			cbAllow.Checked = m_RuleEntry.Allowed;

			// gbHostFileInfo
			FileInfo tempFileInfo = new FileInfo(m_RuleEntry.Host.FullModuleName);
			gbHostFileInfo.Text = "Host Program File Module Information "+m_RuleEntry.Host.BaseModuleName;
			// The icon is read only when the file exists; otherwise pbHostFileIcon keeps no image.
			if(tempFileInfo.Exists)
			{
				System.Drawing.Icon icon = IconReader.GetFileIcon(m_RuleEntry.Host.FullModuleName, IconReader.EnumIconSize.Small, false);
				pbHostFileIcon.Image = icon.ToBitmap();
				// ToBitmap makes a separate image, so the icon can be released at once.
				icon.Dispose();
			}
			tbHostFileLocation.Text = m_RuleEntry.Host.FullModuleName;
			string fVersion;
			string fCompany;
			string fDescription;
			// Version data comes from the file itself when it is on this disk. Otherwise the
			// version and description recorded in the rule are shown, and the company reads n/a.
			if(tempFileInfo.Exists)
			{
				FileVersionInfo fileInformation = FileVersionInfo.GetVersionInfo(m_RuleEntry.Host.FullModuleName);
				fVersion = fileInformation.FileVersion;
				fCompany = fileInformation.CompanyName;
				fDescription = fileInformation.FileDescription;
			}
			else
			{
				// take from m_RuleEntry
				fVersion = m_RuleEntry.Host.FileVersion;
				fCompany = "n/a";
				fDescription = m_RuleEntry.Host.FileDesc;
			}
			// Three lines, e.g. "Version: 1.2", "Company: n/a", "Description: Module".
			tbHostVersionInfo.Text = string.Format("Version: {0}\r\nCompany: {1}\r\nDescription: {2}",fVersion,fCompany,fDescription);

			//gbTargetFileInfo
			WindowsHookTarget targetInfo = m_RuleEntry.Target as WindowsHookTarget;
			// tempFileInfo is reused for the injected module, and the same exists check gates its
			// icon and version data.
			tempFileInfo = new FileInfo(targetInfo.ModuleBeingInjected);
			gbTargetFileInfo.Text = "Module being injected ";
			if(tempFileInfo.Exists)
			{
				System.Drawing.Icon icon = IconReader.GetFileIcon(targetInfo.ModuleBeingInjected, IconReader.EnumIconSize.Small, false);
				pbTargetFileIcon.Image = icon.ToBitmap();
				icon.Dispose();
			}
			tbTargetFileLocation.Text = targetInfo.ModuleBeingInjected;
			if(tempFileInfo.Exists)
			{
				FileVersionInfo fileInformation = FileVersionInfo.GetVersionInfo(targetInfo.ModuleBeingInjected);
				fVersion = fileInformation.FileVersion;
				fCompany = fileInformation.CompanyName;
				fDescription = fileInformation.FileDescription;
			}
			else
			{
				// Unlike the host, nothing is taken from the rule here: all three fields read n/a
				// when the file is missing.
				fVersion="n/a";
				fCompany="n/a";
				fDescription="n/a";
			}
			tbTargetVersionInfo.Text = string.Format("Version: {0}\r\nCompany: {1}\r\nDescription: {2}",fVersion,fCompany,fDescription);
		}
		/// <summary>
		/// Нажатие кнопки ОК
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes a modally shown dialog once this handler returns. The
			// flags are copied back only here, so Cancel or closing the window leaves the rule
			// unchanged.
			DialogResult = DialogResult.OK;
			// Rule Active flag
			m_RuleEntry.EntryEnabled = cbEntryEnabled.Checked;
			// allow / disallow flag
			m_RuleEntry.Allowed = cbAllow.Checked;

		}
	}
}
