using System.Collections;
using System.Configuration.Install;

namespace InstallerHelper
{
    /// <summary>
    /// Plays the setup host's part for MyInstaller, which Mono's installutil can't host: it gives
    /// MyInstaller the parameters a host gives and calls its methods in the order that .NET's
    /// Installer base calls them. Usage: mono SetupHost.exe install|uninstall
    /// </summary>
    public class SetupHost : MyInstaller
    {
        public static void Main(string[] args)
        {
            // The InstallerHelper.dll beside this program, which sits beside RulesEditor.exe.
            Run(typeof(MyInstaller).Assembly.Location, args[0]);
        }

        public static void Run(string assemblyPath, string action)
        {
            SetupHost installer = new SetupHost();
            // Set directly: Mono's InstallContext lower-cases the values of a command line.
            installer.Context = new InstallContext();
            installer.Context.Parameters["assemblypath"] = assemblyPath;
            installer.Context.Parameters["action"] = action;
            IDictionary state = new Hashtable();
            if (action == "install")
            {
                installer.OnBeforeInstall(state);
                installer.Install(state);
                installer.OnAfterInstall(state);
            }
            else
            {
                installer.OnBeforeUninstall(state);
                installer.Uninstall(state);
                installer.OnAfterUninstall(state);
            }
        }
    }
}
