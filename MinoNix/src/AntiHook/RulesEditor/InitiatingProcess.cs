/*
 * Keeps, for one initiating process, a sorted map of child entries keyed by each entry's Get_Key
 * string, and reads and writes that map as a ProcessCreatedTerminatedList element. Load feeds the
 * list's text through ProcessCreatedTerminatedMarshaller one entry at a time and adds each result;
 * Save walks the keys in sorted order and serializes each entry one level deeper. Lookups and
 * removals build keys as the operation's integer value, a colon and the process name.
 */
using System.Collections;
using System.Text;

namespace MinoNix.AntiHook.RulesEditor
{
	public class ProcessCreatedTerminatedMap : SortedList
	{
		/// <summary>
		/// The comparer makes keys case-insensitive, so "1:Notepad.exe" and "1:notepad.exe" are the
		/// same key, and Keys come back sorted that way.
		/// </summary>
		public ProcessCreatedTerminatedMap() : base(new CaseInsensitiveComparer())
		{
		}
		
		public void Add(ProcessBase pObject)
		{
			string processKey = pObject.Get_Key();
			// SortedList.Add throws ArgumentException when the key already exists, so a second
			// entry with an equal key fails rather than replacing the first.
			base.Add(processKey, pObject);
		}

		public bool Remove(ProcessBase pObject)
		{
			bool retVal;
			string processKey = pObject.Get_Key();		
			// Existence is checked first because SortedList.Remove gives no result and does
			// nothing for a missing key.
			retVal = this.ContainsKey(processKey);
			Remove(processKey);

			return(retVal); 
		}

		public ProcessBase GetProcessByName(string processName)
		{
			// The indexer returns null for a key not in the list, so an unknown name yields null
			// instead of throwing.
			return(this[processName] as ProcessBase);
		}

		public ProcessBase GetProcessByName(
			ProcessCreatedTerminatedType operation, string processName)
		{
			// An operation whose integer value is 1 with name "calc.exe" gives the key
			// "1:calc.exe".
			string processKey = string.Format("{0}:{1}",(int)operation, processName);
			return(this[processKey] as ProcessBase);
		}
	}

	public abstract class ProcessBase : XmlFileModule
	{
		/// <summary>
		/// Supplies the key under which ProcessCreatedTerminatedMap stores this entry.
		/// </summary>
		public abstract string Get_Key();

		public ProcessBase(string pathAndName) : base(pathAndName)
		{	
		}
	}

	public class InitiatingProcess : ProcessBase
	{
		private ProcessCreatedTerminatedMap m_ProcessCreatedTerminatedMap;

		public InitiatingProcess(string pathAndName) : base(pathAndName)
		{
			m_ProcessCreatedTerminatedMap = new ProcessCreatedTerminatedMap();
		}

		public override string Get_Key()
		{
			// The full module path, without command-line parameters, serves as the key.
			return(this.FullModuleName);
		}

		public ProcessCreatedTerminatedMap ProcessCreatedTerminatedMap
		{
			get { return(m_ProcessCreatedTerminatedMap); }
		}

		public void Load(string xml)
		{
			// extract ProcessCreatedTerminated XML objects from the XML
			ProcessCreatedTerminatedMarshaller marshaller = new ProcessCreatedTerminatedMarshaller();
			string processesBeingCreatedXml = string.Empty;
			if (XmlUtil.ExtractValueBetweenTags(xml, "ProcessCreatedTerminatedList", out processesBeingCreatedXml))
			{
				if (processesBeingCreatedXml != string.Empty)
				{
					string tempXml = processesBeingCreatedXml;
					string oldTempXml = string.Empty;
					// Stops on empty text, on text a Deserialize call left unchanged, or on a null
					// result.
					while (tempXml != string.Empty && tempXml != oldTempXml)
					{
						oldTempXml = tempXml;
						ProcessCreatedTerminated processCreatedTerminated = 
							(ProcessCreatedTerminated)(marshaller.Deserialize(tempXml, ref tempXml));
						if (processCreatedTerminated == null)
						{
							break;
						}
						this.AddCreatedTerminated(processCreatedTerminated);
					}
				}
			}
		}

		public string Save(int indent)
		{
			ProcessCreatedTerminated processBeingCreated;
			StringBuilder processesBeingCreatedXml = new StringBuilder();
			const string newline = "\r\n";
			
			string tabs = "";
			for (int i = 0; i < indent; i++)
			{
				tabs += "\t";
			}

			processesBeingCreatedXml.Append(tabs + 
				XmlUtil.GetStartTag("ProcessCreatedTerminatedList") + newline);

			// loop for process being created
			ProcessCreatedTerminatedMarshaller processCreatedTerminatedMarshaller = new ProcessCreatedTerminatedMarshaller();

			foreach (string processKey in m_ProcessCreatedTerminatedMap.Keys)
			{
				processBeingCreated = m_ProcessCreatedTerminatedMap[processKey] as ProcessCreatedTerminated;
				processesBeingCreatedXml.Append(processCreatedTerminatedMarshaller.Serialize(processBeingCreated, indent + 1));
			}

			processesBeingCreatedXml.Append(tabs + 
				XmlUtil.GetEndTag("ProcessCreatedTerminatedList") + newline);
			
			return(processesBeingCreatedXml.ToString());
		}

		public ProcessCreatedTerminated Get_CreatedTerminated(
			ProcessCreatedTerminatedType operation, string processName)
		{
			string processKey = string.Format("{0}:{1}",(int)operation, processName);
			ProcessCreatedTerminated processCreatedTerminated = 
				m_ProcessCreatedTerminatedMap[processKey] as ProcessCreatedTerminated;

			return(processCreatedTerminated);
		}

		public void RemoveCreatedTerminated(
			ProcessCreatedTerminatedType operation, string processName)
		{
			string processKey = string.Format("{0}:{1}",(int)operation, processName);

			// Removing a key that is absent leaves the map unchanged without error.
			m_ProcessCreatedTerminatedMap.Remove(processKey);
		}
				
		public void AddCreatedTerminated(ProcessBase processCreatedTerminated)
		{
			m_ProcessCreatedTerminatedMap.Add(processCreatedTerminated);
		}
	}
}
