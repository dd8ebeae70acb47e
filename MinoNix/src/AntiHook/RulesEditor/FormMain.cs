/*
 * Windows Forms editor for AntiHook rules. It loads every rule list through RuleEditor.Instance,
 * binds each list to its own DataGrid on a numbered tab page, and writes changes back only when
 * Apply is pressed. At load the ten pages are taken out of the tab control and kept in a sorted
 * list keyed by page number minus one. Clicking an outlook-bar icon swaps the matching page in, so
 * the control holds one page at a time and page 0 is always the visible grid. Grid clicks toggle a
 * rule's flags, and the context menu edits or removes entries. Every edit enables Apply, and that
 * enabled state is what the closing prompt checks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Threading;

using MinoNix;
using MinoNix.Data;
using MinoNix.Windows.CustomControls;
using MinoNix.SpecialServices;

namespace MinoNix.AntiHook.RulesEditor
{
	/// <summary>
	/// Main window. Besides the designer fields it keeps per-grid lookup tables, so the shared
	/// mouse, context-menu and icon handlers can work on whichever grid is visible.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Maps each DataGrid to the number of column styles its InitializeGrid method added. The
		/// last of these is the hidden ID column, so GetCurrentRuleEntry reads the column count
		/// minus one. The table is filled with Hashtable.Add, so it must be cleared before a grid
		/// is initialized again.
		/// </summary>
		private Hashtable m_htDatagridToNumColumn;
		/// <summary>
		/// Maps each DataGrid to true once its MouseUp and MouseDown handlers are attached. It is
		/// never cleared, which keeps a refresh from attaching the handlers a second time.
		/// </summary>
		private Hashtable m_htDatagridToMouseEvents;
		/// <summary>
		/// Images loaded from manifest resources, keyed by short lower-case names such as img1.ico.
		/// SetMainOutlookBar looks them up when it builds the icons.
		/// </summary>
		private Hashtable m_htEmbbededImages;
		/// <summary>
		/// Holds all ten tab pages after CreateStagingTabControl, keyed 0 to 9 for tabPage1 to
		/// tabPage10, while the tab control itself shows only one of them.
		/// </summary>
		private SortedList m_slTabPages;

		/// <summary>
		/// Created at load time in SetMainOutlookBar, not by the designer.
		/// </summary>
		private OutlookBar.OutlookBar m_OutlookBar;
		private OutlookBar.IconPanel m_ipRules;
		private OutlookBar.IconPanel m_ipOptions;
		private OutlookBar.IconPanel m_ipOtherShortcuts;
		private System.Windows.Forms.Panel panelMain;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem miProperties;
		private System.Windows.Forms.MenuItem miRemoveEntry;
		private System.Windows.Forms.MenuItem miRemoveAll;
		/// <summary>
		/// Image strip for the icon-and-text column. The index returned by
		/// OnGetIconIndexForRowForEntryEnabledColumn, taken from EnumAntiHookIcons, selects the
		/// image.
		/// </summary>
		private System.Windows.Forms.ImageList imageListAtacks;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem miClose;
		private System.Windows.Forms.MenuItem miApply;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.MenuItem miRefresh;
		private System.Windows.Forms.TabControl m_TabControl;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TabPage tabPage5;
		private System.Windows.Forms.TabPage tabPage6;
		private System.Windows.Forms.TabPage tabPage7;
		private System.Windows.Forms.TabPage tabPage8;
		private System.Windows.Forms.TabPage tabPage9;
		private System.Windows.Forms.TabPage tabPage10;
		private System.Windows.Forms.DataGrid m_dgDLLsBeingLoaded;
		private System.Windows.Forms.DataGrid m_dgProcessBeingModified;
		private System.Windows.Forms.DataGrid m_dgRegistryModification;
		private System.Windows.Forms.DataGrid m_dgDeviceDrivers;
		private System.Windows.Forms.DataGrid m_dgWindowsHooks;
		private System.Windows.Forms.DataGrid m_dgLaunchedTerminated;
		private System.Windows.Forms.DataGrid m_dgCanStartAny;
		private System.Windows.Forms.DataGrid m_dgCanBeStartedByAny;
		private System.Windows.Forms.DataGrid m_dgCanTerminateAny;
		private System.Windows.Forms.DataGrid m_dgCanBeTerminatedByAny;
		private System.Windows.Forms.MenuItem menuItem1;

		/// <summary>
		/// Builds a name-to-image table from every manifest resource ending in .ico or .bmp. The
		/// key keeps only the last two dot-separated parts, lower-cased, so A.B.Img1.ico becomes
		/// img1.ico. EndsWith is case-sensitive here, so a name ending in .ICO is skipped. Two
		/// resources that reduce to the same key make Hashtable.Add throw.
		/// </summary>
		private Hashtable GetEmbbededImages()
		{
			Hashtable htImages = new Hashtable();

			Stream		myStream = null;
			Image		myImage = null;
			Assembly	myAssembly = Assembly.GetExecutingAssembly();
			string [] resourcesNames = myAssembly.GetManifestResourceNames();

			foreach(string resourceName in resourcesNames)
			{
				if(resourceName.EndsWith(".ico") ||
					resourceName.EndsWith(".bmp"))
				{
					string [] strToken = resourceName.Split(new char [] { '.' });
					string bitmapName = strToken[strToken.Length-2].ToLower() + "." + strToken[strToken.Length-1].ToLower();
					myStream = myAssembly.GetManifestResourceStream(resourceName);
					// A resource with no stream is left out of the table, so a later lookup for
					// its name gets null.
					if(myStream != null)
					{
						myImage = Image.FromStream(myStream);
						if(myImage != null)
							htImages.Add(bitmapName, myImage);
						myImage = null;
					}
				}
			}
			return htImages;
		}

		/// <summary>
		/// Width of the outlook bar in pixels. SetMainPanelRect offsets the main panel by the same
		/// amount so the two sit side by side.
		/// </summary>
		private int m_ToolbarWidth = 200;

		/// <summary>
		/// Only builds the designer controls. The grids, the outlook bar and the page staging wait
		/// for the Load event.
		/// </summary>
		public FormMain()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shared click handler for every rules icon. The clicked control carries its PanelIcon in
		/// Tag, and that icon's Index goes straight to ShowTabPage as the page key. The icons must
		/// therefore be added in the same order as the tabPageN numbering.
		/// </summary>
		private void OutlookBarRulesEvent(object sender, EventArgs e)
		{
			Control ctrl;
			ctrl = (Control)sender;
			OutlookBar.PanelIcon pi = ctrl.Tag as OutlookBar.PanelIcon;
			ShowTabPage(pi.Index);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
			this.panelMain = new System.Windows.Forms.Panel();
			this.m_TabControl = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.m_dgDLLsBeingLoaded = new System.Windows.Forms.DataGrid();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.miProperties = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miRemoveEntry = new System.Windows.Forms.MenuItem();
			this.miRemoveAll = new System.Windows.Forms.MenuItem();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.m_dgWindowsHooks = new System.Windows.Forms.DataGrid();
			this.tabPage9 = new System.Windows.Forms.TabPage();
			this.m_dgCanTerminateAny = new System.Windows.Forms.DataGrid();
			this.tabPage10 = new System.Windows.Forms.TabPage();
			this.m_dgCanBeTerminatedByAny = new System.Windows.Forms.DataGrid();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.m_dgProcessBeingModified = new System.Windows.Forms.DataGrid();
			this.tabPage7 = new System.Windows.Forms.TabPage();
			this.m_dgCanStartAny = new System.Windows.Forms.DataGrid();
			this.tabPage8 = new System.Windows.Forms.TabPage();
			this.m_dgCanBeStartedByAny = new System.Windows.Forms.DataGrid();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.m_dgRegistryModification = new System.Windows.Forms.DataGrid();
			this.tabPage6 = new System.Windows.Forms.TabPage();
			this.m_dgLaunchedTerminated = new System.Windows.Forms.DataGrid();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.m_dgDeviceDrivers = new System.Windows.Forms.DataGrid();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.imageListAtacks = new System.Windows.Forms.ImageList(this.components);
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.miApply = new System.Windows.Forms.MenuItem();
			this.miRefresh = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.miClose = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.panelMain.SuspendLayout();
			this.m_TabControl.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgDLLsBeingLoaded)).BeginInit();
			this.tabPage5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgWindowsHooks)).BeginInit();
			this.tabPage9.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgCanTerminateAny)).BeginInit();
			this.tabPage10.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgCanBeTerminatedByAny)).BeginInit();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgProcessBeingModified)).BeginInit();
			this.tabPage7.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgCanStartAny)).BeginInit();
			this.tabPage8.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgCanBeStartedByAny)).BeginInit();
			this.tabPage3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgRegistryModification)).BeginInit();
			this.tabPage6.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgLaunchedTerminated)).BeginInit();
			this.tabPage4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dgDeviceDrivers)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelMain
			// 
			this.panelMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelMain.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panelMain.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelMain.Controls.Add(this.m_TabControl);
			this.panelMain.Controls.Add(this.panel1);
			this.panelMain.Location = new System.Drawing.Point(152, 16);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(600, 440);
			this.panelMain.TabIndex = 0;
			// 
			// m_TabControl
			// 
			this.m_TabControl.Controls.Add(this.tabPage1);
			this.m_TabControl.Controls.Add(this.tabPage5);
			this.m_TabControl.Controls.Add(this.tabPage9);
			this.m_TabControl.Controls.Add(this.tabPage10);
			this.m_TabControl.Controls.Add(this.tabPage2);
			this.m_TabControl.Controls.Add(this.tabPage7);
			this.m_TabControl.Controls.Add(this.tabPage8);
			this.m_TabControl.Controls.Add(this.tabPage3);
			this.m_TabControl.Controls.Add(this.tabPage6);
			this.m_TabControl.Controls.Add(this.tabPage4);
			this.m_TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TabControl.Location = new System.Drawing.Point(0, 0);
			this.m_TabControl.Name = "m_TabControl";
			this.m_TabControl.SelectedIndex = 0;
			this.m_TabControl.Size = new System.Drawing.Size(596, 397);
			this.m_TabControl.TabIndex = 2;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.m_dgDLLsBeingLoaded);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(588, 371);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "tabPage1";
			// 
			// m_dgDLLsBeingLoaded
			// 
			this.m_dgDLLsBeingLoaded.AllowNavigation = false;
			this.m_dgDLLsBeingLoaded.ContextMenu = this.contextMenu;
			this.m_dgDLLsBeingLoaded.DataMember = "";
			this.m_dgDLLsBeingLoaded.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_dgDLLsBeingLoaded.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgDLLsBeingLoaded.Location = new System.Drawing.Point(0, 0);
			this.m_dgDLLsBeingLoaded.Name = "m_dgDLLsBeingLoaded";
			this.m_dgDLLsBeingLoaded.ReadOnly = true;
			this.m_dgDLLsBeingLoaded.Size = new System.Drawing.Size(588, 371);
			this.m_dgDLLsBeingLoaded.TabIndex = 3;
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.miProperties,
																						this.menuItem1,
																						this.miRemoveEntry,
																						this.miRemoveAll});
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
			// 
			// miProperties
			// 
			this.miProperties.DefaultItem = true;
			this.miProperties.Index = 0;
			this.miProperties.Text = "Properties";
			this.miProperties.Click += new System.EventHandler(this.miProperties_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// miRemoveEntry
			// 
			this.miRemoveEntry.Index = 2;
			this.miRemoveEntry.Text = "Remove Entry";
			this.miRemoveEntry.Click += new System.EventHandler(this.miRemoveEntry_Click);
			// 
			// miRemoveAll
			// 
			this.miRemoveAll.Index = 3;
			this.miRemoveAll.Text = "Remove All";
			this.miRemoveAll.Click += new System.EventHandler(this.miRemoveAll_Click);
			// 
			// tabPage5
			// 
			this.tabPage5.Controls.Add(this.m_dgWindowsHooks);
			this.tabPage5.Location = new System.Drawing.Point(4, 22);
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Size = new System.Drawing.Size(588, 371);
			this.tabPage5.TabIndex = 4;
			this.tabPage5.Text = "tabPage5";
			// 
			// m_dgWindowsHooks
			// 
			this.m_dgWindowsHooks.AllowNavigation = false;
			this.m_dgWindowsHooks.ContextMenu = this.contextMenu;
			this.m_dgWindowsHooks.DataMember = "";
			this.m_dgWindowsHooks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_dgWindowsHooks.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgWindowsHooks.Location = new System.Drawing.Point(0, 0);
			this.m_dgWindowsHooks.Name = "m_dgWindowsHooks";
			this.m_dgWindowsHooks.ReadOnly = true;
			this.m_dgWindowsHooks.Size = new System.Drawing.Size(588, 371);
			this.m_dgWindowsHooks.TabIndex = 6;
			// 
			// tabPage9
			// 
			this.tabPage9.Controls.Add(this.m_dgCanTerminateAny);
			this.tabPage9.Location = new System.Drawing.Point(4, 22);
			this.tabPage9.Name = "tabPage9";
			this.tabPage9.Size = new System.Drawing.Size(588, 371);
			this.tabPage9.TabIndex = 8;
			this.tabPage9.Text = "tabPage9";
			// 
			// m_dgCanTerminateAny
			// 
			this.m_dgCanTerminateAny.AllowNavigation = false;
			this.m_dgCanTerminateAny.ContextMenu = this.contextMenu;
			this.m_dgCanTerminateAny.DataMember = "";
			this.m_dgCanTerminateAny.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_dgCanTerminateAny.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgCanTerminateAny.Location = new System.Drawing.Point(0, 0);
			this.m_dgCanTerminateAny.Name = "m_dgCanTerminateAny";
			this.m_dgCanTerminateAny.ReadOnly = true;
			this.m_dgCanTerminateAny.Size = new System.Drawing.Size(588, 371);
			this.m_dgCanTerminateAny.TabIndex = 5;
			// 
			// tabPage10
			// 
			this.tabPage10.Controls.Add(this.m_dgCanBeTerminatedByAny);
			this.tabPage10.Location = new System.Drawing.Point(4, 22);
			this.tabPage10.Name = "tabPage10";
			this.tabPage10.Size = new System.Drawing.Size(588, 371);
			this.tabPage10.TabIndex = 9;
			this.tabPage10.Text = "tabPage10";
			// 
			// m_dgCanBeTerminatedByAny
			// 
			this.m_dgCanBeTerminatedByAny.AllowNavigation = false;
			this.m_dgCanBeTerminatedByAny.ContextMenu = this.contextMenu;
			this.m_dgCanBeTerminatedByAny.DataMember = "";
			this.m_dgCanBeTerminatedByAny.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_dgCanBeTerminatedByAny.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgCanBeTerminatedByAny.Location = new System.Drawing.Point(0, 0);
			this.m_dgCanBeTerminatedByAny.Name = "m_dgCanBeTerminatedByAny";
			this.m_dgCanBeTerminatedByAny.ReadOnly = true;
			this.m_dgCanBeTerminatedByAny.Size = new System.Drawing.Size(588, 371);
			this.m_dgCanBeTerminatedByAny.TabIndex = 5;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.m_dgProcessBeingModified);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(588, 371);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "tabPage2";
			// 
			// m_dgProcessBeingModified
			// 
			this.m_dgProcessBeingModified.AllowNavigation = false;
			this.m_dgProcessBeingModified.ContextMenu = this.contextMenu;
			this.m_dgProcessBeingModified.DataMember = "";
			this.m_dgProcessBeingModified.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_dgProcessBeingModified.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgProcessBeingModified.Location = new System.Drawing.Point(0, 0);
			this.m_dgProcessBeingModified.Name = "m_dgProcessBeingModified";
			this.m_dgProcessBeingModified.ReadOnly = true;
			this.m_dgProcessBeingModified.Size = new System.Drawing.Size(588, 371);
			this.m_dgProcessBeingModified.TabIndex = 4;
			// 
			// tabPage7
			// 
			this.tabPage7.Controls.Add(this.m_dgCanStartAny);
			this.tabPage7.Location = new System.Drawing.Point(4, 22);
			this.tabPage7.Name = "tabPage7";
			this.tabPage7.Size = new System.Drawing.Size(588, 371);
			this.tabPage7.TabIndex = 6;
			this.tabPage7.Text = "tabPage7";
			// 
			// m_dgCanStartAny
			// 
			this.m_dgCanStartAny.AllowNavigation = false;
			this.m_dgCanStartAny.ContextMenu = this.contextMenu;
			this.m_dgCanStartAny.DataMember = "";
			this.m_dgCanStartAny.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_dgCanStartAny.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgCanStartAny.Location = new System.Drawing.Point(0, 0);
			this.m_dgCanStartAny.Name = "m_dgCanStartAny";
			this.m_dgCanStartAny.ReadOnly = true;
			this.m_dgCanStartAny.Size = new System.Drawing.Size(588, 371);
			this.m_dgCanStartAny.TabIndex = 5;
			// 
			// tabPage8
			// 
			this.tabPage8.Controls.Add(this.m_dgCanBeStartedByAny);
			this.tabPage8.Location = new System.Drawing.Point(4, 22);
			this.tabPage8.Name = "tabPage8";
			this.tabPage8.Size = new System.Drawing.Size(588, 371);
			this.tabPage8.TabIndex = 7;
			this.tabPage8.Text = "tabPage8";
			// 
			// m_dgCanBeStartedByAny
			// 
			this.m_dgCanBeStartedByAny.AllowNavigation = false;
			this.m_dgCanBeStartedByAny.ContextMenu = this.contextMenu;
			this.m_dgCanBeStartedByAny.DataMember = "";
			this.m_dgCanBeStartedByAny.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_dgCanBeStartedByAny.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgCanBeStartedByAny.Location = new System.Drawing.Point(0, 0);
			this.m_dgCanBeStartedByAny.Name = "m_dgCanBeStartedByAny";
			this.m_dgCanBeStartedByAny.ReadOnly = true;
			this.m_dgCanBeStartedByAny.Size = new System.Drawing.Size(588, 371);
			this.m_dgCanBeStartedByAny.TabIndex = 5;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.m_dgRegistryModification);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(588, 371);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "tabPage3";
			// 
			// m_dgRegistryModification
			// 
			this.m_dgRegistryModification.AllowNavigation = false;
			this.m_dgRegistryModification.ContextMenu = this.contextMenu;
			this.m_dgRegistryModification.DataMember = "";
			this.m_dgRegistryModification.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_dgRegistryModification.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgRegistryModification.Location = new System.Drawing.Point(0, 0);
			this.m_dgRegistryModification.Name = "m_dgRegistryModification";
			this.m_dgRegistryModification.ReadOnly = true;
			this.m_dgRegistryModification.Size = new System.Drawing.Size(588, 371);
			this.m_dgRegistryModification.TabIndex = 4;
			// 
			// tabPage6
			// 
			this.tabPage6.Controls.Add(this.m_dgLaunchedTerminated);
			this.tabPage6.Location = new System.Drawing.Point(4, 22);
			this.tabPage6.Name = "tabPage6";
			this.tabPage6.Size = new System.Drawing.Size(588, 371);
			this.tabPage6.TabIndex = 5;
			this.tabPage6.Text = "tabPage6";
			// 
			// m_dgLaunchedTerminated
			// 
			this.m_dgLaunchedTerminated.AllowNavigation = false;
			this.m_dgLaunchedTerminated.ContextMenu = this.contextMenu;
			this.m_dgLaunchedTerminated.DataMember = "";
			this.m_dgLaunchedTerminated.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_dgLaunchedTerminated.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgLaunchedTerminated.Location = new System.Drawing.Point(0, 0);
			this.m_dgLaunchedTerminated.Name = "m_dgLaunchedTerminated";
			this.m_dgLaunchedTerminated.ReadOnly = true;
			this.m_dgLaunchedTerminated.Size = new System.Drawing.Size(588, 371);
			this.m_dgLaunchedTerminated.TabIndex = 7;
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.m_dgDeviceDrivers);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(588, 371);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "tabPage4";
			// 
			// m_dgDeviceDrivers
			// 
			this.m_dgDeviceDrivers.AllowNavigation = false;
			this.m_dgDeviceDrivers.ContextMenu = this.contextMenu;
			this.m_dgDeviceDrivers.DataMember = "";
			this.m_dgDeviceDrivers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_dgDeviceDrivers.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dgDeviceDrivers.Location = new System.Drawing.Point(0, 0);
			this.m_dgDeviceDrivers.Name = "m_dgDeviceDrivers";
			this.m_dgDeviceDrivers.ReadOnly = true;
			this.m_dgDeviceDrivers.Size = new System.Drawing.Size(588, 371);
			this.m_dgDeviceDrivers.TabIndex = 5;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.btnRefresh);
			this.panel1.Controls.Add(this.btnApply);
			this.panel1.Controls.Add(this.btnClose);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 397);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(596, 39);
			this.panel1.TabIndex = 1;
			// 
			// btnRefresh
			// 
			this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRefresh.Location = new System.Drawing.Point(336, 8);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.TabIndex = 3;
			this.btnRefresh.Text = "&Refresh";
			this.btnRefresh.Visible = false;
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// btnApply
			// 
			this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnApply.Location = new System.Drawing.Point(425, 8);
			this.btnApply.Name = "btnApply";
			this.btnApply.TabIndex = 2;
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.Location = new System.Drawing.Point(513, 8);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// imageListAtacks
			// 
			this.imageListAtacks.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListAtacks.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListAtacks.ImageStream")));
			this.imageListAtacks.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItem2,
																					 this.menuItem4});
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.miApply,
																					  this.miRefresh,
																					  this.menuItem8,
																					  this.miClose});
			this.menuItem2.Text = "File";
			// 
			// miApply
			// 
			this.miApply.Index = 0;
			this.miApply.Text = "&Apply Changes";
			this.miApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// miRefresh
			// 
			this.miRefresh.Index = 1;
			this.miRefresh.Text = "&Refresh";
			this.miRefresh.Visible = false;
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 2;
			this.menuItem8.Text = "-";
			// 
			// miClose
			// 
			this.miClose.Index = 3;
			this.miClose.Text = "&Close";
			this.miClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem5});
			this.menuItem4.Text = "Help";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 0;
			this.menuItem5.Text = "&About";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(775, 485);
			this.Controls.Add(this.panelMain);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "MinoNix AntiHook Rules Editor";
			this.Resize += new System.EventHandler(this.FormMain_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.panelMain.ResumeLayout(false);
			this.m_TabControl.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgDLLsBeingLoaded)).EndInit();
			this.tabPage5.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgWindowsHooks)).EndInit();
			this.tabPage9.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgCanTerminateAny)).EndInit();
			this.tabPage10.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgCanBeTerminatedByAny)).EndInit();
			this.tabPage2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgProcessBeingModified)).EndInit();
			this.tabPage7.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgCanStartAny)).EndInit();
			this.tabPage8.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgCanBeStartedByAny)).EndInit();
			this.tabPage3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgRegistryModification)).EndInit();
			this.tabPage6.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgLaunchedTerminated)).EndInit();
			this.tabPage4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_dgDeviceDrivers)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Attached to Application.ThreadException in Main. With this empty body, an exception on
		/// the UI thread stops here and Windows Forms shows no error dialog for it.
		/// </summary>
		public static void ThreadExceptionHandler(object sender, ThreadExceptionEventArgs e)
		{
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.ThreadException += new ThreadExceptionEventHandler(ThreadExceptionHandler);
			// The instance object stays alive until Application.Run returns, because the using
			// block disposes it only after the form closes. A second launch finds IsSingleInstance
			// false and calls RaiseOtherProcess instead of opening another window.
			using(SingleProgramInstance spi = new SingleProgramInstance("x5k6yz"))
			{
				if(spi.IsSingleInstance)
				{
					Application.Run(new FormMain());			
				}
				else{
					spi.RaiseOtherProcess();
				}
			}
		}
		/// <summary>
		/// Builds the outlook bar at runtime along the form's left edge, m_ToolbarWidth wide and
		/// the full client height, with a single band of rule icons. The bar is added to Controls
		/// before Initialize is called. The AddIcon order must follow the tabPageN numbering:
		/// ShowTabPage uses each icon's index both as the m_slTabPages key and to find its label,
		/// so the first icon opens tabPage1 and the tenth opens tabPage10.
		/// </summary>
		private void SetMainOutlookBar()
		{
			m_OutlookBar = new OutlookBar.OutlookBar();
			m_OutlookBar.Location = new System.Drawing.Point(0, 0);
			m_OutlookBar.Size = new Size(m_ToolbarWidth, this.ClientSize.Height);
			m_OutlookBar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Controls.Add(m_OutlookBar);
			m_OutlookBar.Initialize();
			m_ipRules = new OutlookBar.IconPanel();
			m_ipOptions = new OutlookBar.IconPanel();
			m_ipOtherShortcuts = new OutlookBar.IconPanel();
			m_OutlookBar.AddBand("AntiHook Rules", m_ipRules);
			m_OutlookBar.AutoScroll = true;

			m_htEmbbededImages = GetEmbbededImages();
			// Several icons share one image. A key missing from the table yields null from the
			// Hashtable indexer, so that icon gets no image.
			m_ipRules.AddIcon("DLLs being loaded", (Image)m_htEmbbededImages["img1.ico"], new EventHandler(OutlookBarRulesEvent));
			m_ipRules.AddIcon("Code Injectors", (Image)m_htEmbbededImages["img1.ico"], new EventHandler(OutlookBarRulesEvent));
			m_ipRules.AddIcon("Startup Applications and DLLs", (Image)m_htEmbbededImages["img2.ico"], new EventHandler(OutlookBarRulesEvent));
			m_ipRules.AddIcon("Device Drivers and Services", (Image)m_htEmbbededImages["img2.ico"], new EventHandler(OutlookBarRulesEvent));
			m_ipRules.AddIcon("Windows Hooks", (Image)m_htEmbbededImages["img3.ico"], new EventHandler(OutlookBarRulesEvent));
			m_ipRules.AddIcon("Launched and Terminated", (Image)m_htEmbbededImages["img4.ico"], new EventHandler(OutlookBarRulesEvent));
			m_ipRules.AddIcon("Start Any Program", (Image)m_htEmbbededImages["img4.ico"], new EventHandler(OutlookBarRulesEvent));
			m_ipRules.AddIcon("Being Started By Any", (Image)m_htEmbbededImages["img4.ico"], new EventHandler(OutlookBarRulesEvent));
			m_ipRules.AddIcon("Terminate Any Program", (Image)m_htEmbbededImages["img4.ico"], new EventHandler(OutlookBarRulesEvent));
			m_ipRules.AddIcon("Being Terminated By Any", (Image)m_htEmbbededImages["img4.ico"], new EventHandler(OutlookBarRulesEvent));

			m_OutlookBar.SelectBand(0);
		}

		/// <summary>
		/// Places the main panel to the right of the outlook bar, using the form's outer size. With
		/// m_ToolbarWidth 200 and a form 800 by 600, the panel starts at x 202 and is 587 wide. It
		/// starts at y 2 and is 540 high.
		/// </summary>
		private void SetMainPanelRect()
		{
			panelMain.Left = 2 + m_ToolbarWidth;
			panelMain.Width = this.Width - (13 + m_ToolbarWidth);
			panelMain.Top = 2;
			panelMain.Height = this.Height - 60;
		}

		/// <summary>
		/// Load-time setup, where order matters. Both hashtables must exist before any grid is
		/// initialized. The outlook bar must exist before ShowTabPage reads its labels. The
		/// database must be loaded before the grids ask RuleEditor for their lists. Pages are
		/// staged only after every grid is bound, because staging removes the pages from the tab
		/// control.
		/// </summary>
		private void FormMain_Load(object sender, System.EventArgs e)
		{
			m_htDatagridToNumColumn = new Hashtable();
			m_htDatagridToMouseEvents = new Hashtable();

			SetMainOutlookBar();
			SetMainPanelRect();

			// Fills RuleEditor.Instance with every rule list. Each InitializeGrid call below binds
			// to one of them by XmlEntityType.
			RuleEditor.Instance.LoadFromDatabase();

			// tabPage1 and tabPage2 share a layout with a target column, whose header depends on
			// the entity type passed in.
			InitializeGridDllsBeingLoadedAndProcessBeingModified(tabPage1, 
				m_dgDLLsBeingLoaded,
				XmlEntityType.DllBeingLoaded, true);

			InitializeGridDllsBeingLoadedAndProcessBeingModified(tabPage2, 
				m_dgProcessBeingModified,
				XmlEntityType.ProcessBeingModified, true);

			InitializeGridRegistryModifications(tabPage3, 
				m_dgRegistryModification,
				XmlEntityType.LoadAtStartup, true);

			InitializeGridDeviceDrivers(tabPage4, 
				m_dgDeviceDrivers,
				XmlEntityType.DriverIsBeingInstalled, true);

			InitializeGridWindowsHooks(tabPage5, 
				m_dgWindowsHooks,
				XmlEntityType.WindowsHook, true);

			InitializeGridLaunchedAndTerminatedProcesses(tabPage6,  
				m_dgLaunchedTerminated,
				XmlEntityType.LaunchedAndTerminatedProcesses, true);

			InitializeGridSingleEntry(tabPage7,  
				m_dgCanStartAny,
				XmlEntityType.CanStartAny, true);

			InitializeGridSingleEntry(tabPage8,  
				m_dgCanBeStartedByAny,
				XmlEntityType.CanBeStartedByAny, true);

			InitializeGridSingleEntry(tabPage9,  
				m_dgCanTerminateAny,
				XmlEntityType.CanTerminateAny, true);

			InitializeGridSingleEntry(tabPage10,  
				m_dgCanBeTerminatedByAny,
				XmlEntityType.CanBeTerminatedByAny, true);

			// Takes all pages out of the tab control. ShowTabPage(0) then puts back only tabPage1.
			CreateStagingTabControl();
			ShowTabPage(0);
			// Nothing has been edited yet, so Apply starts disabled and closing raises no prompt.
			ValidateApplyButton(false);

			// center the form
			Rectangle rect = Screen.GetWorkingArea(this);
			// Each axis is centered only when the form fits the working area on that axis;
			// otherwise it stays at 0. Example: a 1280 by 1024 area and a 780 by 530 form give cx
			// 250 and cy 247.
			int cx = 0, cy = 0;
			if(rect.Width >= Width)
				cx = (rect.Width - Width)/2;
			if(rect.Height >= Height)
				cy = (rect.Height - Height)/2;
			Location = new System.Drawing.Point(cx, cy);
		}

		/// <summary>
		/// Keeps the main panel beside the outlook bar on every resize.
		/// </summary>
		private void FormMain_Resize(object sender, System.EventArgs e)
		{
			SetMainPanelRect();
		}

		/// <summary>
		/// Close raises FormMain_Closing, which may cancel it while edits are unsaved.
		/// </summary>
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Shows or hides all four context items together, the separator included. They appear only
		/// when the visible grid is bound to a RuleEntryList with at least one entry, so Properties
		/// and the remove items never act on an empty grid.
		/// </summary>
		private void contextMenu_Popup(object sender, System.EventArgs e)
		{
			DataGrid grid = this.GetCurrentDataGrid();
			RuleEntryList ruleList = null;
			if(grid != null)
				ruleList = grid.DataSource as RuleEntryList;
			foreach(MenuItem menuItem in contextMenu.MenuItems) 
				menuItem.Visible = (ruleList != null) && (ruleList.Count != 0);
		}

		/// <summary>
		/// ShowTabPage keeps at most one page in the tab control, so page 0 is the visible one.
		/// This returns the first DataGrid among that page's controls, or null if it holds none. At
		/// least one page must be present, which holds from the end of FormMain_Load onward.
		/// </summary>
		private DataGrid GetCurrentDataGrid()
		{
			DataGrid currentGrid = null;
			TabPage tabPage = m_TabControl.TabPages[0];
			foreach(Control control in tabPage.Controls)
			{
				if(control is DataGrid)
				{
					currentGrid = control as DataGrid;
					break;
				}
			}
			return currentGrid;
		}

		/// <summary>
		/// Finds the rule behind the grid's current row by reading its hidden ID cell, which every
		/// InitializeGrid method adds as the last column. For the six-column tabPage1 grid,
		/// numColumn is 6 and the ID comes from column 5. For a five-column grid such as the
		/// registry one, it comes from column 4. The owning list comes back through the out
		/// parameter and is not used here.
		/// </summary>
		private RuleEntry GetCurrentRuleEntry()
		{
			RuleEntryList enlSource;
			DataGrid grid = GetCurrentDataGrid();
			int numColumn = (int)m_htDatagridToNumColumn[grid];
			int ruleID = (int)grid[grid.CurrentRowIndex, numColumn - 1];
			return RuleEditor.Instance.GetRuleEntryById(ruleID, out enlSource);
		}


		/// <summary>
		/// Selects the clicked row on any button, so the context menu acts on it. A left click in
		/// column 0 flips EntryEnabled, and one in column 1 flips Allowed. This relies on every
		/// grid adding those two boolean columns first. Either flip enables Apply to mark unsaved
		/// edits. Clicks outside a cell do nothing.
		/// </summary>
		private void DataGrid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DataGrid grid = sender as DataGrid;
			Point point = new Point(e.X, e.Y);

			DataGrid.HitTestInfo hitInfo = grid.HitTest(point);
			if(hitInfo.Type == DataGrid.HitTestType.Cell)
			{
				grid.CurrentCell = new DataGridCell(hitInfo.Row, hitInfo.Column);
				grid.Select(hitInfo.Row);
				if(e.Button == MouseButtons.Left)
				{
					RuleEntry ruleEntry;
					RuleEntryList ruleList = grid.DataSource as RuleEntryList;
					// The hit row indexes the bound list directly, so grid rows and list positions
					// must stay in the same order.
					ruleEntry = ruleList[hitInfo.Row] as RuleEntry;
					if(hitInfo.Column == 0)
					{
						ruleEntry.EntryEnabled = ! ruleEntry.EntryEnabled;
						ValidateApplyButton(true);
					}
					else if(hitInfo.Column == 1)
					{
						ruleEntry.Allowed = ! ruleEntry.Allowed;
						ValidateApplyButton(true);
					}
				}
			}
		}

		/// <summary>
		/// Clears the highlight of the previously current row before selecting the row under the
		/// pointer. The bounds check skips UnSelect when the current cell points past the end of
		/// the list, which can happen after entries are removed.
		/// </summary>
		private void DataGrid_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DataGrid grid = sender as DataGrid;
			DataGridCell cell = grid.CurrentCell;
			if(cell.RowNumber >= 0)
				if(cell.RowNumber < (grid.DataSource as CustomArrayList).Count)
					grid.UnSelect(grid.CurrentCell.RowNumber);

			Point point = new Point(e.X, e.Y);
			DataGrid.HitTestInfo hitInfo = grid.HitTest(point);

			if(hitInfo.Type == DataGrid.HitTestType.Cell)
			{
				grid.CurrentCell = new DataGridCell(hitInfo.Row, hitInfo.Column);
				grid.Select(hitInfo.Row);
			}
		}

		/// <summary>
		/// Icon callback for the icon-and-text column. It looks the row up in the visible grid's
		/// list, not through the CurrencyManager passed in, and returns -1 when the row is past the
		/// end. DLL entries get the DLL icon pair. Registry, hook, created/terminated and single
		/// entries get the system pair. Any other type, such as process-modification entries, gets
		/// the process-modification pair. Within each pair, Allowed picks the allowed icon and
		/// otherwise the prevented one.
		/// </summary>
		private int OnGetIconIndexForRowForEntryEnabledColumn(CurrencyManager source, int row)
		{
			int result = -1;
			RuleEntry ruleEntry = null;
			DataGrid dataGrid = GetCurrentDataGrid();
			RuleEntryList ruleList = dataGrid.DataSource as RuleEntryList;
			if(row < ruleList.Count)
				ruleEntry = ruleList[row] as RuleEntry;

			if(ruleEntry != null)
			{
				if(ruleEntry is RuleEntryDllBeingLoaded)
				{
					if(ruleEntry.Allowed == true)
						result = (int)EnumAntiHookIcons.DllAttackAllowed;
					else
						result = (int)EnumAntiHookIcons.DllAttackPrevented;
				}
				else if(ruleEntry is RuleEntryRegistryModification ||
					ruleEntry is RuleEntryWindowsHook ||
					ruleEntry is RuleEntryCreatedTerminated || 
					ruleEntry is RuleEntrySingle)
				{
					if(ruleEntry.Allowed == true)
						result = (int)EnumAntiHookIcons.SystemAttackAllowed;
					else
						result = (int)EnumAntiHookIcons.SystemAttackPrevented;
				}
				else{
					if(ruleEntry.Allowed == true)
						result = (int)EnumAntiHookIcons.ProcessModificationAllowed;
					else
						result = (int)EnumAntiHookIcons.ProcessModificationPrevented;
				}
			}
			return result;
		}


		/// <summary>
		/// Binds the DLL or process-modification list for xmlEntityType to dataGrid and builds a
		/// table style with six columns: enabled, allowed, host, an action icon column, target, and
		/// a zero-width ID. The other InitializeGrid methods repeat these steps with a different
		/// column set. All of them keep the two booleans first and the ID last, which
		/// DataGrid_MouseUp and GetCurrentRuleEntry depend on.
		/// </summary>
		private void InitializeGridDllsBeingLoadedAndProcessBeingModified(
			TabPage tabPage, DataGrid dataGrid, 
			XmlEntityType xmlEntityType, bool bAutoSizeGridColumns)
		{
			int numColumn = 0;
			// Old styles are removed first, because adding a second style with the same
			// MappingName would throw on a refresh.
			dataGrid.TableStyles.Clear();
			
			if(!tabPage.Controls.Contains(dataGrid))
				tabPage.Controls.Add(dataGrid);

			RuleEntryList ruleList = RuleEditor.Instance.GetRuleEntryListByType(xmlEntityType);
			// Setting null first forces the grid to rebind, even when the same list object is
			// passed again.
			dataGrid.DataSource = null;
			dataGrid.DataSource = ruleList;
			

			// Handlers are attached once per grid. The table entry records this, so repeated
			// initialization skips the block.
			if(m_htDatagridToMouseEvents[dataGrid] == null ||
			  !(bool)m_htDatagridToMouseEvents[dataGrid])
			{
				dataGrid.MouseUp += new MouseEventHandler(this.DataGrid_MouseUp);
				dataGrid.MouseDown += new MouseEventHandler(this.DataGrid_MouseDown);
				m_htDatagridToMouseEvents.Add(dataGrid, true);
			}

			DataGridTableStyle mainDataTableStyle = new DataGridTableStyle();
			mainDataTableStyle.HeaderBackColor = SystemColors.InactiveCaptionText;
			mainDataTableStyle.HeaderForeColor = Color.MidnightBlue;
			mainDataTableStyle.HeaderFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
			mainDataTableStyle.SelectionBackColor = Color.LightSteelBlue;
			mainDataTableStyle.SelectionForeColor = Color.MidnightBlue;
			// The DataGrid applies a table style to a list source whose type name equals
			// MappingName, so this must be the runtime type name of the bound list.
			mainDataTableStyle.MappingName = ruleList.GetType().Name;
			mainDataTableStyle.BackColor = Color.Ivory;
			
			FormattableTextBoxColumn txtCol;
			FormattableBooleanColumn boolCol;
			
			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ALLOWED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ALLOWED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.HOST_PROCESS_NAME_DISPLAY;
			txtCol.MappingName = "HostModuleDesc";
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			DataGridIconTextColumn iconTxtCol = new DataGridIconTextColumn(
				imageListAtacks,
				new DelegateGetIconIndexForRow(this.OnGetIconIndexForRowForEntryEnabledColumn));

			iconTxtCol.HeaderText = DataStructureXmlReader.WHAT_TO_DO_DISPLAY;
			iconTxtCol.MappingName = DataStructureXmlReader.XML_TAG_WHO_DOES_WHAT;
			iconTxtCol.Editable = false;
			mainDataTableStyle.GridColumnStyles.Add(iconTxtCol);
			numColumn ++;
			
			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			// The target header names a DLL for DLL rules and a target process for every other
			// type passed here.
			if(xmlEntityType == XmlEntityType.DllBeingLoaded)
				txtCol.HeaderText = DataStructureXmlReader.DLL_TO_BE_LOADED_DISPLAY;
			else
				txtCol.HeaderText = DataStructureXmlReader.TARGET_PROCESS_NAME_DISPLAY;

			txtCol.MappingName = "TargetModuleDesc";
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.ID_DISPLAY;
			txtCol.MappingName = DataStructureXmlReader.XML_TAG_ID;
			// Width 0 keeps the ID out of view, while its value stays readable through the grid
			// indexer for GetCurrentRuleEntry.
			txtCol.Width = 0;
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;
			
			dataGrid.TableStyles.Add(mainDataTableStyle);

			if(bAutoSizeGridColumns)
				AutoSizeGridColumns(dataGrid, mainDataTableStyle, ruleList.Count);

			// The count stored here, 6 for this layout, tells GetCurrentRuleEntry where the ID
			// column is. Adding the same grid twice makes Hashtable.Add throw, which is why
			// btnRefresh_Click clears the table first.
			m_htDatagridToNumColumn.Add(dataGrid, numColumn);
		}
		/// <summary>
		/// Same binding steps as the DLL grid, but with five columns and no target column, so the
		/// ID sits at column 4.
		/// </summary>
		private void InitializeGridRegistryModifications(TabPage tabPage,
			DataGrid dataGrid, 
			XmlEntityType xmlEntityType, bool bAutoSizeGridColumns)
		{
			int numColumn = 0;
			dataGrid.TableStyles.Clear();
			
			if(!tabPage.Controls.Contains(dataGrid))
				tabPage.Controls.Add(dataGrid);

			RuleEntryList ruleList = RuleEditor.Instance.GetRuleEntryListByType(xmlEntityType);
			dataGrid.DataSource = null;
			dataGrid.DataSource = ruleList;

			if(m_htDatagridToMouseEvents[dataGrid] == null ||
			  !(bool)m_htDatagridToMouseEvents[dataGrid])
			{
				dataGrid.MouseUp += new MouseEventHandler(this.DataGrid_MouseUp);
				dataGrid.MouseDown += new MouseEventHandler(this.DataGrid_MouseDown);
				m_htDatagridToMouseEvents.Add(dataGrid, true);
			}

			DataGridTableStyle mainDataTableStyle = new DataGridTableStyle();
			mainDataTableStyle.HeaderBackColor = SystemColors.InactiveCaptionText;
			mainDataTableStyle.HeaderForeColor = Color.MidnightBlue;
			mainDataTableStyle.HeaderFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
			mainDataTableStyle.SelectionBackColor = Color.LightSteelBlue;
			mainDataTableStyle.SelectionForeColor = Color.MidnightBlue;
			mainDataTableStyle.MappingName = ruleList.GetType().Name;
			mainDataTableStyle.BackColor = Color.Ivory;
			
			FormattableTextBoxColumn txtCol;
			FormattableBooleanColumn boolCol;
			
			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ALLOWED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ALLOWED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.HOST_PROCESS_NAME_DISPLAY;
			txtCol.MappingName = "HostModuleDesc";
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			DataGridIconTextColumn iconTxtCol = new DataGridIconTextColumn(
				imageListAtacks,
				new DelegateGetIconIndexForRow(this.OnGetIconIndexForRowForEntryEnabledColumn));

			iconTxtCol.HeaderText = DataStructureXmlReader.WHAT_TO_DO_DISPLAY;
			iconTxtCol.MappingName = DataStructureXmlReader.XML_TAG_WHO_DOES_WHAT;
			iconTxtCol.Editable = false;
			mainDataTableStyle.GridColumnStyles.Add(iconTxtCol);
			numColumn ++;
			
			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.ID_DISPLAY;
			txtCol.MappingName = DataStructureXmlReader.XML_TAG_ID;
			txtCol.Width = 0;
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			dataGrid.TableStyles.Add(mainDataTableStyle);

			if(bAutoSizeGridColumns)
				AutoSizeGridColumns(dataGrid, mainDataTableStyle, ruleList.Count);

			m_htDatagridToNumColumn.Add(dataGrid, numColumn);
		}
		/// <summary>
		/// Same five-column layout as the registry grid. The only difference is the entity type it
		/// is called with.
		/// </summary>
		private void InitializeGridDeviceDrivers(TabPage tabPage, DataGrid dataGrid, 
			XmlEntityType xmlEntityType, bool bAutoSizeGridColumns)
		{
			int numColumn = 0;
			dataGrid.TableStyles.Clear();
			
			if(!tabPage.Controls.Contains(dataGrid))
				tabPage.Controls.Add(dataGrid);

			RuleEntryList ruleList = RuleEditor.Instance.GetRuleEntryListByType(xmlEntityType);
			dataGrid.DataSource = null;
			dataGrid.DataSource = ruleList;
			

			if(m_htDatagridToMouseEvents[dataGrid] == null ||
			  !(bool)m_htDatagridToMouseEvents[dataGrid])
			{
				dataGrid.MouseUp += new MouseEventHandler(this.DataGrid_MouseUp);
				dataGrid.MouseDown += new MouseEventHandler(this.DataGrid_MouseDown);
				m_htDatagridToMouseEvents.Add(dataGrid, true);
			}

			DataGridTableStyle mainDataTableStyle = new DataGridTableStyle();
			mainDataTableStyle.HeaderBackColor = SystemColors.InactiveCaptionText;
			mainDataTableStyle.HeaderForeColor = Color.MidnightBlue;
			mainDataTableStyle.HeaderFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
			mainDataTableStyle.SelectionBackColor = Color.LightSteelBlue;
			mainDataTableStyle.SelectionForeColor = Color.MidnightBlue;
			mainDataTableStyle.MappingName = ruleList.GetType().Name;
			mainDataTableStyle.BackColor = Color.Ivory;
			
			FormattableTextBoxColumn txtCol;
			FormattableBooleanColumn boolCol;
			
			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ALLOWED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ALLOWED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.HOST_PROCESS_NAME_DISPLAY;
			txtCol.MappingName = "HostModuleDesc";
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			DataGridIconTextColumn iconTxtCol = new DataGridIconTextColumn(
				imageListAtacks,
				new DelegateGetIconIndexForRow(this.OnGetIconIndexForRowForEntryEnabledColumn));

			iconTxtCol.HeaderText = DataStructureXmlReader.WHAT_TO_DO_DISPLAY;
			iconTxtCol.MappingName = DataStructureXmlReader.XML_TAG_WHO_DOES_WHAT;
			iconTxtCol.Editable = false;
			mainDataTableStyle.GridColumnStyles.Add(iconTxtCol);
			numColumn ++;
			
			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.ID_DISPLAY;
			txtCol.MappingName = DataStructureXmlReader.XML_TAG_ID;
			txtCol.Width = 0;
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			dataGrid.TableStyles.Add(mainDataTableStyle);

			if(bAutoSizeGridColumns)
				AutoSizeGridColumns(dataGrid, mainDataTableStyle, ruleList.Count);

			m_htDatagridToNumColumn.Add(dataGrid, numColumn);
		}
		/// <summary>
		/// Six-column layout like the DLL grid, where the fifth column shows the hook entity to be
		/// injected.
		/// </summary>
		private void InitializeGridWindowsHooks(TabPage tabPage, DataGrid dataGrid, 
			XmlEntityType xmlEntityType, bool bAutoSizeGridColumns)
		{
			int numColumn = 0;
			dataGrid.TableStyles.Clear();
			
			if(!tabPage.Controls.Contains(dataGrid))
				tabPage.Controls.Add(dataGrid);

			RuleEntryList ruleList = RuleEditor.Instance.GetRuleEntryListByType(xmlEntityType);
			dataGrid.DataSource = null;
			dataGrid.DataSource = ruleList;

			if(m_htDatagridToMouseEvents[dataGrid] == null ||
			  !(bool)m_htDatagridToMouseEvents[dataGrid])
			{
				dataGrid.MouseUp += new MouseEventHandler(this.DataGrid_MouseUp);
				dataGrid.MouseDown += new MouseEventHandler(this.DataGrid_MouseDown);
				m_htDatagridToMouseEvents.Add(dataGrid, true);
			}

			DataGridTableStyle mainDataTableStyle = new DataGridTableStyle();
			mainDataTableStyle.HeaderBackColor = SystemColors.InactiveCaptionText;
			mainDataTableStyle.HeaderForeColor = Color.MidnightBlue;
			mainDataTableStyle.HeaderFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
			mainDataTableStyle.SelectionBackColor = Color.LightSteelBlue;
			mainDataTableStyle.SelectionForeColor = Color.MidnightBlue;
			mainDataTableStyle.MappingName = ruleList.GetType().Name;
			mainDataTableStyle.BackColor = Color.Ivory;
			
			FormattableTextBoxColumn txtCol;
			FormattableBooleanColumn boolCol;
			
			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ALLOWED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ALLOWED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.HOST_PROCESS_NAME_DISPLAY;
			txtCol.MappingName = "HostModuleDesc";
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			DataGridIconTextColumn iconTxtCol = new DataGridIconTextColumn(
				imageListAtacks,
				new DelegateGetIconIndexForRow(this.OnGetIconIndexForRowForEntryEnabledColumn));

			iconTxtCol.HeaderText = DataStructureXmlReader.WHAT_TO_DO_DISPLAY;
			iconTxtCol.MappingName = DataStructureXmlReader.XML_TAG_WHO_DOES_WHAT;
			iconTxtCol.Editable = false;
			mainDataTableStyle.GridColumnStyles.Add(iconTxtCol);
			numColumn ++;
			
			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.HOOK_ENTITY_TO_BE_INJECTED_DISPLAY;
			txtCol.MappingName = "TargetModuleDesc";
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.ID_DISPLAY;
			txtCol.MappingName = DataStructureXmlReader.XML_TAG_ID;
			txtCol.Width = 0;
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			dataGrid.TableStyles.Add(mainDataTableStyle);

			if(bAutoSizeGridColumns)
				AutoSizeGridColumns(dataGrid, mainDataTableStyle, ruleList.Count);

			m_htDatagridToNumColumn.Add(dataGrid, numColumn);
		}
		/// <summary>
		/// Six-column layout like the DLL grid, where the fifth column shows the launched or
		/// terminated entity.
		/// </summary>
		private void InitializeGridLaunchedAndTerminatedProcesses(TabPage tabPage, DataGrid dataGrid, 
			XmlEntityType xmlEntityType, bool bAutoSizeGridColumns)
		{
			int numColumn = 0;
			dataGrid.TableStyles.Clear();
			
			if(!tabPage.Controls.Contains(dataGrid))
				tabPage.Controls.Add(dataGrid);

			RuleEntryList ruleList = RuleEditor.Instance.GetRuleEntryListByType(xmlEntityType);
			dataGrid.DataSource = null;
			dataGrid.DataSource = ruleList;

			if(m_htDatagridToMouseEvents[dataGrid] == null ||
			  !(bool)m_htDatagridToMouseEvents[dataGrid])
			{
				dataGrid.MouseUp += new MouseEventHandler(this.DataGrid_MouseUp);
				dataGrid.MouseDown += new MouseEventHandler(this.DataGrid_MouseDown);
				m_htDatagridToMouseEvents.Add(dataGrid, true);
			}

			DataGridTableStyle mainDataTableStyle = new DataGridTableStyle();
			mainDataTableStyle.HeaderBackColor = SystemColors.InactiveCaptionText;
			mainDataTableStyle.HeaderForeColor = Color.MidnightBlue;
			mainDataTableStyle.HeaderFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
			mainDataTableStyle.SelectionBackColor = Color.LightSteelBlue;
			mainDataTableStyle.SelectionForeColor = Color.MidnightBlue;
			mainDataTableStyle.MappingName = ruleList.GetType().Name;
			mainDataTableStyle.BackColor = Color.Ivory;
			
			FormattableTextBoxColumn txtCol;
			FormattableBooleanColumn boolCol;
			
			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ALLOWED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ALLOWED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.HOST_PROCESS_NAME_DISPLAY;
			txtCol.MappingName = "HostModuleDesc";
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			DataGridIconTextColumn iconTxtCol = new DataGridIconTextColumn(
				imageListAtacks,
				new DelegateGetIconIndexForRow(this.OnGetIconIndexForRowForEntryEnabledColumn));

			iconTxtCol.HeaderText = DataStructureXmlReader.WHAT_TO_DO_DISPLAY;
			iconTxtCol.MappingName = DataStructureXmlReader.XML_TAG_WHO_DOES_WHAT;
			iconTxtCol.Editable = false;
			mainDataTableStyle.GridColumnStyles.Add(iconTxtCol);
			numColumn ++;
			
			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.ENTITY_LAUNCHED_TERMINATED_DISPLAY;
			txtCol.MappingName = "TargetModuleDesc";
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.ID_DISPLAY;
			txtCol.MappingName = DataStructureXmlReader.XML_TAG_ID;
			txtCol.Width = 0;
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			dataGrid.TableStyles.Add(mainDataTableStyle);

			if(bAutoSizeGridColumns)
				AutoSizeGridColumns(dataGrid, mainDataTableStyle, ruleList.Count);

			m_htDatagridToNumColumn.Add(dataGrid, numColumn);
		}
		/// <summary>
		/// Five-column layout for the four any-program lists. The host column carries the
		/// can-do-any header, and there is no target column.
		/// </summary>
		private void InitializeGridSingleEntry(TabPage tabPage, DataGrid dataGrid, 
			XmlEntityType xmlEntityType, bool bAutoSizeGridColumns)
		{
			int numColumn = 0;
			dataGrid.TableStyles.Clear();
			
			if(!tabPage.Controls.Contains(dataGrid))
				tabPage.Controls.Add(dataGrid);

			RuleEntryList ruleList = RuleEditor.Instance.GetRuleEntryListByType(xmlEntityType);
			dataGrid.DataSource = null;
			dataGrid.DataSource = ruleList;

			if(m_htDatagridToMouseEvents[dataGrid] == null ||
			  !(bool)m_htDatagridToMouseEvents[dataGrid])
			{
				dataGrid.MouseUp += new MouseEventHandler(this.DataGrid_MouseUp);
				dataGrid.MouseDown += new MouseEventHandler(this.DataGrid_MouseDown);
				m_htDatagridToMouseEvents.Add(dataGrid, true);
			}

			DataGridTableStyle mainDataTableStyle = new DataGridTableStyle();
			mainDataTableStyle.HeaderBackColor = SystemColors.InactiveCaptionText;
			mainDataTableStyle.HeaderForeColor = Color.MidnightBlue;
			mainDataTableStyle.HeaderFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
			mainDataTableStyle.SelectionBackColor = Color.LightSteelBlue;
			mainDataTableStyle.SelectionForeColor = Color.MidnightBlue;
			mainDataTableStyle.MappingName = ruleList.GetType().Name;
			mainDataTableStyle.BackColor = Color.Ivory;
			
			FormattableTextBoxColumn txtCol;
			FormattableBooleanColumn boolCol;
			
			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ENTRY_ENABLED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			boolCol = new FormattableBooleanColumn();
			boolCol.ReadOnly = false;
			boolCol.HeaderText = DataStructureXmlReader.XML_TAG_ALLOWED_DISPLAY;
			boolCol.MappingName = DataStructureXmlReader.XML_TAG_ALLOWED;
			mainDataTableStyle.GridColumnStyles.Add(boolCol);
			numColumn ++;

			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.ENTITY_CAN_DO_ANY_DISPLAY;
			txtCol.MappingName = "HostModuleDesc";
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			DataGridIconTextColumn iconTxtCol = new DataGridIconTextColumn(
				imageListAtacks,
				new DelegateGetIconIndexForRow(this.OnGetIconIndexForRowForEntryEnabledColumn));

			iconTxtCol.HeaderText = DataStructureXmlReader.WHAT_TO_DO_DISPLAY;
			iconTxtCol.MappingName = DataStructureXmlReader.XML_TAG_WHO_DOES_WHAT;
			iconTxtCol.Editable = false;
			mainDataTableStyle.GridColumnStyles.Add(iconTxtCol);
			numColumn ++;
			
			txtCol = new FormattableTextBoxColumn();
			txtCol.Editable = false;
			txtCol.HeaderText = DataStructureXmlReader.ID_DISPLAY;
			txtCol.MappingName = DataStructureXmlReader.XML_TAG_ID;
			txtCol.Width = 0;
			mainDataTableStyle.GridColumnStyles.Add(txtCol);
			numColumn ++;

			dataGrid.TableStyles.Add(mainDataTableStyle);

			if(bAutoSizeGridColumns)
				AutoSizeGridColumns(dataGrid, mainDataTableStyle, ruleList.Count);

			m_htDatagridToNumColumn.Add(dataGrid, numColumn);
		}
		/// <summary>
		/// Measures the display width of the specified text using the specified Graphics and Font.
		/// </summary>
		/// <param name="graphics">A Graphics used to measure string.</param>
		/// <param name="text">String to measure.</param>
		/// <param name="font">Font used to display the string.</param>
		/// <returns>A string display width in printer's units.</returns>
		static int MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
		{
			// Measures the whole text as one character range inside a 1000 by 1000 box, so the
			// first region's bounds cover the full string.
			StringFormat format = new StringFormat();
			System.Drawing.RectangleF rect = new RectangleF(0, 0, 1000, 1000);
			CharacterRange[] ranges = {new CharacterRange(0, text.Length)};
			Region[] regions = new Region[1];
			
			format.SetMeasurableCharacterRanges(ranges);

			// Whitespace-only text measures as 0, so empty cells do not widen a column.
			if(text.Trim() == String.Empty)
				return 0;
			regions = graphics.MeasureCharacterRanges(text, font, rect, format);
			rect = regions[0].GetBounds(graphics);

			// Adds 1 and truncates, so a right edge of 57.3 becomes 58.
			return (int) (rect.Right + 1.0f);
		}

		/// <summary>
		/// Resizes the specified DataGridColumn so it accommodates its widest cell 
		/// and its headers.
		/// </summary>
		/// <param name="grid">A DataGrid.</param>
		/// <param name="tableStyle">A DataGridTableStyle.</param>
		/// <param name="col">Column number to resize.</param>
		private void AutoSizeColumn(int col, DataGrid grid,
			DataGridTableStyle tableStyle, int numRows)
		{
		    float maxWidth = 0;
		    Graphics g;
		    int colWidth;

		    // Measuring uses a Graphics built from the grid's window handle. It is disposed on
		    // both return paths.
		    g = Graphics.FromHwnd(grid.Handle); 
		        
		    StringFormat Strfmt = new StringFormat(StringFormat.GenericTypographic);

		    DataGridColumnStyle tableColumn = tableStyle.GridColumnStyles[col];

			// Do not change the width of hidden (Id) columns
			if(tableColumn.MappingName == "Id")
			{
				// A column whose MappingName is Id keeps its existing width, so a zero-width ID
				// column stays hidden.
				g.Dispose();
				return;
			}

		    // The header, measured in the table style's bold header font, sets the starting width,
		    // so the final width is never below the title's.
		    colWidth = MeasureDisplayStringWidth(g, tableColumn.HeaderText, tableStyle.HeaderFont);
			
		    if(colWidth > maxWidth)
		        maxWidth = colWidth;

			int CellMarginGap = 16;

			string cellText;
			object objCell;
		    // numRows comes from the caller's list count. Each cell is read through the grid
		    // indexer and turned into text with ToString, and a null cell counts as empty.
		    for (int rowNum=0; rowNum < numRows; rowNum++)
		    {
				// Determine what to format
				objCell = grid[rowNum,col];
				cellText = String.Empty;
					
				if(objCell != null)
					cellText = objCell.ToString();

				colWidth = MeasureDisplayStringWidth(g, cellText, grid.Font);

				// Icon columns need room for the icon. A cell is compared with 16 added, and when
				// it wins the width becomes cell plus 24. Example: a 60-pixel header and a
				// 50-pixel cell give 66 > 60, so maxWidth is 74 and the final width 82.
				if(tableColumn is DataGridIconTextColumn)
				{
					// Add an icon margin if it's an icon&text conjunction
					if(colWidth + CellMarginGap > maxWidth)
						maxWidth = colWidth + CellMarginGap + 8;
				}
				else
				{
					// For text columns, a 70-pixel cell against a 60-pixel header sets maxWidth to
					// 78. The final line then gives a width of 86.
					if(colWidth > maxWidth)
						maxWidth = colWidth + 8;
				}
			}			

		    g.Dispose();

		    // Set the column width in the table style to maxWidth.
			// Add 8 to leave some space around the text.
		    tableStyle.GridColumnStyles[col].Width = (int) maxWidth + 8;
		}

		/// <summary>
		/// Sizes every column in the style, measuring its header and all numRecords rows.
		/// </summary>
		private void AutoSizeGridColumns(DataGrid dataGrid, DataGridTableStyle gridStyle, int numRecords)
		{
			for (int col = 0; col < gridStyle.GridColumnStyles.Count; col++)
				AutoSizeColumn(col, dataGrid, gridStyle, numRecords);
		}

		/// <summary>
		/// Repaints one row of the visible grid from the right edge of column 0 across the grid's
		/// width, leaving column 0 out of the invalidated area.
		/// </summary>
		private void RefreshRow(int row)
		{
			DataGrid dataGrid = GetCurrentDataGrid();
			if(dataGrid != null)
			{
				Rectangle rc = dataGrid.GetCellBounds(row,0);
				rc = new Rectangle(rc.Right, rc.Top, dataGrid.Width, rc.Height);
				dataGrid.Invalidate(rc);
			}
		}

		/// <summary>
		/// Sets the Apply button and menu item together. Their enabled state is the form's only
		/// record of unsaved edits, and FormMain_Closing reads it.
		/// </summary>
		private void ValidateApplyButton(bool bEnable)
		{
			this.btnApply.Enabled = bEnable;
			this.miApply.Enabled = bEnable;
		}


		/// <summary>
		/// Shared by the Apply button and the Apply Changes menu item. Writes every rule list back
		/// through RuleEditor and clears the unsaved state.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			RuleEditor.Instance.SaveToDatabase();
			ValidateApplyButton(false);
		}

		/// <summary>
		/// Opens the dialog that matches the current entry's type. On OK it repaints the visible
		/// grid and enables Apply. Nothing happens when no entry is found for the row or when its
		/// type matches no branch.
		/// </summary>
		private void miProperties_Click(object sender, System.EventArgs e)
		{
			Form frmDlg;
			RuleEntry currEntry = GetCurrentRuleEntry();

			if(currEntry != null)
			{
				if(currEntry is RuleEntryDllBeingLoaded ||
					currEntry is RuleEntryProcessBeingModified)
				{
					frmDlg = new FormRulesBase(currEntry);
					DialogResult result = frmDlg.ShowDialog(this);
					if(result == DialogResult.OK)
					{
						// RuleEditor.ApplyToAllFor runs before the grid is repainted, so the
						// repaint already shows its effect.
						if(currEntry.ApplyToAll)
							RuleEditor.Instance.ApplyToAllFor(currEntry);

						DataGrid dataGrid = GetCurrentDataGrid();
						dataGrid.Refresh();
						ValidateApplyButton(true);
					}
				}
				else if(currEntry is RuleEntryRegistryModification)

				{
					RuleEntryRegistryModification ruleEntryRegistryModification = currEntry as RuleEntryRegistryModification;
					// LoadAtStartup is tested as a flag bit, so any host type containing it opens
					// the registry dialog. Driver hosts are matched by exact equality instead. A
					// registry entry matching neither opens no dialog.
					if((ruleEntryRegistryModification.Host.XmlEntityType &
						XmlEntityType.LoadAtStartup) != 0)
					{
						frmDlg = new FormRuleRegistry(ruleEntryRegistryModification);
						DialogResult result = frmDlg.ShowDialog(this);
						if(result == DialogResult.OK)
						{
							DataGrid dataGrid = GetCurrentDataGrid();
							dataGrid.Refresh();
							ValidateApplyButton(true);
						}
					}
					else if(ruleEntryRegistryModification.Host.XmlEntityType ==
						XmlEntityType.DriverIsBeingInstalled)
					{
						frmDlg = new FormRuleRegistry(ruleEntryRegistryModification);
						DialogResult result = frmDlg.ShowDialog(this);
						if(result == DialogResult.OK)
						{
							DataGrid dataGrid = GetCurrentDataGrid();
							dataGrid.Refresh();
							ValidateApplyButton(true);
						}
					}
				}
				else if(currEntry is RuleEntryWindowsHook)
				{
					RuleEntryWindowsHook ruleEntryWindowsHook = currEntry as RuleEntryWindowsHook;
					frmDlg = new FormRuleWindowsHook(ruleEntryWindowsHook);
					DialogResult result = frmDlg.ShowDialog(this);
					if(result == DialogResult.OK)
					{
						DataGrid dataGrid = GetCurrentDataGrid();
						dataGrid.Refresh();
						ValidateApplyButton(true);
					}
				}
				else if(currEntry is RuleEntryCreatedTerminated)
				{
					RuleEntryCreatedTerminated ruleEntryCreatedTerminated = currEntry as RuleEntryCreatedTerminated;
					frmDlg = new FormRuleLaunchedTerminated(ruleEntryCreatedTerminated);
					DialogResult result = frmDlg.ShowDialog(this);
					if(result == DialogResult.OK)
					{
						DataGrid dataGrid = GetCurrentDataGrid();
						dataGrid.Refresh();
						ValidateApplyButton(true);
					}
				}
				else if(currEntry is RuleEntrySingle)
				{
					RuleEntrySingle ruleEntrySingle = currEntry as RuleEntrySingle;
					frmDlg = new FormRuleAny(ruleEntrySingle);
					DialogResult result = frmDlg.ShowDialog(this);
					if(result == DialogResult.OK)
					{
						DataGrid dataGrid = GetCurrentDataGrid();
						dataGrid.Refresh();
						ValidateApplyButton(true);
					}
				}
			}
		}

		private void miRemoveEntry_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show(this,
				"Are you sure you want to remove this entry?",
				"AntiHook",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question);
			if(result == DialogResult.Yes)
			{
				// The entry is looked up only after a Yes answer, from whichever row is current at
				// that moment.
				RuleEntry currRuleEntry = GetCurrentRuleEntry();
				DataGrid currDataGrid = GetCurrentDataGrid();
				if(currRuleEntry != null)
				{
					currDataGrid.SuspendLayout();
					try {
						RuleEntryList ruleList = currDataGrid.DataSource as RuleEntryList;
						// The current row is reset before removal, so the grid holds no position
						// in a row that is about to vanish.
						currDataGrid.CurrentRowIndex = -1;
						// Removal goes through RuleEditor, not the list directly. Rebinding null
						// and then the same list makes the grid re-read the shorter list.
						RuleEditor.Instance.Remove(currRuleEntry, true);
						currDataGrid.DataSource = null;
						currDataGrid.DataSource = ruleList;
						currDataGrid.Update();
						ValidateApplyButton(true);
					}
					finally {
						currDataGrid.ResumeLayout();
					}
				}
			}
		}

		/// <summary>
		/// Empties the visible grid's list after a confirmation that defaults to No. Unlike single
		/// removal, this clears the bound RuleEntryList itself rather than going through
		/// RuleEditor.
		/// </summary>
		private void miRemoveAll_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show(this,
				"Are you sure you want to remove all entries?",
				"AntiHook",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button2);
			if(result == DialogResult.Yes)
			{
				DataGrid currDataGrid = GetCurrentDataGrid();
				currDataGrid.SuspendLayout();
				try {
					RuleEntryList ruleList = currDataGrid.DataSource as RuleEntryList;
					currDataGrid.CurrentRowIndex = -1;
					ruleList.Clear();
					currDataGrid.DataSource = null;
					currDataGrid.DataSource = ruleList;
					currDataGrid.Update();
					ValidateApplyButton(true);
				}
				finally {
					currDataGrid.ResumeLayout();
				}
			}
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			FormAbout formAboutInstance = new FormAbout();
			formAboutInstance.ShowDialog(this);
		}

		/// <summary>
		/// Moves every tab page out of the tab control into m_slTabPages, keyed by the number in
		/// its designer text minus one, so tabPage10 gives 9. The parse needs the text to still
		/// read tabPageN, and ShowTabPage overwrites that text. This must therefore run once,
		/// before ShowTabPage. A text without a number after the prefix makes int.Parse throw.
		/// </summary>
		private void CreateStagingTabControl()
		{
			string tabPageString = "tabPage";
			m_slTabPages = new SortedList(new IntComparer());
			foreach(TabPage tabPage in m_TabControl.TabPages)
			{
				string numberAsString = tabPage.Text.Remove(0, tabPageString.Length);
				int numIndex = int.Parse(numberAsString) - 1;
				m_slTabPages.Add(numIndex, tabPage);
			}
			TabPage tabPageToBeRemoved;
			// Removal walks the sorted list's keys, not the tab control's own collection, so the
			// collection being changed is not the one being enumerated.
			foreach(int key in m_slTabPages.Keys)
			{
				tabPageToBeRemoved = m_slTabPages[key] as TabPage;
				m_TabControl.TabPages.Remove(tabPageToBeRemoved);
			}
		}
		/// <summary>
		/// Shows one page alone: the page at position 0 is removed and the chosen one added, so the
		/// control holds at most one page. The index must lie from 0 to 9, and anything else
		/// throws. Selecting the page already shown does nothing.
		/// </summary>
		private void ShowTabPage(int index)
		{
			if(index < 0 || index >= m_slTabPages.Count)
				 throw new ArgumentException("Index out of Range.");

			TabPage tabPage = m_slTabPages[index] as TabPage;
			if(m_TabControl.SelectedTab != tabPage)
			{
				// The tab title is copied from the outlook-bar label at position index * 2 + 1.
				// The icon panel's controls are therefore expected in pairs with the label second;
				// for example, index 2 reads control 5.
				System.Windows.Forms.Label lblCurrent = m_ipRules.Controls[index * 2 + 1] as System.Windows.Forms.Label;
				tabPage.Text = lblCurrent.Text;
				m_TabControl.SuspendLayout();
				// On the first call after staging the control is empty, so nothing is removed and
				// the page is simply added.
				bool hasTabpages = m_TabControl.TabPages.Count > 0;
				TabPage first = null;
				if(hasTabpages) {
					first = m_TabControl.TabPages[0];
					first.SuspendLayout();
				}
				if(hasTabpages) 
					m_TabControl.TabPages.RemoveAt(0);   
				m_TabControl.TabPages.Add(tabPage); 
				if(hasTabpages)
					first.ResumeLayout();
				m_TabControl.ResumeLayout();
			}
		}

		/// <summary>
		/// Asks before closing only while Apply is enabled, that is, while edits are unsaved. The
		/// dialog defaults to No, and No cancels the close.
		/// </summary>
		private void FormMain_Closing(object sender, CancelEventArgs e)
		{
			if(this.btnApply.Enabled == true)
			{
				DialogResult result = MessageBox.Show(this,
					"Are you sure you want to close Rules Editor before applying all changes you have made?",
					"AntiHook",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2);
				if(result == DialogResult.Yes)
					e.Cancel = false;
				else
					e.Cancel = true;
			}
		}

		/// <summary>
		/// Reloads everything from the database. Pages go back into the tab control, and the
		/// column-count table is cleared so each InitializeGrid call can add its entry again. Every
		/// grid is then rebound, all pages are removed again, and the first is shown. m_slTabPages
		/// is reused rather than rebuilt, since the page texts no longer hold their tabPageN
		/// numbers. The mouse-event table is kept, so no handler is attached twice.
		/// </summary>
		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			this.SuspendLayout();
			try{
				if(!m_TabControl.Controls.Contains(tabPage1))
					m_TabControl.Controls.Add(tabPage1);
				if(!m_TabControl.Controls.Contains(tabPage2))
					m_TabControl.Controls.Add(tabPage2);
				if(!m_TabControl.Controls.Contains(tabPage3))
					m_TabControl.Controls.Add(tabPage3);
				if(!m_TabControl.Controls.Contains(tabPage4))
					m_TabControl.Controls.Add(tabPage4);
				if(!m_TabControl.Controls.Contains(tabPage5))
					m_TabControl.Controls.Add(tabPage5);
				if(!m_TabControl.Controls.Contains(tabPage6))
					m_TabControl.Controls.Add(tabPage6);
				if(!m_TabControl.Controls.Contains(tabPage7))
					m_TabControl.Controls.Add(tabPage7);
				if(!m_TabControl.Controls.Contains(tabPage8))
					m_TabControl.Controls.Add(tabPage8);
				if(!m_TabControl.Controls.Contains(tabPage9))
					m_TabControl.Controls.Add(tabPage9);
				if(!m_TabControl.Controls.Contains(tabPage10))
					m_TabControl.Controls.Add(tabPage10);

				// Must be cleared before the InitializeGrid calls below, whose Hashtable.Add would
				// otherwise meet the keys left from load.
				this.m_htDatagridToNumColumn.Clear();
				RuleEditor.Instance.LoadFromDatabase();

				InitializeGridDllsBeingLoadedAndProcessBeingModified(tabPage1, 
					m_dgDLLsBeingLoaded,
					XmlEntityType.DllBeingLoaded, true);

				InitializeGridDllsBeingLoadedAndProcessBeingModified(tabPage2, 
					m_dgProcessBeingModified,
					XmlEntityType.ProcessBeingModified, true);

				InitializeGridRegistryModifications(tabPage3, 
					m_dgRegistryModification,
					XmlEntityType.LoadAtStartup, true);

				InitializeGridDeviceDrivers(tabPage4, 
					m_dgDeviceDrivers,
					XmlEntityType.DriverIsBeingInstalled, true);

				InitializeGridWindowsHooks(tabPage5, 
					m_dgWindowsHooks,
					XmlEntityType.WindowsHook, true);

				InitializeGridLaunchedAndTerminatedProcesses(tabPage6,  
					m_dgLaunchedTerminated,
					XmlEntityType.LaunchedAndTerminatedProcesses, true);

				InitializeGridSingleEntry(tabPage7,  
					m_dgCanStartAny,
					XmlEntityType.CanStartAny, true);

				InitializeGridSingleEntry(tabPage8,  
					m_dgCanBeStartedByAny,
					XmlEntityType.CanBeStartedByAny, true);

				InitializeGridSingleEntry(tabPage9,  
					m_dgCanTerminateAny,
					XmlEntityType.CanTerminateAny, true);

				InitializeGridSingleEntry(tabPage10,  
					m_dgCanBeTerminatedByAny,
					XmlEntityType.CanBeTerminatedByAny, true);

				foreach(int key in m_slTabPages.Keys)
				{
					TabPage tabPageToBeRemoved = m_slTabPages[key] as TabPage;
					m_TabControl.TabPages.Remove(tabPageToBeRemoved);
				}
				// After the loop the control is empty, so ShowTabPage adds tabPage1 back without
				// removing anything.
				ShowTabPage(0);
				// The grids now match the database, so there is nothing to apply.
				ValidateApplyButton(false);
			}
			finally {
				this.ResumeLayout();
			}
		}
	}
}
