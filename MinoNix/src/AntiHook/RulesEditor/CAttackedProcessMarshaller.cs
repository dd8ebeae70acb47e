/*
 * Turns a CAttackedProcess into indented XML text and back. Serialize in the base marshaller
 * writes the wrapping element and calls ObjectDataToXml for the inner lines. Deserialize pulls one
 * CAttackedProcess element off the front of the text it is handed and reports the rest through
 * remainingXml, so callers can read a run of entries one at a time.
 */
using System.Security;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MinoNix.General.Utils;

namespace MinoNix.AntiHook.RulesEditor
{
	internal class CAttackedProcessMarshaller : XmlObjectMarshaller
	{
		public CAttackedProcessMarshaller()
		{
		}

		/// <summary>
		/// Builds one line per field, each made of indent tabs, one element and CRLF; with indent 2
		/// every line starts with two tabs. The order written here is the order a reader meets the
		/// fields in.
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
			
			// The cast throws InvalidCastException if any other kind of XmlObject is passed.
			CAttackedProcess cAttackedProcess = (CAttackedProcess)obj;
			xmlElement = XmlUtil.ScopeXmlValue("PathAndName", 
				PathHelper.Instance.ToFormatted(cAttackedProcess.PathAndName));
			objAsXml = tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("EntryEnabled", 
				ConvertUtil.BoolToStr(cAttackedProcess.EntryEnabled));
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("FileDesc", cAttackedProcess.FileDesc);
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("FileVersion", cAttackedProcess.FileVersion);
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("Checksum", cAttackedProcess.Checksum);
			objAsXml += tabs + xmlElement + newline;
			
			xmlElement = XmlUtil.ScopeXmlValue("CanAccessIt", 
				ConvertUtil.BoolToStr(cAttackedProcess.CanAccessIt));
			objAsXml += tabs + xmlElement + newline;
			return (objAsXml);
		}
				
		public override XmlObject Deserialize(string xml, ref string remainingXml)
		{
			CAttackedProcess obj = null;
			remainingXml = xml;

			string unformattedXml = string.Empty;

			// Extract object
			if (XmlUtil.ExtractValueBetweenTags(xml, "CAttackedProcess", out unformattedXml, out remainingXml))
			{
				// invalid xml, stop
				if (unformattedXml == string.Empty)
				{
					// An element with no content yields null, and a null result ends the
					// list-reading loops in CInspectedProcessMarshaller.
					return (null);
				}

				// initialize values
				string attrVal = "n/a";

				// create object
				XmlUtil.ExtractValueBetweenTags(unformattedXml, "PathAndName", out attrVal);
				// The path goes through PathHelper.FromFormatted, the counterpart of the
				// ToFormatted call used when writing.
				obj = new CAttackedProcess(PathHelper.Instance.FromFormatted(attrVal));
				// Each optional tag is applied only when present, so a missing tag leaves the
				// value the constructor set, such as CanAccessIt staying false.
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
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "CanAccessIt", out attrVal))
				{
					obj.CanAccessIt = ConvertUtil.ParseBool(attrVal);
				}
			}			
			return (obj);
		}
	}
}
