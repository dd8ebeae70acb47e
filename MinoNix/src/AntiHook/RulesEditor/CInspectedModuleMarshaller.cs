/*
 * Converts a CInspectedModule to and from indented XML text. The base Serialize adds the
 * CInspectedModule wrapper and calls ObjectDataToXml for the field lines. Deserialize reads one
 * wrapped element from the start of the text and hands back the remainder, which
 * CInspectedProcessMarshaller uses to read the InspectedModules list entry by entry.
 */
using System.Security;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MinoNix.General.Utils;

namespace MinoNix.AntiHook.RulesEditor
{
	internal class CInspectedModuleMarshaller : XmlObjectMarshaller
	{
		public CInspectedModuleMarshaller()
		{
		}

		/// <summary>
		/// Emits the same five file fields as the attacked-process marshaller, then CanLoadIt and
		/// ApplyToAll; each line is the indent's tabs, one element and CRLF. Booleans are written
		/// with ConvertUtil.BoolToStr and read back with ConvertUtil.ParseBool.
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
			
			CInspectedModule cInspectedModule = (CInspectedModule)obj;
			xmlElement = XmlUtil.ScopeXmlValue("PathAndName", 
				PathHelper.Instance.ToFormatted(cInspectedModule.PathAndName));
			objAsXml = tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("EntryEnabled", 
				ConvertUtil.BoolToStr(cInspectedModule.EntryEnabled));
			objAsXml += tabs + xmlElement + newline;
			
			xmlElement = XmlUtil.ScopeXmlValue("FileDesc", cInspectedModule.FileDesc);
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("FileVersion", cInspectedModule.FileVersion);
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("Checksum", cInspectedModule.Checksum);
			objAsXml += tabs + xmlElement + newline;
			
			xmlElement = XmlUtil.ScopeXmlValue("CanLoadIt", 
				ConvertUtil.BoolToStr(cInspectedModule.CanLoadIt));
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("ApplyToAll", 
				ConvertUtil.BoolToStr(cInspectedModule.ApplyToAll));
			objAsXml += tabs + xmlElement + newline;
			
			return (objAsXml);
		}
				
		public override XmlObject Deserialize(string xml, ref string remainingXml)
		{
			CInspectedModule obj = null;
			remainingXml = xml;

			string unformattedXml = string.Empty;

			// Extract object
			if (XmlUtil.ExtractValueBetweenTags(xml, "CInspectedModule", out unformattedXml, out remainingXml))
			{
				// invalid xml, stop
				if (unformattedXml == string.Empty)
				{
					// Empty content returns null rather than an entry with defaults, and a null
					// result stops the caller's list loop.
					return (null);
				}

				// initialize values
				string attrVal = "n/a";

				// create object
				XmlUtil.ExtractValueBetweenTags(unformattedXml, "PathAndName", out attrVal);
				// The constructor parses the path into base and full module names before any other
				// field is set, which FileDesc and FileVersion need for their file lookups.
				obj = new CInspectedModule(PathHelper.Instance.FromFormatted(attrVal));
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
				// A missing CanLoadIt or ApplyToAll tag leaves the flag false, the constructor's
				// value.
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "CanLoadIt", out attrVal))
				{
					obj.CanLoadIt = ConvertUtil.ParseBool(attrVal);
				}
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "ApplyToAll", out attrVal))
				{
					obj.ApplyToAll = ConvertUtil.ParseBool(attrVal);
				}
			}			
			return (obj);
		}
	}
}
