/*
 * A modal dialog for a rule that links a host module to a launched or terminated target, editing
 * only the rule's "active" and "allowed" flags. The constructor builds the controls and then calls
 * DataBind, which titles the form from the target's operation and copies the flags and attack
 * description into the check boxes. DataBind then fills two read-only sections, host then target,
 * with the same steps: an icon and the file's version resource when the path exists on disk, or
 * the values stored in the rule otherwise. The same locals are reused for both sections.
 * btnOK_Click writes the two check states back into the caller's entry object.
 */
namespace MinoNix.AntiHook.RulesEditor
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Windows.Forms;

    public class FormRuleLaunchedTerminated : Form
    {
        private Button btnCancel;
        private Button btnOK;
        private CheckBox cbAllow;
        private CheckBox cbEntryEnabled;
        private Container components = null;
        private GroupBox gbHostFileInfo;
        private GroupBox gbTargetFileInfo;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private PictureBox pbHostFileIcon;
        private PictureBox pbTargetFileIcon;
        /// <summary>
        /// The caller's entry: DataBind only reads it, and btnOK_Click is the only writer.
        /// </summary>
        private RuleEntryCreatedTerminated m_RuleEntry;
        private TextBox tbHostFileLocation;
        private TextBox tbHostVersionInfo;
        private TextBox tbTargetFileLocation;
        private TextBox tbTargetVersionInfo;

        /// <summary>
        /// Controls must exist before DataBind fills them; the entry is changed in place only on
        /// OK.
        /// </summary>
        public FormRuleLaunchedTerminated(RuleEntryCreatedTerminated ruleEntry)
        {
            this.InitializeComponent();
            this.m_RuleEntry = ruleEntry;
            this.DataBind();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void DataBind()
        {
            // Target must be a ProcessCreatedTerminated; otherwise `as` yields null and reading
            // Operation throws.
            ProcessCreatedTerminated process = this.m_RuleEntry.Target as ProcessCreatedTerminated;
            // Any operation other than Created gets the terminated title.
            if (process.Operation == ProcessCreatedTerminatedType.Created)
            {
                this.Text = "Launched process settings";
            }
            else
            {
                this.Text = "Terminated process settings";
            }
            this.cbEntryEnabled.Checked = this.m_RuleEntry.EntryEnabled;
            // The allow check box label becomes the entry's attack description, replacing the
            // designer text.
            this.cbAllow.Text = this.m_RuleEntry.AttackDescription;
            this.cbAllow.Checked = this.m_RuleEntry.Allowed;
            // For now this FileInfo checks the host path; both host branches below rely on it.
            FileInfo info = new FileInfo(this.m_RuleEntry.Host.FullModuleName);
            this.gbHostFileInfo.Text = "Host Program File Module Information " + this.m_RuleEntry.Host.BaseModuleName;
            // If the host file is missing, no icon is loaded and the picture box stays empty.
            if (info.Exists)
            {
                Icon fileIcon = IconReader.GetFileIcon(this.m_RuleEntry.Host.FullModuleName, IconReader.EnumIconSize.Small, false);
                this.pbHostFileIcon.Image = fileIcon.ToBitmap();
                // The picture box holds the bitmap copy, so the icon can be released at once.
                fileIcon.Dispose();
            }
            this.tbHostFileLocation.Text = this.m_RuleEntry.Host.FullModuleName;
            string fileVersion;
            string companyName;
            string fileDescription;
            // The file's own version resource wins over the values kept in the rule; the fallback
            // has no company value, so "n/a" is shown.
            if (info.Exists)
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(this.m_RuleEntry.Host.FullModuleName);
                fileVersion = versionInfo.FileVersion;
                companyName = versionInfo.CompanyName;
                fileDescription = versionInfo.FileDescription;
            }
            else
            {
                fileVersion = this.m_RuleEntry.Host.FileVersion;
                companyName = "n/a";
                fileDescription = this.m_RuleEntry.Host.FileDesc;
            }
            // Null version fields are formatted as empty text.
            this.tbHostVersionInfo.Text = string.Format("Version: {0}\r\nCompany: {1}\r\nDescription: {2}", fileVersion, companyName, fileDescription);
            // The same Target must also be an XmlFileModule, or target is null and the next line
            // throws.
            XmlFileModule target = this.m_RuleEntry.Target as XmlFileModule;
            // info is reassigned so the existence checks below test the target file, not the host.
            info = new FileInfo(target.FullModuleName);
            // Replaces the designer caption; unlike the host box, no module name is appended.
            this.gbTargetFileInfo.Text = "Module being injected ";
            // Tests the target path here, since info was reassigned just above.
            if (info.Exists)
            {
                Icon icon2 = IconReader.GetFileIcon(target.FullModuleName, IconReader.EnumIconSize.Small, false);
                this.pbTargetFileIcon.Image = icon2.ToBitmap();
                icon2.Dispose();
            }
            // The target path is shown even when the file is missing, the same as for the host.
            this.tbTargetFileLocation.Text = target.FullModuleName;
            if (info.Exists)
            {
                FileVersionInfo info3 = FileVersionInfo.GetVersionInfo(target.FullModuleName);
                fileVersion = info3.FileVersion;
                companyName = info3.CompanyName;
                fileDescription = info3.FileDescription;
            }
            else
            {
                // Without the file, the version and description come from the module record,
                // overwriting the host values left in these locals.
                fileVersion = target.FileVersion;
                companyName = "n/a";
                fileDescription = target.FileDesc;
            }
            // Null fields from the version resource are formatted as empty text.
            this.tbTargetVersionInfo.Text = string.Format("Version: {0}\r\nCompany: {1}\r\nDescription: {2}", fileVersion, companyName, fileDescription);
        }

        /// <summary>
        /// Designer layout in pixels, with sizes often in hex. The host box starts at y 160 and the
        /// target box at 0x110 (272), 0x70 (112) tall. The buttons sit at y 400 inside a client
        /// area 0x248 by 430 (584 by 430).
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager manager = new ResourceManager(typeof(FormRuleLaunchedTerminated));
            this.gbHostFileInfo = new GroupBox();
            this.tbHostVersionInfo = new TextBox();
            this.tbHostFileLocation = new TextBox();
            this.pbHostFileIcon = new PictureBox();
            this.groupBox3 = new GroupBox();
            this.cbEntryEnabled = new CheckBox();
            this.gbTargetFileInfo = new GroupBox();
            this.tbTargetVersionInfo = new TextBox();
            this.tbTargetFileLocation = new TextBox();
            this.pbTargetFileIcon = new PictureBox();
            this.btnCancel = new Button();
            this.groupBox2 = new GroupBox();
            this.cbAllow = new CheckBox();
            this.btnOK = new Button();
            this.gbHostFileInfo.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.gbTargetFileInfo.SuspendLayout();
            this.groupBox2.SuspendLayout();
            base.SuspendLayout();
            this.gbHostFileInfo.BackColor = SystemColors.Control;
            this.gbHostFileInfo.Controls.Add(this.tbHostVersionInfo);
            this.gbHostFileInfo.Controls.Add(this.tbHostFileLocation);
            this.gbHostFileInfo.Controls.Add(this.pbHostFileIcon);
            this.gbHostFileInfo.Location = new Point(8, 160);
            this.gbHostFileInfo.Name = "gbHostFileInfo";
            this.gbHostFileInfo.Size = new Size(0x238, 0x68);
            this.gbHostFileInfo.TabIndex = 0x11;
            this.gbHostFileInfo.TabStop = false;
            this.gbHostFileInfo.Text = "Host Program File Module Information";
            this.tbHostVersionInfo.BackColor = SystemColors.Control;
            this.tbHostVersionInfo.BorderStyle = BorderStyle.None;
            this.tbHostVersionInfo.Location = new Point(0x18, 0x2b);
            this.tbHostVersionInfo.Multiline = true;
            this.tbHostVersionInfo.Name = "tbHostVersionInfo";
            this.tbHostVersionInfo.ReadOnly = true;
            this.tbHostVersionInfo.Size = new Size(0x1f8, 0x35);
            this.tbHostVersionInfo.TabIndex = 2;
            this.tbHostVersionInfo.Text = "HostFileLocation";
            this.tbHostFileLocation.BackColor = SystemColors.Control;
            this.tbHostFileLocation.BorderStyle = BorderStyle.None;
            this.tbHostFileLocation.Location = new Point(0x30, 0x18);
            this.tbHostFileLocation.Name = "tbHostFileLocation";
            this.tbHostFileLocation.ReadOnly = true;
            this.tbHostFileLocation.Size = new Size(0x1f8, 14);
            this.tbHostFileLocation.TabIndex = 1;
            this.tbHostFileLocation.Text = "HostFileLocation";
            this.tbHostFileLocation.WordWrap = false;
            this.pbHostFileIcon.Location = new Point(0x18, 0x17);
            this.pbHostFileIcon.Name = "pbHostFileIcon";
            this.pbHostFileIcon.Size = new Size(0x10, 0x10);
            this.pbHostFileIcon.TabIndex = 0;
            this.pbHostFileIcon.TabStop = false;
            this.groupBox3.Controls.Add(this.cbEntryEnabled);
            this.groupBox3.Location = new Point(8, 8);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(0x238, 0x30);
            this.groupBox3.TabIndex = 15;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Turn On / Off the Rule";
            this.cbEntryEnabled.Location = new Point(8, 0x10);
            this.cbEntryEnabled.Name = "cbEntryEnabled";
            this.cbEntryEnabled.TabIndex = 0;
            this.cbEntryEnabled.Text = "Rule Active";
            this.gbTargetFileInfo.BackColor = SystemColors.Control;
            this.gbTargetFileInfo.Controls.Add(this.tbTargetVersionInfo);
            this.gbTargetFileInfo.Controls.Add(this.tbTargetFileLocation);
            this.gbTargetFileInfo.Controls.Add(this.pbTargetFileIcon);
            this.gbTargetFileInfo.Location = new Point(8, 0x110);
            this.gbTargetFileInfo.Name = "gbTargetFileInfo";
            this.gbTargetFileInfo.Size = new Size(0x238, 0x70);
            this.gbTargetFileInfo.TabIndex = 0x12;
            this.gbTargetFileInfo.TabStop = false;
            this.gbTargetFileInfo.Text = "Target File Module Information";
            this.tbTargetVersionInfo.BackColor = SystemColors.Control;
            this.tbTargetVersionInfo.BorderStyle = BorderStyle.None;
            this.tbTargetVersionInfo.Location = new Point(0x18, 0x2b);
            this.tbTargetVersionInfo.Multiline = true;
            this.tbTargetVersionInfo.Name = "tbTargetVersionInfo";
            this.tbTargetVersionInfo.ReadOnly = true;
            this.tbTargetVersionInfo.Size = new Size(0x1f8, 0x3d);
            this.tbTargetVersionInfo.TabIndex = 2;
            this.tbTargetVersionInfo.Text = "TargetFileLocation";
            this.tbTargetFileLocation.BackColor = SystemColors.Control;
            this.tbTargetFileLocation.BorderStyle = BorderStyle.None;
            this.tbTargetFileLocation.Location = new Point(0x30, 0x18);
            this.tbTargetFileLocation.Name = "tbTargetFileLocation";
            this.tbTargetFileLocation.ReadOnly = true;
            this.tbTargetFileLocation.Size = new Size(0x1f8, 14);
            this.tbTargetFileLocation.TabIndex = 1;
            this.tbTargetFileLocation.Text = "TargetFileLocation";
            this.tbTargetFileLocation.WordWrap = false;
            this.pbTargetFileIcon.Location = new Point(0x18, 0x17);
            this.pbTargetFileIcon.Name = "pbTargetFileIcon";
            this.pbTargetFileIcon.Size = new Size(0x10, 0x10);
            this.pbTargetFileIcon.TabIndex = 0;
            this.pbTargetFileIcon.TabStop = false;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(0x1f0, 400);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 20;
            this.btnCancel.Text = "Cancel";
            this.groupBox2.Controls.Add(this.cbAllow);
            this.groupBox2.Location = new Point(8, 0x40);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(0x238, 0x58);
            this.groupBox2.TabIndex = 0x10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Allowed / Disallowed";
            this.cbAllow.CheckAlign = ContentAlignment.TopLeft;
            this.cbAllow.Location = new Point(8, 0x18);
            this.cbAllow.Name = "cbAllow";
            this.cbAllow.Size = new Size(0x228, 0x38);
            this.cbAllow.TabIndex = 0;
            this.cbAllow.Text = "Allow";
            this.cbAllow.TextAlign = ContentAlignment.TopLeft;
            this.btnOK.Location = new Point(400, 400);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 0x13;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            base.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new Size(5, 14);
            base.CancelButton = this.btnCancel;
            base.ClientSize = new Size(0x248, 430);
            base.Controls.Add(this.gbHostFileInfo);
            base.Controls.Add(this.groupBox3);
            base.Controls.Add(this.gbTargetFileInfo);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.btnOK);
            this.Font = new Font("Tahoma", 8.25f);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.Name = "FormRuleLaunchedTerminated";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "FormRuleLaunchedTerminated";
            this.gbHostFileInfo.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.gbTargetFileInfo.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it only after this handler returns, so the
        /// two writes below still run first.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Only OK writes back to the entry; Cancel closes the dialog and leaves it untouched.
            base.DialogResult = DialogResult.OK;
            this.m_RuleEntry.EntryEnabled = this.cbEntryEnabled.Checked;
            // Host and target details are display only and are never written back to the entry.
            this.m_RuleEntry.Allowed = this.cbAllow.Checked;
        }
    }
}
