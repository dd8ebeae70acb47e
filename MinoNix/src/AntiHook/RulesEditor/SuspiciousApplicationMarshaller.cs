/*
 * Converts SuspiciousApplication entries to and from indented XML. Writing emits the file fields
 * followed by Allowed, ActionText and AdditionalInfo. Reading extracts one SuspiciousApplication
 * element from the front of the text, derives the entity type from ActionText before building the
 * entry, since the type can only be given to the constructor, and then applies each tag that is
 * present.
 */
using System;
using System.Security;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MinoNix.General.Utils;

namespace MinoNix.AntiHook.RulesEditor
{
	internal class SuspiciousApplicationMarshaller : XmlObjectMarshaller
	{
		public SuspiciousApplicationMarshaller()
		{
		}

		/// <summary>
		/// Each line is the indent's tabs, one element and CRLF; booleans use ConvertUtil.BoolToStr
		/// and strings go in unchanged.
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
			
			SuspiciousApplication suspiciousApplication = (SuspiciousApplication)obj;
			xmlElement = XmlUtil.ScopeXmlValue("PathAndName", 
				PathHelper.Instance.ToFormatted(suspiciousApplication.PathAndName));
			objAsXml = tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("EntryEnabled", 
				ConvertUtil.BoolToStr(suspiciousApplication.EntryEnabled));
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("FileDesc", suspiciousApplication.FileDesc);
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("FileVersion", suspiciousApplication.FileVersion);
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("Checksum", suspiciousApplication.Checksum);
			objAsXml += tabs + xmlElement + newline;

			xmlElement = XmlUtil.ScopeXmlValue("Allowed", 
				ConvertUtil.BoolToStr(suspiciousApplication.Allowed));
			objAsXml += tabs + xmlElement + newline;
			
			xmlElement = XmlUtil.ScopeXmlValue("ActionText", suspiciousApplication.ActionText);
			objAsXml += tabs + xmlElement + newline;
			
			xmlElement = XmlUtil.ScopeXmlValue("AdditionalInfo", suspiciousApplication.AdditionalInfo);
			objAsXml += tabs + xmlElement + newline;

			return (objAsXml);
		}
				
		public override XmlObject Deserialize(string xml, ref string remainingXml)
		{
			SuspiciousApplication obj = null;
			remainingXml = xml;

			string unformattedXml = string.Empty;

			// Extract object
			if (XmlUtil.ExtractValueBetweenTags(xml, "SuspiciousApplication", out unformattedXml, out remainingXml))
			{
				// invalid xml, stop
				if (unformattedXml == string.Empty)
				{
					// An element with no content gives null rather than an empty entry.
					return (null);
				}

				// initialize values
				string attrVal = "n/a";
				string actionText = string.Empty;
				XmlEntityType xmlEntityType = XmlEntityType.Unknown;

				// ActionText is read twice: here to choose the type, and later to set the property
				// on the new entry.
				XmlUtil.ExtractValueBetweenTags(unformattedXml, "ActionText", out actionText);
				// Any text starting with WH_, such as "WH_KEYBOARD", maps to WindowsHook; the
				// prefix test is case-sensitive.
				if (actionText.StartsWith("WH_"))
				{
					xmlEntityType = XmlEntityType.WindowsHook;
				}
				else
				{
					// Only these three exact names are recognised; any other text, including an
					// empty one, leaves the type Unknown.
					switch (actionText)
					{
						case "DriverIsBeingInstalled":
							xmlEntityType = XmlEntityType.DriverIsBeingInstalled;
							break;
						case "AppInitDLLIsBeingInstalled":
							xmlEntityType = XmlEntityType.AppInitDLLIsBeingInstalled;
							break;
						case "LoadAtStartupAppIsBeingInstalled":
							xmlEntityType = XmlEntityType.LoadAtStartupAppIsBeingInstalled;
							break;
					}
				}

				// create object
				XmlUtil.ExtractValueBetweenTags(unformattedXml, "PathAndName", out attrVal);
				// The path passes through PathHelper.FromFormatted, the counterpart of the
				// ToFormatted call used on writing.
				obj = new SuspiciousApplication(PathHelper.Instance.FromFormatted(attrVal), xmlEntityType);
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
				// A missing Allowed tag leaves the flag false.
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "Allowed", out attrVal))
				{
					obj.Allowed = ConvertUtil.ParseBool(attrVal);
				}
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "ActionText", out attrVal))
				{
					obj.ActionText = attrVal;
				}
				if (XmlUtil.ExtractValueBetweenTags(unformattedXml, "AdditionalInfo", out attrVal))
				{
					obj.AdditionalInfo = attrVal;
				}
			}			
			// Returns null if no SuspiciousApplication element was found.
			return (obj);
		}
	}
}
