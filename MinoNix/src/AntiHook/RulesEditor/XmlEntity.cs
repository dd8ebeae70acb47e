using System;

namespace MinoNix.AntiHook.RulesEditor
{
	/// <summary>
	/// A stored object that takes part in a rule. A new entity is enabled.
	/// </summary>
	public abstract class XmlEntity : XmlObject, ICloneable
	{
		private bool m_bEntryEnabled = true;

		public abstract XmlEntityType XmlEntityType
		{
			get;
		}

		public bool EntryEnabled
		{
			get { return(m_bEntryEnabled); }
			set { m_bEntryEnabled = value; }
		}

		public virtual object Clone()
		{
			return(this.MemberwiseClone());
		}
	}
}
