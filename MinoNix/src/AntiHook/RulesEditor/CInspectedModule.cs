/*
 * Describes a module rule entry whose entity type is DllBeingLoaded, with CanLoadIt and ApplyToAll
 * flags that start false; Clone copies the shared file fields and both flags into a new entry
 * built from the same path.
 */
namespace MinoNix.AntiHook.RulesEditor
{
	public class CInspectedModule : XmlFileModule
	{	
		private bool m_bCanLoadIt;
		private bool m_bApplyToAll;

		public CInspectedModule(string pathAndName) : base(pathAndName)
		{
			m_bCanLoadIt = false;
			m_bApplyToAll = false;
		}

		public override XmlEntityType XmlEntityType
		{
			get { return(XmlEntityType.DllBeingLoaded); }
		}

		public bool CanLoadIt
		{
			get { return(m_bCanLoadIt); }
			set { m_bCanLoadIt = value; }
		}

		public bool ApplyToAll
		{
			get { return(m_bApplyToAll); }
			set { m_bApplyToAll = value; }
		}

		/// <summary>
		/// Setting FileDesc or FileVersion to empty on the copy makes XmlFileModule try again to
		/// read them from the file on disk.
		/// </summary>
		public override object Clone()
		{
			CInspectedModule entry = new CInspectedModule(this.PathAndName);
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
