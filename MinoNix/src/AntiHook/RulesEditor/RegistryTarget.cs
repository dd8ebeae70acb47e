/*
 * Holds a registry location read once from XML: the constructor pulls KeyPath, ValueName and Data
 * out of the given text, and the caller chooses the entity type. All values are read-only
 * afterwards.
 */
namespace MinoNix.AntiHook.RulesEditor
{
	//<RegistryTarget>
	//	<KeyPath>
	//		HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run
	//	</KeyPath>
	//	<ValueName>Value</ValueName>
	//</RegistryTarget>
	public class RegistryTarget : XmlEntity
	{
		private string m_KeyPath;
		private string m_ValueName;
		private string m_Data;
		private XmlEntityType m_XmlEntityType;

		public RegistryTarget(string xml, XmlEntityType xmlEntityType)
		{
			m_XmlEntityType = xmlEntityType;
			// The extraction results are ignored, so a missing tag is not reported here.
			XmlUtil.ExtractValueBetweenTags(xml, "KeyPath", out m_KeyPath);
			XmlUtil.ExtractValueBetweenTags(xml, "ValueName", out m_ValueName);
			XmlUtil.ExtractValueBetweenTags(xml, "Data", out m_Data);
		}

		public override XmlEntityType XmlEntityType
		{
			get { return(m_XmlEntityType); }
		}

		public string KeyPath
		{
			get { return(m_KeyPath); }
		}
		
		public string ValueName
		{
			get { return(m_ValueName); }
		}

		public string Data
		{
			get { return(m_Data); }
		}
	}
}
