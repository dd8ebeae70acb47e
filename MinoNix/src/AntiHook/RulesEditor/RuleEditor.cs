/*
 * Keeps one shared set of rule lists, one per entity type, and fills them from the collections
 * held by a DatabaseManager. LoadFromDatabase empties everything, lets the manager load, then
 * turns each record into a rule entry with a running id. The records are inspected modules,
 * attacked processes, registry modifiers, hook installers, created or terminated processes and
 * any-process actions. Lookups by id or by entry scan every list. Remove and ApplyToAllFor take a
 * rule entry and find or change the matching record in the manager's collections, and
 * SaveToDatabase hands the result back to the manager.
 */
using System;
using System.Collections;

namespace MinoNix.AntiHook.RulesEditor
{
    public class RuleEditor
    {
        /// <summary>
        /// The constructor is private, so this field holds the only object and every caller shares
        /// the same lists and manager.
        /// </summary>
        public static readonly RuleEditor Instance = new RuleEditor();
        /// <summary>
        /// Maps each registered XmlEntityType key to its RuleEntryList. It is keyed once in the
        /// constructor; later code only clears and refills the lists.
        /// </summary>
        private Hashtable m_htXmlEntityTypeToRules;
        private DatabaseManager m_dbmgr;

        private RuleEditor()
        {
            m_dbmgr = new DatabaseManager();
            m_htXmlEntityTypeToRules = new Hashtable();

            // Ten keys are registered. LoadAtStartup and LaunchedAndTerminatedProcesses are
            // combined flag values, so lookups must use those combined values and not
            // AppInitDLLIsBeingInstalled or LaunchedProcess.
            m_htXmlEntityTypeToRules.Add(XmlEntityType.DllBeingLoaded, new RuleEntryList(XmlEntityType.DllBeingLoaded));
            m_htXmlEntityTypeToRules.Add(XmlEntityType.ProcessBeingModified, new RuleEntryList(XmlEntityType.ProcessBeingModified));
            m_htXmlEntityTypeToRules.Add(XmlEntityType.LoadAtStartup, new RuleEntryList(XmlEntityType.LoadAtStartup));
            m_htXmlEntityTypeToRules.Add(XmlEntityType.DriverIsBeingInstalled, new RuleEntryList(XmlEntityType.DriverIsBeingInstalled));
            m_htXmlEntityTypeToRules.Add(XmlEntityType.WindowsHook, new RuleEntryList(XmlEntityType.WindowsHook));
            m_htXmlEntityTypeToRules.Add(XmlEntityType.LaunchedAndTerminatedProcesses, new RuleEntryList(XmlEntityType.LaunchedAndTerminatedProcesses));
            m_htXmlEntityTypeToRules.Add(XmlEntityType.CanStartAny, new RuleEntryList(XmlEntityType.CanStartAny));
            m_htXmlEntityTypeToRules.Add(XmlEntityType.CanBeStartedByAny, new RuleEntryList(XmlEntityType.CanBeStartedByAny));
            m_htXmlEntityTypeToRules.Add(XmlEntityType.CanTerminateAny, new RuleEntryList(XmlEntityType.CanTerminateAny));
            m_htXmlEntityTypeToRules.Add(XmlEntityType.CanBeTerminatedByAny, new RuleEntryList(XmlEntityType.CanBeTerminatedByAny));
        }

        /// <summary>
        /// Returns null for a type with no registered list, such as ProcessHost or
        /// AppInitDLLIsBeingInstalled, because the Hashtable indexer yields null for a missing key.
        /// </summary>
        public RuleEntryList GetRuleEntryListByType(XmlEntityType xmlEntityType)
        {
            return m_htXmlEntityTypeToRules[xmlEntityType] as RuleEntryList;
        }

        /// <summary>
        /// Matches by Id rather than by reference, so another object carrying the same Id still
        /// finds the list. Returns null when no list holds that Id.
        /// </summary>
        public RuleEntryList GetRuleEntryListByObject(RuleEntry ruleEntry)
        {
            RuleEntryList ruleEntryList = null;

            foreach (XmlEntityType xet in m_htXmlEntityTypeToRules.Keys)
            {
                RuleEntryList list = m_htXmlEntityTypeToRules[xet] as RuleEntryList;

                foreach (RuleEntry inner_ruleEntry in list)
                {
                    if (inner_ruleEntry.Id == ruleEntry.Id)
                    {
                        ruleEntryList = list;
                        // This break leaves only the inner loop; the check after it ends the outer
                        // search.
                        break;
                    }
                }

                if (ruleEntryList != null)
                    break;
            }

            return ruleEntryList;
        }

        /// <summary>
        /// Returns the first entry with the given Id in Hashtable key order, which is unspecified.
        /// Ids stay unique within one load, so the order only matters if lists hold entries from
        /// elsewhere. Both results are null when nothing matches.
        /// </summary>
        public RuleEntry GetRuleEntryById(int id, out RuleEntryList ruleEntryList)
        {
            RuleEntry ruleEntry = null;
            ruleEntryList = null;

            foreach (XmlEntityType xet in m_htXmlEntityTypeToRules.Keys)
            {
                RuleEntryList list = m_htXmlEntityTypeToRules[xet] as RuleEntryList;

                foreach (RuleEntry inner_ruleEntry in list)
                {
                    if (inner_ruleEntry.Id == id)
                    {
                        ruleEntry = inner_ruleEntry;
                        ruleEntryList = list;
                        break;
                    }
                }

                if (ruleEntry != null)
                    break;
            }

            return ruleEntry;
        }

        public void LoadFromDatabase()
        {
            // Duplicate filters keyed by a "host:target" string, so one pair yields one rule even
            // if the manager lists it several times.
            Hashtable tblDllBeingLoaded = new Hashtable();
            Hashtable tblModificationBeingDone = new Hashtable();

            // Clear also empties the manager's collections, so it has to run before the manager
            // loads; calling it after the load would leave the loops below nothing to read.
            Clear();
            m_dbmgr.LoadFromDatabase();
            // A single counter feeds the id of every entry of every kind. For example, two module
            // rules and one attacked-process rule take ids 0, 1 and 2, and the first registry rule
            // then gets 3.
            int cnt = 0;

            RuleEntryList UseCasesDllBeingLoaded = m_htXmlEntityTypeToRules[XmlEntityType.DllBeingLoaded] as RuleEntryList;
            RuleEntryList UseCasesModificationBeingDone = m_htXmlEntityTypeToRules[XmlEntityType.ProcessBeingModified] as RuleEntryList;
            RuleEntryList UseCasesLoadAtStartup = m_htXmlEntityTypeToRules[XmlEntityType.LoadAtStartup] as RuleEntryList;
            RuleEntryList UseCasesDriverIsBeingInstalled = m_htXmlEntityTypeToRules[XmlEntityType.DriverIsBeingInstalled] as RuleEntryList;
            RuleEntryList UseCasesWindowsHook = m_htXmlEntityTypeToRules[XmlEntityType.WindowsHook] as RuleEntryList;
            RuleEntryList UseCasesProcessCreatedTerminated = m_htXmlEntityTypeToRules[XmlEntityType.LaunchedAndTerminatedProcesses] as RuleEntryList;
            RuleEntryList UseCasesCanStartAny = m_htXmlEntityTypeToRules[XmlEntityType.CanStartAny] as RuleEntryList;
            RuleEntryList UseCasesCanBeStartedByAny = m_htXmlEntityTypeToRules[XmlEntityType.CanBeStartedByAny] as RuleEntryList;
            RuleEntryList UseCasesCanTerminateAny = m_htXmlEntityTypeToRules[XmlEntityType.CanTerminateAny] as RuleEntryList;
            RuleEntryList UseCasesCanBeTerminatedByAny = m_htXmlEntityTypeToRules[XmlEntityType.CanBeTerminatedByAny] as RuleEntryList;

            // InspectedProcess
            foreach (CInspectedProcess inspProc in m_dbmgr.InspectedProcesses)
            {
                // InspectedModules
                foreach (CInspectedModule InspModule in inspProc.InspectedModules)
                {
                    // For example "c:\a.exe:c:\b.dll". Hashtable compares string keys
                    // case-sensitively, so the same pair spelled in other letter case is not
                    // filtered.
                    string moduleKey = string.Format("{0}:{1}", inspProc.FullModuleName, InspModule.FullModuleName);
                    if (!tblDllBeingLoaded.ContainsKey(moduleKey))
                    {
                        tblDllBeingLoaded.Add(moduleKey, moduleKey);

                        RuleEntryDllBeingLoaded ruleEntry = new RuleEntryDllBeingLoaded(UseCasesDllBeingLoaded, cnt, inspProc, InspModule);
                        UseCasesDllBeingLoaded.Add(ruleEntry);
                        // The counter grows only when an entry is really added, so skipped
                        // duplicates leave no gaps in the ids.
                        ++cnt;
                    }
                }

                // AttackedProcesses
                foreach (CAttackedProcess AtkProcs in inspProc.AttackedProcesses)
                {
                    string processKey = string.Format("{0}:{1}", inspProc.FullModuleName, AtkProcs.FullModuleName);
                    if (!tblModificationBeingDone.ContainsKey(processKey))
                    {
                        tblModificationBeingDone.Add(processKey, processKey);
                        RuleEntryProcessBeingModified ruleEntry = new RuleEntryProcessBeingModified(UseCasesModificationBeingDone, cnt, inspProc, AtkProcs);
                        UseCasesModificationBeingDone.Add(ruleEntry);
                        ++cnt;
                    }
                }
            }

            // SuspiciousApplication
            {
                // Registry records become LoadAtStartup rules unless they install a driver.
                XmlEntityType xmlEntityType = XmlEntityType.Unknown;
                foreach (SuspiciousApplication regMod in m_dbmgr.RegistryModifiers)
                {
                    switch (regMod.XmlEntityType)
                    {
                        case XmlEntityType.DriverIsBeingInstalled:
                            xmlEntityType = XmlEntityType.DriverIsBeingInstalled;
                            break;

                        // Both AppInit and load-at-startup installs map to the combined
                        // LoadAtStartup value, the key their list is stored under.
                        case XmlEntityType.AppInitDLLIsBeingInstalled:
                            xmlEntityType = XmlEntityType.LoadAtStartup;
                            break;

                        case XmlEntityType.LoadAtStartupAppIsBeingInstalled:
                            xmlEntityType = XmlEntityType.LoadAtStartup;
                            break;
                    }

                    RegistryTarget regTarg = new RegistryTarget(regMod.AdditionalInfo, xmlEntityType);
                    RuleEntryRegistryModification ruleEntry = new RuleEntryRegistryModification(UseCasesLoadAtStartup, cnt, regMod, regTarg);

                    // The list is chosen from the record's own type: DriverIsBeingInstalled
                    // records go to the driver list, and all other types go to the LoadAtStartup
                    // list.
                    if (regMod.XmlEntityType != XmlEntityType.DriverIsBeingInstalled)
                        UseCasesLoadAtStartup.Add(ruleEntry);
                    else
                        UseCasesDriverIsBeingInstalled.Add(ruleEntry);

                    ++cnt;
                }

                foreach (SuspiciousApplication winHook in m_dbmgr.WindowsHookInstallers)
                {
                    // The hook target is built from the record's ActionText and AdditionalInfo;
                    // Remove later matches hook installers on those same two fields.
                    WindowsHookTarget winHookTarg = new WindowsHookTarget(winHook.ActionText, winHook.AdditionalInfo);
                    RuleEntryWindowsHook ruleEntry = new RuleEntryWindowsHook(UseCasesWindowsHook, cnt, winHook, winHookTarg);
                    UseCasesWindowsHook.Add(ruleEntry);
                    ++cnt;
                }
            }

            // ProcessCreatedTerminated
            foreach (InitiatingProcess initProc in m_dbmgr.InitiatingProcessList)
            {
                // Each key of an initiating process's map gives its own rule, so one process can
                // own several created or terminated entries.
                foreach (string key in initProc.ProcessCreatedTerminatedMap.Keys)
                {
                    ProcessCreatedTerminated procCT = initProc.ProcessCreatedTerminatedMap[key] as ProcessCreatedTerminated;
                    RuleEntryCreatedTerminated ruleEntry = new RuleEntryCreatedTerminated(UseCasesProcessCreatedTerminated, cnt, initProc, procCT);
                    UseCasesProcessCreatedTerminated.Add(ruleEntry);
                    ++cnt;
                }
            }

            // Action by any process
            {
                foreach (CanStartAny csa in m_dbmgr.CanStartAnyList)
                {
                    // Any-process rules get a null target; for them the record itself, passed as
                    // host, is what Remove compares.
                    RuleEntryCanStartAny ruleEntry = new RuleEntryCanStartAny(UseCasesCanStartAny, cnt, csa, null);
                    UseCasesCanStartAny.Add(ruleEntry);
                    ++cnt;
                }

                foreach (CanBeStartedByAny csba in m_dbmgr.CanBeStartedByAnyList)
                {
                    RuleEntryCanBeStartedByAny ruleEntry = new RuleEntryCanBeStartedByAny(UseCasesCanBeStartedByAny, cnt, csba, null);
                    UseCasesCanBeStartedByAny.Add(ruleEntry);
                    ++cnt;
                }

                foreach (CanTerminateAny cta in m_dbmgr.CanTerminateAnyList)
                {
                    RuleEntryCanTerminateAny ruleEntry = new RuleEntryCanTerminateAny(UseCasesCanTerminateAny, cnt, cta, null);
                    UseCasesCanTerminateAny.Add(ruleEntry);
                    ++cnt;
                }

                foreach (CanBeTerminatedByAny ctba in m_dbmgr.CanBeTerminatedByAnyList)
                {
                    RuleEntryCanBeTerminatedByAny ruleEntry = new RuleEntryCanBeTerminatedByAny(UseCasesCanBeTerminatedByAny, cnt, ctba, null);
                    UseCasesCanBeTerminatedByAny.Add(ruleEntry);
                    ++cnt;
                }
            }
        }

        /// <summary>
        /// Empties the lists but keeps every key, so lookups by type still return a list, now
        /// empty.
        /// </summary>
        private void ClearAllRuleEntryContainers()
        {
            foreach (XmlEntityType xe in m_htXmlEntityTypeToRules.Keys)
            {
                RuleEntryList l = m_htXmlEntityTypeToRules[xe] as RuleEntryList;
                l.Clear();
            }
        }

        /// <summary>
        /// Resets both sides: the rule lists and all eight of the manager's collections that
        /// LoadFromDatabase reads.
        /// </summary>
        public void Clear()
        {
            ClearAllRuleEntryContainers();

            m_dbmgr.InspectedProcesses.Clear();
            m_dbmgr.RegistryModifiers.Clear();
            m_dbmgr.WindowsHookInstallers.Clear();
            m_dbmgr.InitiatingProcessList.Clear();

            m_dbmgr.CanStartAnyList.Clear();
            m_dbmgr.CanBeStartedByAnyList.Clear();
            m_dbmgr.CanTerminateAnyList.Clear();
            m_dbmgr.CanBeTerminatedByAnyList.Clear();
        }

        public bool SaveToDatabase()
        {
            return m_dbmgr.SaveToDatabase();
        }

        /// <summary>
        /// Deletes the record behind a rule from the manager's collections. If
        /// bRemoveFromRuleEntryList is true, the rule also leaves its list; with false, the caller
        /// keeps the list entry and only the backing record goes.
        /// </summary>
        public void Remove(RuleEntry ruleEntry, bool bRemoveFromRuleEntryList)
        {
            RuleEntryList list;
            // The lookup is by Id. When bRemoveFromRuleEntryList is true, the Id must be in some
            // list, or list is null at the next step.
            RuleEntry rEntry = GetRuleEntryById(ruleEntry.Id, out list);

            if (bRemoveFromRuleEntryList)
                list.Remove(rEntry);

            if ((ruleEntry is RuleEntryDllBeingLoaded) || (ruleEntry is RuleEntryProcessBeingModified))
            {
                bool bFound = false;
                // Both rule kinds share this branch because their target is an XmlFileModule;
                // modules are searched only for a DLL rule, so that a process rule never takes a
                // module of the same path.
                XmlFileModule xfm = ruleEntry.Target as XmlFileModule;

                foreach (CInspectedProcess inspectProc in m_dbmgr.InspectedProcesses)
                {
                    // Paths are compared after ToLower, so matching ignores letter case; the same
                    // holds in every branch below.
                    if (inspectProc.PathAndName.ToLower() != ruleEntry.Host.PathAndName.ToLower())
                        continue;

                    // it's RuleEntryDllBeingLoaded
                    foreach (CInspectedModule inspMod in inspectProc.InspectedModules)
                    {
                        if (ruleEntry is RuleEntryDllBeingLoaded && inspMod.PathAndName.ToLower() == xfm.PathAndName.ToLower())
                        {
                            // Removing changes the collection under its enumerator, so the loop
                            // must end right after the removal.
                            inspectProc.InspectedModules.Remove(inspMod);
                            bFound = true;
                            break;
                        }
                    }

                    if (bFound)
                        break;

                    // it's RuleEntryProcessBeingModified
                    foreach (CAttackedProcess attackedProc in inspectProc.AttackedProcesses)
                    {
                        if (attackedProc.PathAndName.ToLower() == xfm.PathAndName.ToLower())
                        {
                            inspectProc.AttackedProcesses.Remove(attackedProc);
                            bFound = true;
                            break;
                        }
                    }

                    if (bFound)
                        break;
                }
            }
            else if (ruleEntry is RuleEntryRegistryModification)
            {
                // A registry record matches when its path equals the host path and its ActionText
                // equals the name of the host's XmlEntityType. Only the first match is removed.
                foreach (SuspiciousApplication reg in m_dbmgr.RegistryModifiers)
                {
                    if (reg.PathAndName.ToLower() != ruleEntry.Host.PathAndName.ToLower())
                        continue;

                    if (ruleEntry.Host.XmlEntityType.ToString() != reg.ActionText)
                        continue;

                    m_dbmgr.RegistryModifiers.Remove(reg);
                    break;
                }
            }
            else if (ruleEntry is RuleEntryWindowsHook)
            {
                foreach (SuspiciousApplication hookInstaller in m_dbmgr.WindowsHookInstallers)
                {
                    if (hookInstaller.PathAndName.ToLower() != ruleEntry.Host.PathAndName.ToLower())
                        continue;

                    RuleEntryWindowsHook innerRE = ruleEntry as RuleEntryWindowsHook;
                    WindowsHookTarget hook = ruleEntry.Target as WindowsHookTarget;

                    // A hook installer must match on path, hook code and injected module before it
                    // is removed, so other hooks by the same program stay.
                    if (innerRE.HookCode != hookInstaller.ActionText)
                        continue;

                    if (hook.ModuleBeingInjected != hookInstaller.AdditionalInfo)
                        continue;

                    m_dbmgr.WindowsHookInstallers.Remove(hookInstaller);
                    break;
                }
            }
            else if (ruleEntry is RuleEntryCreatedTerminated)
            {
                // Finds the host's initiating process by full module name, then the map item that
                // is the very same object as the rule's target.
                bool bFound = false;
                RuleEntryCreatedTerminated innerRe = ruleEntry as RuleEntryCreatedTerminated;
                ProcessCreatedTerminated cpt = ruleEntry.Target as ProcessCreatedTerminated;

                foreach (InitiatingProcess intProc in m_dbmgr.InitiatingProcessList)
                {
                    if (intProc.FullModuleName.ToLower() != innerRe.Host.FullModuleName.ToLower())
                        continue;

                    foreach (string key in intProc.ProcessCreatedTerminatedMap.Keys)
                    {
                        ProcessCreatedTerminated intCPT = intProc.ProcessCreatedTerminatedMap[key] as ProcessCreatedTerminated;
                        // This is a reference comparison, so only the object that LoadFromDatabase
                        // put into the rule matches, not an equal copy.
                        if (intCPT != cpt)
                            continue;

                        intProc.ProcessCreatedTerminatedMap.Remove(intCPT);
                        bFound = true;
                        break;
                    }

                    if (!bFound)
                        break;

                    // An initiating process left with no created or terminated items is dropped
                    // from the list as well.
                    if (intProc.ProcessCreatedTerminatedMap.Count == 0)
                        m_dbmgr.InitiatingProcessList.Remove(intProc);

                    break;
                }
            }
            else if (ruleEntry is RuleEntrySingle)
            {
                // Any-process rules are matched by reference against the four lists in the order
                // start, started-by, terminate, terminated-by, and the search stops at the first
                // hit.
                bool bFound = false;
                foreach (GlobalActionProcess proc in m_dbmgr.CanStartAnyList)
                {
                    if (ruleEntry.Host == proc)
                    {
                        bFound = true;
                        m_dbmgr.CanStartAnyList.Remove(proc);
                        break;
                    }
                }

                if (!bFound)
                {
                    foreach (GlobalActionProcess proc in m_dbmgr.CanBeStartedByAnyList)
                    {
                        if (ruleEntry.Host == proc)
                        {
                            bFound = true;
                            m_dbmgr.CanBeStartedByAnyList.Remove(proc);
                            break;
                        }
                    }
                }

                if (!bFound)
                {
                    foreach (GlobalActionProcess proc in m_dbmgr.CanTerminateAnyList)
                    {
                        if (ruleEntry.Host == proc)
                        {
                            bFound = true;
                            m_dbmgr.CanTerminateAnyList.Remove(proc);
                            break;
                        }
                    }
                }

                if (!bFound)
                {
                    foreach (GlobalActionProcess proc in m_dbmgr.CanBeTerminatedByAnyList)
                    {
                        if (ruleEntry.Host == proc)
                        {
                            bFound = true;
                            m_dbmgr.CanBeTerminatedByAnyList.Remove(proc);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a module or process rule, disables the entries with the same target path in every
        /// inspected process other than the host, clearing both EntryEnabled and ApplyToAll there.
        /// Other rule kinds are left unchanged.
        /// </summary>
        public void ApplyToAllFor(RuleEntry ruleEntry)
        {
            if ((ruleEntry is RuleEntryDllBeingLoaded) || (ruleEntry is RuleEntryProcessBeingModified))
            {
                XmlFileModule xfm = ruleEntry.Target as XmlFileModule;

                foreach (CInspectedProcess inspectProc in m_dbmgr.InspectedProcesses)
                {
                    // The host's own entries are skipped, so only the copies in other processes
                    // are turned off.
                    bool bFromHostProcess = ruleEntry.Host.PathAndName.ToLower() == inspectProc.PathAndName.ToLower();

                    // it's RuleEntryDllBeingLoaded
                    foreach (CInspectedModule inspMod in inspectProc.InspectedModules)
                    {
                        // Both loops run for either rule kind, and each compares against the rule
                        // target's path.
                        if (!bFromHostProcess && inspMod.PathAndName.ToLower() == xfm.PathAndName.ToLower())
                        {
                            inspMod.EntryEnabled = false;
                            inspMod.ApplyToAll = false;
                        }
                    }

                    // it's RuleEntryProcessBeingModified
                    foreach (CAttackedProcess attackedProc in inspectProc.AttackedProcesses)
                    {
                        if (!bFromHostProcess && attackedProc.PathAndName.ToLower() == xfm.PathAndName.ToLower())
                        {
                            attackedProc.EntryEnabled = false;
                            attackedProc.ApplyToAll = false;
                        }
                    }
                }
            }
        }
    }
}
