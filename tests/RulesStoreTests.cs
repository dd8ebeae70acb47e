/*
 * Checks the rule store's file round trip and the helpers it rests on. It covers loading rules.xml
 * into the ten per-kind lists with numbered ids, saving the same records back, and loading a file
 * larger than the first buffer. It also covers expanding path placeholders and writing them back,
 * and loading with no file at all. Further down it tests XmlUtil tag extraction, each marshaller's
 * serialize and deserialize pairing, command-line and module-name parsing, and how a
 * SuspiciousApplication's type follows its action text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using MinoNix.AntiHook.RulesEditor;
using Xunit;

namespace Tests
{
    public class RulesStoreTests
    {
        [Fact]
        public void StoreLoadsIntoTheTenListsAndSavesTheSameRecords()
        {
            // Store.Load returns the path of the working store file, which SaveToDatabase later
            // writes.
            string path = Store.Load();

            // One counter numbers the rules in load order: each host's modules, then its attacked
            // processes, then the registry, hook, launched/terminated and Can...Any records.
            int[][] ids =
            {
                new[] { 0, 1, 3 }, new[] { 2 }, new[] { 4, 5 }, new[] { 6 }, new[] { 7 }, new[] { 8, 9 },
                new[] { 10 }, new[] { 11 }, new[] { 12 }, new[] { 13 }
            };
            // Kind i of Store.Kinds must hold row i of ids. For example, the module kind holds 0,
            // 1 and 3, because 2 went to the first host's attacked process before the second
            // host's module was read.
            for (int i = 0; i < Store.Kinds.Length; i++)
            {
                Assert.Equal(ids[i], Store.List(Store.Kinds[i]).Cast<RuleEntry>().Select(e => e.Id));
            }

            Assert.True(RuleEditor.Instance.SaveToDatabase());

            string[] saved = File.ReadAllLines(path);
            string[] original = File.ReadAllLines("rules.xml");
            // The machine identifier line is left out of the comparison because the save writes
            // its own value. Every other line must match rules.xml line for line.
            Func<string, bool> records = line => !line.Contains("<MachineIdentifier>");
            Assert.Equal(original.Where(records), saved.Where(records));
            // It is a single line of one tab and two groups of four upper-case hex digits, such as
            // 0A1B-2C3D.
            Assert.Matches(new Regex(@"^\t<MachineIdentifier>[0-9A-F]{4}-[0-9A-F]{4}</MachineIdentifier>$"),
                saved.Single(line => !records(line)));
        }

        [Fact]
        public void StoreLargerThanTheFirstBufferLoadsWhole()
        {
            StringBuilder xml = new StringBuilder("<root><CanStartAnyList>");
            // Each record is about 150 characters, so 2000 of them give roughly 300000 characters.
            for (int i = 0; i < 2000; i++)
            {
                xml.AppendFormat(@"<CanStartAny><EntryEnabled>true</EntryEnabled><ProcessName>C:\Programs\program{0}.exe</ProcessName><CheckSum></CheckSum><Allow>true</Allow></CanStartAny>", i);
            }
            xml.Append("</CanStartAnyList></root>");
            string path = Store.Load();
            File.WriteAllText(path, xml.ToString());

            RuleEditor.Instance.LoadFromDatabase();

            // Confirms the input really exceeded the size this test is about.
            Assert.True(xml.Length > 128000);
            Assert.Equal(2000, Store.List(XmlEntityType.CanStartAny).Count);
        }

        [Fact]
        public void PathPlaceholdersAreExpandedOnLoadAndPutBackOnSave()
        {
            // The test command sets SystemRoot for the whole run, as PathHelper reads it once; its
            // folder and files are made here.
            string systemRoot = Environment.GetEnvironmentVariable("SystemRoot");
            Directory.CreateDirectory(Path.Combine(systemRoot, "system32"));
            File.WriteAllText(Path.Combine(systemRoot, "explorer.exe"), string.Empty);
            File.WriteAllText(Path.Combine(systemRoot, "system32", "hook.dll"), string.Empty);
            // The browser stand-in, as the test command's registry key names it.
            string browser = Path.GetFullPath(Path.Combine("..", "..", "stubs"));
            string[] stored = { @"*programfiles*\app\app.exe", @"*SystemRoot*\explorer.exe", @"*SystemRootSystem32*\hook.dll", @"*InternetExplorerDirectory*\iexplore.exe" };
            // The expected expansion of *programfiles* is the name of SystemRoot's parent folder
            // followed by Program Files. For C:\Windows, the parent's Name is C:\, giving
            // C:\Program Files.
            string programFiles = new DirectoryInfo(systemRoot).Parent.Name + "Program Files";
            // The lists pair by position: stored[i] must load as expanded[i].
            string[] expanded = { programFiles + @"\app\app.exe", systemRoot + @"\explorer.exe", systemRoot + @"\system32\hook.dll", browser + @"\iexplore.exe" };
            string path = Store.Load();
            File.WriteAllText(path, "<root><CanStartAnyList>" + string.Concat(stored.Select(name => string.Format(
                "<CanStartAny><EntryEnabled>true</EntryEnabled><ProcessName>{0}</ProcessName><CheckSum></CheckSum><Allow>true</Allow></CanStartAny>",
                name))) + "</CanStartAnyList></root>");

            // The browser's folder comes from its registry key and is kept once found, so the test
            // forgets it after each change of the key. Without the key the store still loads.
            const string browserKey = @"CLSID\{0002DF01-0000-0000-C000-000000000046}\LocalServer32";
            FieldInfo browserFolder = typeof(PathHelper).GetField("m_InternetExplorerDirectory", BindingFlags.NonPublic | BindingFlags.Instance);
            // Passing false means no error when the key is already absent.
            Registry.ClassesRoot.DeleteSubKeyTree(browserKey, false);
            // Clearing the cached folder makes the next load read the registry key again.
            browserFolder.SetValue(PathHelper.Instance, string.Empty);
            // This load runs without the key; it only has to complete.
            RuleEditor.Instance.LoadFromDatabase();
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(browserKey))
            {
                key.SetValue(string.Empty, Path.Combine(browser, "iexplore.exe"));
            }
            browserFolder.SetValue(PathHelper.Instance, string.Empty);
            // This second load, with the key present, is the one whose results are checked.
            RuleEditor.Instance.LoadFromDatabase();

            // After loading, Host.PathAndName holds the expanded paths.
            Assert.Equal(expanded, Store.List(XmlEntityType.CanStartAny).Cast<RuleEntry>().Select(rule => rule.Host.PathAndName));

            RuleEditor.Instance.SaveToDatabase();

            // Saving writes the placeholders back with their original text and order, so
            // *programfiles* keeps its lower case.
            Assert.Equal(stored, Regex.Matches(File.ReadAllText(path), "<ProcessName>(.*)</ProcessName>").Cast<Match>().Select(match => match.Groups[1].Value));
        }

        [Fact]
        public void MissingStoreLeavesEveryListEmpty()
        {
            // The store file is deleted before loading.
            File.Delete(Store.Load());

            RuleEditor.Instance.LoadFromDatabase();

            Assert.All(Store.Kinds, kind => Assert.Empty(Store.List(kind)));
        }

        [Fact]
        public void ExtractValueBetweenTagsReadsTheFirstElementAndHandsBackTheRest()
        {
            string value, rest;

            // The first <a> pair is read, and rest starts right after its end tag.
            Assert.True(XmlUtil.ExtractValueBetweenTags("<a>xy</a>z<a>w</a>", "a", out value, out rest));
            Assert.Equal("xy", value);
            Assert.Equal("z<a>w</a>", rest);

            Assert.True(XmlUtil.ExtractValueBetweenTags("<b><a>xy</a></b>", "a", out value, out rest));
            // Text before the start tag is dropped: rest keeps only what follows </a>.
            Assert.Equal("</b>", rest);

            Assert.True(XmlUtil.ExtractValueBetweenTags("<a>xy</a>", "a", out value, out rest));
            Assert.Equal(string.Empty, rest);

            // No end tag, or an end tag before the start tag: nothing is read and nothing consumed.
            Assert.False(XmlUtil.ExtractValueBetweenTags("<a>xy", "a", out value, out rest));
            // A failed read still sets value to empty, so callers never see a stale value.
            Assert.Equal(string.Empty, value);
            Assert.Equal("<a>xy", rest);
            // Here </a> comes before <a>, so no value is read.
            Assert.False(XmlUtil.ExtractValueBetweenTags("</a>xy<a>", "a", out value, out rest));
            Assert.Equal("</a>xy<a>", rest);
        }

        [Fact]
        public void EachMarshallerReadsBackWhatItWrites()
        {
            CInspectedModule module = new CInspectedModule(@"C:\dir\module.dll");
            module.FileDesc = "Module";
            module.FileVersion = "1.2";
            module.Checksum = "ab12";
            module.EntryEnabled = false;
            module.CanLoadIt = true;
            module.ApplyToAll = true;
            RoundTrip(new CInspectedModuleMarshaller(), module);

            CAttackedProcess attacked = new CAttackedProcess(@"C:\dir\victim.exe");
            attacked.FileDesc = "Victim";
            attacked.CanAccessIt = true;
            RoundTrip(new CAttackedProcessMarshaller(), attacked);

            CInspectedProcess host = new CInspectedProcess(@"C:\dir\host.exe");
            host.FileDesc = "Host";
            host.ApplyToAll = true;
            host.AddModule(module);
            host.AddProcess(attacked);
            RoundTrip(new CInspectedProcessMarshaller(), host);

            SuspiciousApplication application = new SuspiciousApplication(@"C:\dir\setup.exe", XmlEntityType.DriverIsBeingInstalled);
            application.FileDesc = "Setup";
            application.Allowed = true;
            application.ActionText = "DriverIsBeingInstalled";
            application.AdditionalInfo = "<KeyPath>HKEY_LOCAL_MACHINE</KeyPath><ValueName>Type</ValueName>";
            RoundTrip(new SuspiciousApplicationMarshaller(), application);

            ProcessCreatedTerminated terminated = new ProcessCreatedTerminated(ProcessCreatedTerminatedType.Terminated, @"C:\dir\b.exe", true);
            terminated.EntryEnabled = false;
            RoundTrip(new ProcessCreatedTerminatedMarshaller(), terminated);

            InitiatingProcess initiating = new InitiatingProcess(@"C:\dir\starter.exe");
            initiating.Checksum = "cd34";
            initiating.AddCreatedTerminated(terminated);
            initiating.AddCreatedTerminated(new ProcessCreatedTerminated(ProcessCreatedTerminatedType.Created, @"C:\dir\a.exe", false));
            RoundTrip(new InitiatingProcessMarshaller(), initiating);

            RoundTrip(new CanStartAnyMarshaller(), new CanStartAny(@"C:\dir\a.exe", true));
            RoundTrip(new CanBeStartedByAnyMarshaller(), new CanBeStartedByAny(@"C:\dir\a.exe", true));
            RoundTrip(new CanTerminateAnyMarshaller(), new CanTerminateAny(@"C:\dir\a.exe", true));
            RoundTrip(new CanBeTerminatedByAnyMarshaller(), new CanBeTerminatedByAny(@"C:\dir\a.exe", true));
        }

        private static void RoundTrip(XmlObjectMarshaller marshaller, XmlObject obj)
        {
            // 1 is passed as Serialize's second argument both times, so the two outputs can be
            // compared.
            string xml = marshaller.Serialize(obj, 1);
            string rest = null;

            // The trailing <next/> checks that Deserialize stops at the object's end and hands
            // back what follows.
            XmlObject read = marshaller.Deserialize(xml + "<next/>", ref rest);

            Assert.IsType(obj.GetType(), read);
            Assert.Equal(xml, marshaller.Serialize(read, 1));
            // Serialize ends its output with CRLF after the closing tag, and Deserialize leaves
            // that in the remainder.
            Assert.Equal("\r\n<next/>", rest);

            // An empty element, or none, reads as null: that ends a list being read.
            string tag = obj.Get_ClassName();
            Assert.Null(marshaller.Deserialize(XmlUtil.ScopeXmlValue(tag, string.Empty), ref rest));
            // A different element is not consumed: rest is the input unchanged.
            Assert.Null(marshaller.Deserialize("<other/>", ref rest));
            Assert.Equal("<other/>", rest);
        }

        [Fact]
        public void ParseCommandLineSplitsProgramAndArguments()
        {
            // A path with a backslash is a file name with no arguments.
            Assert.Equal(new[] { new FileInfo(@"C:\dir\app.exe").FullName, string.Empty },
                PathHelper.Instance.ParseCommandLine(@"C:\dir\app.exe"));
            // With no backslash, the first space splits the name from the arguments: notepad.exe
            // and /a b.
            Assert.Equal(new[] { "notepad.exe", "/a b" }, PathHelper.Instance.ParseCommandLine("notepad.exe /a b"));
            // A single word has empty arguments.
            Assert.Equal(new[] { "cmd", string.Empty }, PathHelper.Instance.ParseCommandLine("cmd"));
        }

        [Fact]
        public void FileModuleNamesComeFromThePathWithoutItsNativePrefix()
        {
            // PathAndName drops the leading \??\, and BaseModuleName is the last part of the path.
            XmlFileModule module = new XmlFileModule(@"\??\C:\dir\app.exe");
            Assert.Equal(@"C:\dir\app.exe", module.PathAndName);
            Assert.Equal("app.exe", module.BaseModuleName);
            Assert.Equal(new FileInfo(@"C:\dir\app.exe").FullName, module.FullModuleName);

            // With arguments and no backslash, both names are the first word only.
            module.PathAndName = "notepad.exe /a";
            Assert.Equal("notepad.exe", module.BaseModuleName);
            Assert.Equal("notepad.exe", module.FullModuleName);
        }

        [Fact]
        public void SuspiciousApplicationTypeComesFromItsActionText()
        {
            string[] actions = { "WH_CBT", "DriverIsBeingInstalled", "AppInitDLLIsBeingInstalled", "LoadAtStartupAppIsBeingInstalled", "Other" };
            XmlEntityType[] types =
            {
                XmlEntityType.WindowsHook, XmlEntityType.DriverIsBeingInstalled, XmlEntityType.AppInitDLLIsBeingInstalled,
                XmlEntityType.LoadAtStartupAppIsBeingInstalled, XmlEntityType.Unknown
            };
            // rest receives the remainder and is not checked here.
            string rest = null;

            for (int i = 0; i < actions.Length; i++)
            {
                string xml = string.Format(@"<SuspiciousApplication><PathAndName>C:\dir\a.exe</PathAndName><ActionText>{0}</ActionText></SuspiciousApplication>", actions[i]);
                XmlObject read = new SuspiciousApplicationMarshaller().Deserialize(xml, ref rest);
                // Unrecognised action text gives XmlEntityType.Unknown rather than an exception.
                Assert.Equal(types[i], ((SuspiciousApplication)read).XmlEntityType);
            }
        }
    }
}
