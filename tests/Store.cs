using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MinoNix.AntiHook.RulesEditor;
using Xunit;

// RuleEditor is one instance for the whole program, and every test reloads it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Points the AHDA stand-in at a fresh copy of rules.xml and loads it, as the editor does at
    /// start. rules.xml is what SaveToDatabase writes for rules of all ten kinds.
    /// </summary>
    internal static class Store
    {
        // The order of the Outlook bar's icons, and of the pages.
        public static readonly XmlEntityType[] Kinds =
        {
            XmlEntityType.DllBeingLoaded, XmlEntityType.ProcessBeingModified, XmlEntityType.LoadAtStartup,
            XmlEntityType.DriverIsBeingInstalled, XmlEntityType.WindowsHook, XmlEntityType.LaunchedAndTerminatedProcesses,
            XmlEntityType.CanStartAny, XmlEntityType.CanBeStartedByAny, XmlEntityType.CanTerminateAny,
            XmlEntityType.CanBeTerminatedByAny
        };

        // Registered as FormMain.Main does, so that a page of a closed form that repaints late
        // doesn't end the message box of the next test.
        static Store()
        {
            Application.ThreadException += new ThreadExceptionEventHandler(FormMain.ThreadExceptionHandler);
        }

        public static string Load()
        {
            string path = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy("rules.xml", path);
            Environment.SetEnvironmentVariable("AHDA_STORE", path);
            RuleEditor.Instance.LoadFromDatabase();
            return path;
        }

        public static RuleEntryList List(XmlEntityType xmlEntityType)
        {
            return RuleEditor.Instance.GetRuleEntryListByType(xmlEntityType);
        }

        public static void SaveAndReload()
        {
            RuleEditor.Instance.SaveToDatabase();
            RuleEditor.Instance.LoadFromDatabase();
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }
    }
}
