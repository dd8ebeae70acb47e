/*
 * Models a process rule entry that, beyond the module fields it inherits, owns two lists: modules
 * it loads and processes it acts on. Entries are appended in order with no check for duplicates,
 * and the name lookups compare trimmed, lower-cased paths and return the first match or null.
 */
using System;
using System.Collections;

namespace MinoNix.AntiHook.RulesEditor
{
	internal class CInspectedProcess : CInspectedModule
	{
		/// <summary>
		/// Holds CInspectedModule items; CInspectedProcessMarshaller casts each element back to
		/// that type when saving.
		/// </summary>
		private ArrayList m_InspectedModules;
		private ArrayList m_AttackedProcesses;

		public CInspectedProcess(string pathAndName) : base(pathAndName)
		{
			m_InspectedModules = new ArrayList();
			m_AttackedProcesses = new ArrayList();
		}

		public override XmlEntityType XmlEntityType
		{
			get { return(XmlEntityType.ProcessHost); }
		}

		public ArrayList InspectedModules
		{
			get { return(m_InspectedModules); }
		}

		public ArrayList AttackedProcesses
		{
			get { return(m_AttackedProcesses); }
		}

		private CInspectedModule GetModuleByName(string pszModuleName)
		{
			CInspectedModule foundModule = null;

			foreach (CInspectedModule module in m_InspectedModules)
			{
				// For example " C:\App.DLL " matches "c:\app.dll", since both sides are trimmed
				// and lower-cased before the compare.
				if (module.PathAndName.Trim().ToLower() == pszModuleName.Trim().ToLower())
				{
					foundModule = module;
					break;
				}			
			}

			return(foundModule);
		}

		private CAttackedProcess GetAttackedProcessByName(string pszProcessName)
		{
			CAttackedProcess foundProcess = null;

			foreach (CAttackedProcess process in m_AttackedProcesses)
			{
				if (process.PathAndName.Trim().ToLower() == pszProcessName.Trim().ToLower())
				{
					foundProcess = process;
					break;
				}			
			}

			return(foundProcess);
		}

		public void AddModule(CInspectedModule module)
		{
			m_InspectedModules.Add(module);
		}

		public void AddProcess(CAttackedProcess process)
		{
			m_AttackedProcesses.Add(process);		
		}

		public override object Clone()
		{
			// The copy's two lists are the empty ones its constructor makes.
			CInspectedProcess entry = new CInspectedProcess(this.PathAndName);
			entry.EntryEnabled = this.EntryEnabled;
			entry.FileDesc = this.FileDesc;
			entry.FileVersion = this.FileVersion;
			entry.Checksum = this.Checksum;
			entry.CanLoadIt = this.CanLoadIt;
			entry.ApplyToAll = this.ApplyToAll;
			return(entry);
		}
	}
}
