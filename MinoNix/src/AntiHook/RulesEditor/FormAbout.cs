/*
 * Shows a fixed-size About dialog whose version label is filled at construction from the running
 * assembly, with an OK button that closes it and a link label that opens its own text in an
 * external browser.
 */
namespace MinoNix.AntiHook.RulesEditor
{
	using System;
    using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;

	/// <summary>
	/// Summary description for FormAbout.
	/// </summary>
	public class FormAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.Label lblVersionInfo;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormAbout()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Must follow InitializeComponent, which creates the label and gives it placeholder
            // text that this line replaces.
            this.lblVersionInfo.Text = "MinoNix AntiHook Rules Editor " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only when disposing is true; the base call runs in
			// both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormAbout));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblVersionInfo = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.linkLabel = new System.Windows.Forms.LinkLabel();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(8, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(161, 153);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// lblVersionInfo
			// 
			this.lblVersionInfo.Location = new System.Drawing.Point(192, 8);
			this.lblVersionInfo.Name = "lblVersionInfo";
			this.lblVersionInfo.Size = new System.Drawing.Size(296, 23);
			this.lblVersionInfo.TabIndex = 1;
			this.lblVersionInfo.Text = "Here goes the version information";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(192, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(336, 48);
			this.label2.TabIndex = 2;
			this.label2.Text = "MinoNix introduces a revolutionary real-time Intrusion Detection and Preventi" +
				"on System for protecting your systems from hackers and Spyware.";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(192, 120);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(336, 23);
			this.label3.TabIndex = 3;
			this.label3.Text = "MinoNix, Copyright © 1999 - 2005";
			// 
			// linkLabel
			// 
			this.linkLabel.Location = new System.Drawing.Point(192, 144);
			this.linkLabel.Name = "linkLabel";
			this.linkLabel.Size = new System.Drawing.Size(336, 23);
			this.linkLabel.TabIndex = 4;
			this.linkLabel.TabStop = true;
			this.linkLabel.Text = "http://www.vendor.example";
			this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(440, 184);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 23);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// FormAbout
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(538, 216);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.linkLabel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblVersionInfo);
			this.Controls.Add(this.pictureBox1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About AntiHook Rules Editor";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// btnOK is also the form's AcceptButton, so pressing Enter reaches this handler too.
			this.Close();
		}

        private void linkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Starts the browser executable by name with the link label's visible text as its
            // argument, so editing that text changes the address opened.
            System.Diagnostics.Process.Start("iexplore.exe", linkLabel.Text);
        }
    }
}
