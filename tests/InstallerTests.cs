/*
 * Runs the installer helper's install and uninstall actions through SetupHost.Run in fresh
 * temporary folders and checks their effect on files and processes. Install must start
 * RulesEditor.exe from the folder of the given installer assembly path; a small shell script shows
 * this by leaving a marker file. Uninstall must end only processes named RulesEditor and delete
 * the folder's top-level files, keeping its subfolders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using InstallerHelper;
using Xunit;

namespace Tests
{
    public class InstallerTests
    {
        // The name has capitals, as an install folder may have.
        private static string NewFolder()
        {
            // A new GUID keeps each run's folder apart.
            string folder = Path.Combine(Path.GetTempPath(), "Setup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // An executable that leaves a marker file beside itself when it runs.
        private static void WriteMarkerProgram(string path)
        {
            // $0 is the script's own path, so the marker is the script's path plus .started.
            File.WriteAllText(path, "#!/bin/sh\ntouch \"$0.started\"\n");
            // Made executable so Process.Start can run it; WaitForExit ensures the mode is set
            // before use.
            Process.Start("chmod", "+x " + path).WaitForExit();
        }

        [Fact]
        public void InstallStartsTheEditorFromTheInstallerAssemblysFolder()
        {
            string parent = NewFolder();
            string folder = Path.Combine(parent, "app");
            Directory.CreateDirectory(folder);
            // An editor one folder up must never be started; only the assembly's own folder
            // counts.
            WriteMarkerProgram(Path.Combine(parent, "RulesEditor.exe"));

            // No editor beside the installer assembly: nothing is started.
            SetupHost.Run(Path.Combine(folder, "InstallerHelper.dll"), "install");

            WriteMarkerProgram(Path.Combine(folder, "RulesEditor.exe"));
            SetupHost.Run(Path.Combine(folder, "InstallerHelper.dll"), "install");

            string marker = Path.Combine(folder, "RulesEditor.exe.started");
            // The editor starts asynchronously, so this waits up to 100 × 100 ms = 10 s for its
            // marker.
            for (int i = 0; i < 100 && !File.Exists(marker); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(marker));
            Assert.False(File.Exists(Path.Combine(parent, "RulesEditor.exe.started")));
        }

        [Fact]
        public void UninstallEndsTheProcessesNamedRulesEditorOnlyAndDeletesTheFilesOfTheFolder()
        {
            string folder = NewFolder();
            // An empty RulesEditor.exe is among the files to be deleted.
            File.WriteAllText(Path.Combine(folder, "RulesEditor.exe"), string.Empty);
            File.Copy("/bin/sleep", Path.Combine(folder, "RulesEditor"));
            File.Copy("/bin/sleep", Path.Combine(folder, "OtherProgram"));
            Process editor = Process.Start(Path.Combine(folder, "RulesEditor"), "60");
            Process other = Process.Start(Path.Combine(folder, "OtherProgram"), "60");
            Directory.CreateDirectory(Path.Combine(folder, "Data"));
            File.WriteAllText(Path.Combine(folder, "Data", "kept.txt"), string.Empty);

            SetupHost.Run(Path.Combine(folder, "InstallerHelper.dll"), "uninstall");

            // Allows up to 10 s for the editor to end.
            Assert.True(editor.WaitForExit(10000));
            Assert.False(other.HasExited);
            other.Kill();
            // No files remain at the top level, including the empty RulesEditor.exe and both
            // copied programs.
            Assert.Empty(Directory.GetFiles(folder));
            Assert.True(File.Exists(Path.Combine(folder, "Data", "kept.txt")));
        }
    }
}
