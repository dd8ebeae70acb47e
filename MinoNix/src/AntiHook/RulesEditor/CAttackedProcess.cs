namespace MinoNix.AntiHook.RulesEditor
{
	//These extra objects (besides normalXmlFileModule) are not all unnecessary but all were 
	//created to make it very clear to a developer using this API exactly what each type of
	//FileModule means in this context.

	internal class CAttackedProcess : XmlFileModule
	{
		private bool m_bCanAccessIt;
		private bool m_bApplyToAll;

		/// <summary>
		/// Access and apply-to-all both start false until set.
		/// </summary>
		public CAttackedProcess(string pathAndName) : base(pathAndName)
		{
			m_bCanAccessIt = false;
			m_bApplyToAll = false;
		}

		public override XmlEntityType XmlEntityType
		{
			get { return(XmlEntityType.ProcessBeingModified); }
		}

		public bool CanAccessIt
		{
			get { return(m_bCanAccessIt); }
			set { m_bCanAccessIt = value; }
		}

		public bool ApplyToAll
		{
			get { return(m_bApplyToAll); }
			set { m_bApplyToAll = value; }
		}

		/// <summary>
		/// ApplyToAll is not copied, so a clone always has it false.
		/// </summary>
		public override object Clone()
		{
			CAttackedProcess entry = new CAttackedProcess(this.PathAndName);
			entry.EntryEnabled = this.EntryEnabled;
			entry.FileDesc = this.FileDesc;
			entry.FileVersion = this.FileVersion;
			entry.Checksum = this.Checksum;
			entry.CanAccessIt = this.CanAccessIt;
			return(entry);
		}
	}
}
