/*
 * Represents a flagged application entry with an allowed flag, an action text and extra info; its
 * entity type is fixed by the constructor, as there is no setter, and Clone passes it to the copy
 * along with the file fields and all three values.
 */
namespace MinoNix.AntiHook.RulesEditor
{
	internal class SuspiciousApplication : XmlFileModule
	{
		private XmlEntityType m_XmlEntityType;
		private bool m_bAllowed;
		private string m_ActionText;
		private string m_AdditionalInfo;

		/// <summary>
		/// Allowed starts false and the two strings start null until set.
		/// </summary>
		public SuspiciousApplication(string pathAndName, XmlEntityType xmlEntityType) : base(pathAndName)
		{
			m_XmlEntityType = xmlEntityType;
		}

		public override XmlEntityType XmlEntityType
		{
			get { return(m_XmlEntityType); }
		}

		public bool Allowed
		{
			get { return(m_bAllowed); }
			set { m_bAllowed = value; }
		}

		public string ActionText
		{
			get { return(m_ActionText); }
			set { m_ActionText = value; }
		}

		public string AdditionalInfo
		{
			get { return(m_AdditionalInfo); }
			set { m_AdditionalInfo = value; }
		}

		public override object Clone()
		{
			SuspiciousApplication entry = new SuspiciousApplication(this.PathAndName, m_XmlEntityType);
			entry.EntryEnabled = this.EntryEnabled;
			entry.FileDesc = this.FileDesc;
			entry.FileVersion = this.FileVersion;
			entry.Checksum = this.Checksum;
			entry.Allowed = this.Allowed;
			entry.ActionText = this.ActionText;
			entry.AdditionalInfo = this.AdditionalInfo;
			return(entry);
		}
	}
}
