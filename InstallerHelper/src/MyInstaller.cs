/*
 * Installer class that hooks into setup through RunInstaller and reads the "assemblypath" and
 * "action" parameters from the installer context. It derives the install directory from the
 * assembly path and acts only when the action matches the current phase. After install it launches
 * RulesEditor.exe from that directory if the file exists. Before uninstall it kills processes with
 * that executable's name, and during uninstall it deletes the directory's files. Each override
 * then calls the base implementation.
 */
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Configuration.Install;
using System.IO;

namespace InstallerHelper
{
	/// <summary>
	/// RunInstaller(true) makes installer tools such as InstallUtil find and run this class.
	/// </summary>
	[RunInstaller(true)]
	public class MyInstaller : Installer
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        public MyInstaller()
		{
            InitializeComponent();
		}
		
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

        #region Component Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
		#endregion
        /// <summary>
        /// Only files directly inside path are removed; subdirectories and the directory itself
        /// stay. A file that cannot be deleted is skipped silently so the rest are still tried, but
        /// a missing path throws from GetFiles before the loop.
        /// </summary>
        private void DeleteFilesOnUninstall(string path)
        {
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                FileInfo fileInfo = new FileInfo(file);
                try
                {
                    fileInfo.Delete();
                }
                catch 
                {
                }
            }
        }

        public override void Install(IDictionary stateSaver)
        {
            // the context parameter gives us access to the properties
            string action;
            string assemblypath;
            assemblypath = Context.Parameters["assemblypath"];
            FileInfo fi = new FileInfo(assemblypath);
            action = Context.Parameters["action"];
            if (action == "install")
            {
                //Nothing special to do
            }
            // The base call runs any child installers and records state; the action check above
            // changes nothing.
            base.Install(stateSaver);
        }
        protected override void OnAfterInstall(IDictionary savedState)
        {
            string action;
            string assemblypath;
            assemblypath = Context.Parameters["assemblypath"];
            FileInfo fi = new FileInfo(assemblypath);
            // Example: assemblypath C:\App\InstallerHelper.dll gives C:\App, so the editor is
            // looked up at C:\App\RulesEditor.exe.
            string directoryPath = fi.DirectoryName;
            action = Context.Parameters["action"];
            if (action == "install")
            {
                fi = new FileInfo(directoryPath + @"\RulesEditor.exe");
                if (fi.Exists)
                {
                    ProcessStartInfo start = new ProcessStartInfo(fi.FullName);
                    // The editor is started without waiting, so setup finishes while it runs.
                    Process.Start(start);
                }
            }
            base.OnAfterInstall(savedState);
        }
		protected override void OnBeforeUninstall(IDictionary savedState) 
		{
            string action;
            string assemblypath;
            assemblypath = Context.Parameters["assemblypath"];
            FileInfo fi = new FileInfo(assemblypath);
            string directoryPath = fi.DirectoryName;
            action = Context.Parameters["action"];
            if (action == "uninstall")
            {
                fi = new FileInfo(directoryPath + @"\RulesEditor.exe");
                if (fi.Exists)
                {
                    // Check to see if the rules editor is already 
                    // running on this machine.
                    Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(fi.Name));
                    // If it is already running, shut it down.
                    if (processes.Length > 0)
                    {
                        foreach (Process process in processes)
                            process.Kill();
                    }
                }
            }
            base.OnBeforeUninstall(savedState);
        }

		
		public override void Uninstall(IDictionary stateSaver)
		{
			// the context parameter gives us access to the properties
			FileInfo fi;
            string action;
            string assemblyPath;
            assemblyPath = Context.Parameters["assemblypath"];
            fi = new FileInfo(assemblyPath);
            string directoryPath = fi.DirectoryName;
            action = Context.Parameters["action"];
			if(action == "uninstall")
			{
				// This runs before base.Uninstall and removes every deletable file beside the
				// installer assembly, including files the setup did not place there.
				DeleteFilesOnUninstall(directoryPath);
			}
			base.Uninstall (stateSaver);
		}
	}
}
