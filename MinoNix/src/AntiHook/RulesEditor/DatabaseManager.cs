/*
 * Keeps the editor's eight rule lists in memory and moves them to and from a store held by a
 * native library. LoadFromDatabase asks the library for the whole store as one XML string, growing
 * its buffer until the text fits, then rebuilds every list by running the matching marshaller over
 * each section. SaveToDatabase walks the lists in a fixed order, has each marshaller write its
 * entries under a section tag, appends the volume serial of drive C, and hands the text back to
 * the library. The list properties expose the live lists, so edits made through them are what the
 * next save writes.
 */
namespace MinoNix.AntiHook.RulesEditor
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Text;
    using MinoNix.General.Utils;


    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.DatabaseManager.
    /// </summary>
    #region "Class DatabaseManager"
    public class DatabaseManager
    {
        #region "Fields"
        /// <summary>
        /// One untyped list per rule section; each must hold only the entry type its marshaller
        /// handles, since SaveToDatabase casts every element in its foreach and an element of
        /// another type would throw InvalidCastException.
        /// </summary>
        private ArrayList m_InspectedProcesses;
        private ArrayList m_RegistryModifiers;
        private ArrayList m_WindowsHookInstallers;
        private ArrayList m_InitiatingProcessList;
        private ArrayList m_CanStartAnyList;
        private ArrayList m_CanBeStartedByAnyList;
        private ArrayList m_CanTerminateAnyList;
        private ArrayList m_CanBeTerminatedByAnyList;
        /// <summary>
        /// Passed to both native calls to choose the encrypted store; the constructor sets it to
        /// true and no shown code changes it.
        /// </summary>
        private bool m_bEncrypted;
        #endregion


        #region "C++ library calls"

        /// <summary>
        /// LoadFromDatabase passes the buffer capacity in dwBufferSize and, on a false return,
        /// reads it back as the size the text needs.
        /// </summary>
        [DllImport("AHDA.dll", EntryPoint = "Load", CharSet = CharSet.Unicode)]
        private static extern bool Load(bool bReadFromEncrypted, [Out] StringBuilder pszXml, ref int dwBufferSize);

        /// <summary>
        /// Receives the complete XML text that SaveToDatabase builds, in a single call.
        /// </summary>
        [DllImport("AHDA.dll", EntryPoint = "Save", CharSet = CharSet.Unicode)]
        private static extern void Save(bool bSaveAsEncrypted, [In] string pszXml);

        /// <summary>
        /// Used only by GetVolumeSerial; the label and file system name buffers are filled but
        /// never read afterwards.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation")]
        private static extern long GetVolumeInformation(
            string PathName,
            StringBuilder VolumeNameBuffer,
            uint VolumeNameSize,
            ref uint VolumeSerialNumber,
            ref uint MaximumComponentLength,
            ref uint FileSystemFlags,
            StringBuilder FileSystemNameBuffer,
            uint FileSystemNameSize);

        #endregion


        #region "Properties"
        /// <summary>
        /// Gets InspectedProcesses.
        /// </summary>
        public ArrayList InspectedProcesses
        {
            #region "Get InspectedProcesses"
            // Returns the list instance itself, not a copy; LoadFromDatabase replaces every list
            // with a new one, so a reference kept from before a load no longer reaches the loaded
            // entries.
            get
            {
                return m_InspectedProcesses;
            }
            #endregion
        }

        /// <summary>
        /// Gets RegistryModifiers.
        /// </summary>
        public ArrayList RegistryModifiers
        {
            #region "Get RegistryModifiers"
            get
            {
                return m_RegistryModifiers;
            }
            #endregion
        }

        /// <summary>
        /// Gets WindowsHookInstallers.
        /// </summary>
        public ArrayList WindowsHookInstallers
        {
            #region "Get WindowsHookInstallers"
            get
            {
                return m_WindowsHookInstallers;
            }
            #endregion
        }

        /// <summary>
        /// Gets InitiatingProcessList.
        /// </summary>
        public ArrayList InitiatingProcessList
        {
            #region "Get InitiatingProcessList"
            get
            {
                return m_InitiatingProcessList;
            }
            #endregion
        }

        /// <summary>
        /// Gets CanStartAnyList.
        /// </summary>
        public ArrayList CanStartAnyList
        {
            #region "Get CanStartAnyList"
            get
            {
                return m_CanStartAnyList;
            }
            #endregion
        }

        /// <summary>
        /// Gets CanBeStartedByAnyList.
        /// </summary>
        public ArrayList CanBeStartedByAnyList
        {
            #region "Get CanBeStartedByAnyList"
            get
            {
                return m_CanBeStartedByAnyList;
            }
            #endregion
        }

        /// <summary>
        /// Gets CanTerminateAnyList.
        /// </summary>
        public ArrayList CanTerminateAnyList
        {
            #region "Get CanTerminateAnyList"
            get
            {
                return m_CanTerminateAnyList;
            }
            #endregion
        }

        /// <summary>
        /// Gets CanBeTerminatedByAnyList.
        /// </summary>
        public ArrayList CanBeTerminatedByAnyList
        {
            #region "Get CanBeTerminatedByAnyList"
            get
            {
                return m_CanBeTerminatedByAnyList;
            }
            #endregion
        }
        #endregion


        #region "Constructors"
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DatabaseManager()
        {
            // Every load and save goes through the encrypted form of the store.
            m_bEncrypted = true;

            // Lists start empty so the properties never return null and a save before any load
            // writes empty sections.
            m_InspectedProcesses = new ArrayList();
            m_RegistryModifiers = new ArrayList();
            m_WindowsHookInstallers = new ArrayList();

            m_InitiatingProcessList = new ArrayList();
            m_CanStartAnyList = new ArrayList();
            m_CanBeStartedByAnyList = new ArrayList();
            m_CanTerminateAnyList = new ArrayList();
            m_CanBeTerminatedByAnyList = new ArrayList();
        }
        #endregion


        #region "Methods"
        /// <summary>
        /// Builds the serial of the given drive as two hyphen-separated groups of four hex digits.
        /// Example: a serial of 0x1A2B3C4D becomes "1A2B3C4D" through the X8 format, and inserting
        /// a hyphen at index 4 gives "1A2B-3C4D".
        /// </summary>
        private string GetVolumeSerial(string strDriveLetter)
        {
            uint serNum = 0;
            uint maxCompLen = 0;
            StringBuilder VolLabel = new StringBuilder(256); // Label
            uint VolFlags = 0;
            StringBuilder FS = new StringBuilder(256); // File System Name
            // The bare letter is turned into a root path such as "C:\" because the API takes a
            // root directory, not a letter.
            strDriveLetter += ":\\"; // fix up the passed-in drive letter for the API call

            // The return value is not checked; if the call leaves serNum at 0, the result is
            // "0000-0000".
            GetVolumeInformation(
                strDriveLetter, VolLabel,
                (uint)VolLabel.Capacity,
                ref serNum,
                ref maxCompLen,
                ref VolFlags,
                FS,
                (uint)FS.Capacity);

            // format the drive serial number
            string strVolumeSerial = string.Format("{0:X8}", serNum);
            // X8 always yields exactly eight digits, so index 4 is always the middle of the
            // string.
            strVolumeSerial = strVolumeSerial.Insert(4, "-").Trim();

            string res = strVolumeSerial;
            return res;
        }


        /// <summary>
        /// Load database from the xml file with the clear name of database.
        /// </summary>
        /// <returns>true when success, false for failure.</returns>
        public bool LoadFromDatabase()
        {
            // The buffer starts at 128000 characters and doubles after each failed attempt that
            // reports a larger need. Example: a store needing 300000 fails at 128000, fails again
            // at 256000, and succeeds at 512000.
            bool bRet = false;
            int nBufferSize = 128000;
            int nRetSizeForReadAction = 0;
            StringBuilder strContents;
            do
            {
                strContents = new StringBuilder(nBufferSize);
                // Reset to the current capacity before every call because Load overwrites it with
                // the size it requires.
                nRetSizeForReadAction = nBufferSize;
                bRet = Load(m_bEncrypted, strContents, ref nRetSizeForReadAction);
                if (bRet)
                    break;

                // Stops retrying when no size is reported or the buffer was already large enough,
                // so a failure unrelated to size ends the loop instead of doubling forever.
                if (nRetSizeForReadAction <= 0 || nBufferSize >= nRetSizeForReadAction)
                    break;
                nBufferSize *= 2;

            } while (!bRet);

            // The lists are replaced before the result is checked, so a failed load leaves every
            // list empty and drops whatever the editor held before.
            m_InspectedProcesses = new ArrayList();
            m_RegistryModifiers = new ArrayList();
            m_WindowsHookInstallers = new ArrayList();

            m_InitiatingProcessList = new ArrayList();
            m_CanStartAnyList = new ArrayList();
            m_CanBeStartedByAnyList = new ArrayList();
            m_CanTerminateAnyList = new ArrayList();
            m_CanBeTerminatedByAnyList = new ArrayList();

            // Parse the XML contents.
            if (bRet)
            {
                string strData = string.Empty;

				// Every section uses the same loop: strData keeps the text given to Deserialize
				// and strXml receives what follows the consumed entry. The loop ends on a null
				// entry, on a call that consumed nothing (strData equals strXml), or when no text
				// is left; the no-progress test keeps leftover text that yields no entry from
				// looping forever.
				CInspectedProcessMarshaller inspectedProcessMarshaller = new CInspectedProcessMarshaller();
				// Unlike the other sections, inspected processes are read from the whole document
				// rather than from text cut out between a section tag.
				string strXml = strContents.ToString();
				do
				{
					strData = strXml;
                    CInspectedProcess process = (CInspectedProcess)inspectedProcessMarshaller.Deserialize(strData, ref strXml);
					if (process == null)
						break;
					m_InspectedProcesses.Add(process);
				} while (strData != strXml && strXml != string.Empty);

				// One marshaller instance serves both the RegistryModifiers and
				// WindowsHookInstallers sections, since both hold the same entry type.
				SuspiciousApplicationMarshaller suspiciousApplicationMarshaller = new SuspiciousApplicationMarshaller();
				// Each section is cut from the full text afresh, so the sections may appear in any
				// order in the store.
				XmlUtil.ExtractValueBetweenTags(strContents.ToString(), "RegistryModifiers", out strData);
				strXml = strData;
				do
				{
					strData = strXml;
                    SuspiciousApplication process = (SuspiciousApplication)suspiciousApplicationMarshaller.Deserialize(strData, ref strXml);
					if (process == null)
						break;
					m_RegistryModifiers.Add(process);
				} while (strData != strXml && strXml != string.Empty);

				XmlUtil.ExtractValueBetweenTags(strContents.ToString(), "WindowsHookInstallers", out strData);
				strXml = strData;
				do
				{
					strData = strXml;
					SuspiciousApplication process = (SuspiciousApplication)suspiciousApplicationMarshaller.Deserialize(strData, ref strXml);
					if (process == null)
						break;
					m_WindowsHookInstallers.Add(process);
				} while (strData != strXml && strXml != string.Empty);

				InitiatingProcessMarshaller initiatingProcessMarshaller = new InitiatingProcessMarshaller();
				XmlUtil.ExtractValueBetweenTags(strContents.ToString(), "InitiatingProcessList", out strData);
				strXml = strData;
				do
				{
					strData = strXml;
                    InitiatingProcess process = (InitiatingProcess)initiatingProcessMarshaller.Deserialize(strData, ref strXml);
					if (process == null)
						break;
					m_InitiatingProcessList.Add(process);
				} while (strData != strXml && strXml != string.Empty);

				// Each of the four global action sections has its own marshaller, which looks for
				// its own element name inside the extracted section text.
				CanStartAnyMarshaller canStartAnyMarshaller = new CanStartAnyMarshaller();
				XmlUtil.ExtractValueBetweenTags(strContents.ToString(), "CanStartAnyList", out strData);
				strXml = strData;
				do
				{
					strData = strXml;
                    CanStartAny process = (CanStartAny)canStartAnyMarshaller.Deserialize(strData, ref strXml);
					if (process == null)
						break;
					m_CanStartAnyList.Add(process);
				} while (strData != strXml && strXml != string.Empty);

				CanBeStartedByAnyMarshaller canBeStartedByAnyMarshaller = new CanBeStartedByAnyMarshaller();
				XmlUtil.ExtractValueBetweenTags(strContents.ToString(), "CanBeStartedByAnyList", out strData);
				strXml = strData;
				do
				{
					strData = strXml;
                    CanBeStartedByAny process = (CanBeStartedByAny)canBeStartedByAnyMarshaller.Deserialize(strData, ref strXml);
					if (process == null)
						break;
					m_CanBeStartedByAnyList.Add(process);
				} while (strData != strXml && strXml != string.Empty);

				CanTerminateAnyMarshaller canTerminateAnyMarshaller = new CanTerminateAnyMarshaller();
				XmlUtil.ExtractValueBetweenTags(strContents.ToString(), "CanTerminateAnyList", out strData);
				strXml = strData;
				do
				{
					strData = strXml;
                    CanTerminateAny process = (CanTerminateAny)canTerminateAnyMarshaller.Deserialize(strData, ref strXml);
					if (process == null)
						break;
					m_CanTerminateAnyList.Add(process);
				} while (strData != strXml && strXml != string.Empty);

				CanBeTerminatedByAnyMarshaller canBeTerminatedByAnyMarshaller = new CanBeTerminatedByAnyMarshaller();
				XmlUtil.ExtractValueBetweenTags(strContents.ToString(), "CanBeTerminatedByAnyList", out strData);
				strXml = strData;
				do
				{
					strData = strXml;
                    CanBeTerminatedByAny process = (CanBeTerminatedByAny)canBeTerminatedByAnyMarshaller.Deserialize(strData, ref strXml);
					if (process == null)
						break;
					m_CanBeTerminatedByAnyList.Add(process);
				} while (strData != strXml && strXml != string.Empty);
            }

            // True only when the native library returned the text; parsing does not affect it, so
            // a store with unreadable entries still reports success with partial lists.
            return bRet;
        }

        /// <summary>
        /// Save database to the xml file with the clear name of database.
        /// </summary>
        /// <returns>true when success, false for failure.</returns>
        public bool SaveToDatabase()
        {
            // The section tag names and their order mirror those LoadFromDatabase extracts;
            // renaming one here without changing the load side leaves that section empty after the
            // next load.
            bool bRet = false;
            // Section tags carry one tab and entries two, so nIndent is 2 to nest entries one
            // level inside their section.
            int nIndent = 2; // indent inside the list tags.
            string strNewLine = "\r\n";
            string strContents = XmlUtil.GetStartTag("root") + strNewLine;

            CInspectedProcessMarshaller inspectedProcessMarshaller = new CInspectedProcessMarshaller();
            strContents += "\t" + XmlUtil.GetStartTag("InspectedProcesses") + strNewLine;
            // Each foreach casts its elements, so a list holding an entry of another type throws
            // here before anything reaches the store.
            foreach (CInspectedProcess process in m_InspectedProcesses)
			{
				strContents += inspectedProcessMarshaller.Serialize(process, nIndent);
			}
            strContents += "\t" + XmlUtil.GetEndTag("InspectedProcesses") + strNewLine;

            SuspiciousApplicationMarshaller suspiciousApplicationMarshaller = new SuspiciousApplicationMarshaller();
            strContents += "\t" + XmlUtil.GetStartTag("RegistryModifiers") + strNewLine;
			foreach (SuspiciousApplication process in m_RegistryModifiers)
			{
				strContents += suspiciousApplicationMarshaller.Serialize(process, nIndent);
			}
            strContents += "\t" + XmlUtil.GetEndTag("RegistryModifiers") + strNewLine;
            strContents += "\t" + XmlUtil.GetStartTag("WindowsHookInstallers") + strNewLine;
			foreach (SuspiciousApplication process in m_WindowsHookInstallers)
			{
				strContents += suspiciousApplicationMarshaller.Serialize(process, nIndent);
			}
            strContents += "\t" + XmlUtil.GetEndTag("WindowsHookInstallers") + strNewLine;

            InitiatingProcessMarshaller initiatingProcessMarshaller = new InitiatingProcessMarshaller();
            strContents += "\t" + XmlUtil.GetStartTag("InitiatingProcessList") + strNewLine;
            foreach (InitiatingProcess process in m_InitiatingProcessList)
			{
				strContents += initiatingProcessMarshaller.Serialize(process, nIndent);
			}
            strContents += "\t" + XmlUtil.GetEndTag("InitiatingProcessList") + strNewLine;

            CanStartAnyMarshaller canStartAnyMarshaller = new CanStartAnyMarshaller();
            strContents += "\t" + XmlUtil.GetStartTag("CanStartAnyList") + strNewLine;
            foreach (GlobalActionProcess process in m_CanStartAnyList)
			{
				strContents += canStartAnyMarshaller.Serialize(process, nIndent);
			}
            strContents += "\t" + XmlUtil.GetEndTag("CanStartAnyList") + strNewLine;

            CanBeStartedByAnyMarshaller canBeStartedByAnyMarshaller = new CanBeStartedByAnyMarshaller();
            strContents += "\t" + XmlUtil.GetStartTag("CanBeStartedByAnyList") + strNewLine;
            foreach (GlobalActionProcess process in m_CanBeStartedByAnyList)
			{
				strContents += canBeStartedByAnyMarshaller.Serialize(process, nIndent);
			}
            strContents += "\t" + XmlUtil.GetEndTag("CanBeStartedByAnyList") + strNewLine;

            CanTerminateAnyMarshaller canTerminateAnyMarshaller = new CanTerminateAnyMarshaller();
            strContents += "\t" + XmlUtil.GetStartTag("CanTerminateAnyList") + strNewLine;
            foreach (GlobalActionProcess process in m_CanTerminateAnyList)
			{
				strContents += canTerminateAnyMarshaller.Serialize(process, nIndent);
			}
            strContents += "\t" + XmlUtil.GetEndTag("CanTerminateAnyList") + strNewLine;

            CanBeTerminatedByAnyMarshaller canBeTerminatedByAnyMarshaller = new CanBeTerminatedByAnyMarshaller();
            strContents += "\t" + XmlUtil.GetStartTag("CanBeTerminatedByAnyList") + strNewLine;
            foreach (GlobalActionProcess process in m_CanBeTerminatedByAnyList)
			{
				strContents += canBeTerminatedByAnyMarshaller.Serialize(process, nIndent);
			}
            strContents += "\t" + XmlUtil.GetEndTag("CanBeTerminatedByAnyList") + strNewLine;

            // The machine identifier is the volume serial of drive C; LoadFromDatabase does not
            // read this element back.
            strContents += "\t" + XmlUtil.GetStartTag("MachineIdentifier");
            strContents += GetVolumeSerial("C");
            strContents += XmlUtil.GetEndTag("MachineIdentifier") + strNewLine;

            strContents += XmlUtil.GetEndTag("root") + strNewLine;
            // The whole document is handed over in one call, so nothing reaches the store until
            // every section has been built.
            Save(m_bEncrypted, strContents);
            // The native Save reports no failure; reaching here means the store was handed over.
            bRet = true;

            return bRet;
        }

        #endregion

    }
    #endregion

}
