/*
 * Writes a CInspectedProcess with its nested module and attacked-process lists as indented XML and
 * reads them back. ObjectDataToXml emits the entry's own fields, then an InspectedModules element
 * and an AttackedProcesses element, each filled by the matching child marshaller's Serialize one
 * level deeper. Deserialize mirrors this: it extracts the CInspectedProcess element, reads its own
 * fields, then walks each list, calling the child marshaller on the shrinking remainder until it
 * returns null or the text is empty or stops changing.
 */
using System.Security;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MinoNix.General.Utils;

namespace MinoNix.AntiHook.RulesEditor
{
	internal class CInspectedProcessMarshaller : XmlObjectMarshaller
	{
		public CInspectedProcessMarshaller()
		{
		}

		/// <summary>
		/// With indent n, field lines and the two list tags get n tabs and each child's wrapper
		/// gets n + 1, because Serialize is given indent + 1; for n = 2 a module's own field lines
		/// end up with four tabs.
		/// </summary>
		protected override string ObjectDataToXml(XmlObject obj, int indent)
		{
			string xmlElement;
			string objAsXml = string.Empty;
			const string newline = "\r\n";
		
			string tabs = "";
			for (int i = 0; i < indent; i++)
			{
				tabs += "\t";
			}
			
			CInspectedProcess cInspectedProcess = (CInspectedProcess)obj;
			xmlElement = XmlUtil.ScopeXmlValue("PathAndName", 
				PathHelper.Instance.ToFormatted(cInspectedProcess.PathAndName));
			objAsXml = tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("EntryEnabled", 
				ConvertUtil.BoolToStr(cInspectedProcess.EntryEnabled));
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("FileDesc", cInspectedProcess.FileDesc);
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("FileVersion", cInspectedProcess.FileVersion);
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("Checksum", cInspectedProcess.Checksum);
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("ApplyToAll", 
				ConvertUtil.BoolToStr(cInspectedProcess.ApplyToAll));
			objAsXml += tabs + xmlElement + newline;


			// The entry's own fields are written before both lists, so in the saved text they come
			// ahead of the same-named tags inside nested entries.
			objAsXml += tabs + XmlUtil.GetStartTag("InspectedModules") + newline;

			// loop for modules
			CInspectedModuleMarshaller moduleMarshaller = new CInspectedModuleMarshaller();
			CInspectedModule module;
			// Modules are written in list order, the order AddModule appended them, which is also
			// the order Deserialize restores.
			for (int i = 0; i < cInspectedProcess.InspectedModules.Count; i++)
			{
				module = cInspectedProcess.InspectedModules[i] as CInspectedModule;
				objAsXml += moduleMarshaller.Serialize(module, indent + 1);
			}

			objAsXml += tabs + XmlUtil.GetEndTag("InspectedModules") + newline;


			objAsXml += tabs + XmlUtil.GetStartTag("AttackedProcesses") + newline;

			// loop for processes
			CAttackedProcessMarshaller processMarshaller = new CAttackedProcessMarshaller();
			CAttackedProcess process;
			for (int i = 0; i < cInspectedProcess.AttackedProcesses.Count; i++)
			{
				process = cInspectedProcess.AttackedProcesses[i] as CAttackedProcess;
				objAsXml += processMarshaller.Serialize(process, indent + 1);
			}

			objAsXml += tabs + XmlUtil.GetEndTag("AttackedProcesses") + newline;

			return (objAsXml);
		}
				
		public override XmlObject Deserialize(string xml, ref string remainingXml)
		{
			CInspectedProcess obj = null;
			remainingXml = xml;

			string unformattedXml = string.Empty;

			// Extract object
			if (XmlUtil.ExtractValueBetweenTags(xml, "CInspectedProcess", out unformattedXml, out remainingXml))
			{
				// invalid xml, stop
				if (unformattedXml == string.Empty)
				{
					// Empty content gives null, so no partial entry is returned.
					return (null);
				}

				// initialize values
				string attrVal = "n/a";

				// create object
				XmlUtil.ExtractValueBetweenTags(unformattedXml, "PathAndName", out attrVal);
				obj = new CInspectedProcess(PathHelper.Instance.FromFormatted(attrVal));
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "EntryEnabled", out attrVal))
				{
					obj.EntryEnabled = ConvertUtil.ParseBool(attrVal);
				}
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "FileDesc", out attrVal))
				{
					obj.FileDesc = attrVal;
				}
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "FileVersion", out attrVal))
				{
					obj.FileVersion = attrVal;
				}
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "Checksum", out attrVal))
				{
					obj.Checksum = attrVal;
				}

				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "ApplyToAll", out attrVal))
				{
					obj.ApplyToAll = ConvertUtil.ParseBool(attrVal);
				}


				// get all modules used by the process
				CInspectedModuleMarshaller moduleMarshaller = new CInspectedModuleMarshaller();
				string inspectedModulesXml = string.Empty;
				// The search runs on this entry's own text, so another entry's modules are not taken.
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "InspectedModules", out inspectedModulesXml))
				{
					if (inspectedModulesXml != string.Empty)
					{
						string tempXml = inspectedModulesXml;
						string oldTempXml = string.Empty;
						// The unchanged-text check ends the loop if a Deserialize call consumes
						// nothing, so a malformed remainder cannot spin forever; a null result
						// also stops it, and entries after that point are not read.
						while (tempXml != string.Empty && tempXml != oldTempXml)
						{
							oldTempXml = tempXml;
							CInspectedModule inspectedModule = 
								(CInspectedModule)(moduleMarshaller.Deserialize(tempXml, ref tempXml));
							if (inspectedModule == null)
							{
								break;
							}
							obj.AddModule(inspectedModule);
						}
					}
				}

				// get all processes attacked by the process
				CAttackedProcessMarshaller processMarshaller = new CAttackedProcessMarshaller();
				string attackedProcessesXml = string.Empty;
				// Like the module list, this searches this entry's own text.
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "AttackedProcesses", out attackedProcessesXml))
				{
					if (attackedProcessesXml != string.Empty)
					{
						string tempXml = attackedProcessesXml;
						string oldTempXml = string.Empty;
						// Same loop as for modules, feeding each remainder back through
						// processMarshaller until nothing is left to read.
						while (tempXml != string.Empty && tempXml != oldTempXml)
						{
							oldTempXml = tempXml;
							CAttackedProcess attackedProcess = 
								(CAttackedProcess)(processMarshaller.Deserialize(tempXml, ref tempXml));
							if (attackedProcess == null)
							{
								break;
							}
							obj.AddProcess(attackedProcess);
						}
					}
				}
			}			
			// Returns null when no CInspectedProcess element is found, otherwise the entry with
			// whatever fields and list items were present.
			return (obj);
		}
	}
}
