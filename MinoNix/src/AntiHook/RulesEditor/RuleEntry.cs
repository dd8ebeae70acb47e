/*
 * Describes and edits the rows of a rules editor. Each row pairs a host module with a target
 * entity. An entry keeps no flags of its own. Each subclass casts the host or the target to a
 * concrete rule type, and its Allowed, EntryEnabled and ApplyToAll read and write that object's
 * properties directly. The display strings are rebuilt on every read from the current flags and
 * from module descriptions, which come from a stored FileDesc or from the shared
 * FileVersionInfoManager. RuleEntryList groups entries of one XmlEntityType, looks them up by Id,
 * and passes each one to RuleEditor.Instance.Remove before it empties itself.
 */
using System;
using MinoNix.Data;

namespace MinoNix.AntiHook.RulesEditor
{
	/// <summary>
	/// Base of one row in the rules editor: a host module, a target entity and the rule's flags.
	/// Each subclass decides whether Allowed reads from the host or the target.
	/// </summary>
	public abstract class RuleEntry
	{
		protected RuleEntryList m_Owner;
		/// <summary>
		/// The value GetRuleEntryById matches on; nothing in this class checks that it is unique.
		/// </summary>
		protected int m_id;
		/// <summary>
		/// Subclasses cast this to SuspiciousApplication or a CanXxxAny type when the rule's state
		/// lives on the host.
		/// </summary>
		protected XmlFileModule m_Host;
		/// <summary>
		/// Subclasses cast this to CInspectedModule, CAttackedProcess or ProcessCreatedTerminated
		/// when the rule's state lives on the target.
		/// </summary>
		protected XmlEntity m_Target;

		/// <summary>
		/// The setter writes straight through to the underlying entity, so toggling a row changes
		/// that rule object at once.
		/// </summary>
		public abstract bool Allowed
		{
			get; set;
		}

		/// <summary>
		/// Worded from the current Allowed value, so it changes as soon as Allowed is set.
		/// </summary>
		public abstract String WhoDoesWhat
		{
			get;
		}

		/// <summary>
		/// Always phrased as the permitting action ("Allow ..."), whatever Allowed currently holds.
		/// </summary>
		public abstract String AttackDescription
		{
			get;
		}

		/// <summary>
		/// No argument is checked here; a null host or target fails only later, when a property
		/// dereferences it.
		/// </summary>
		public RuleEntry(RuleEntryList owner,
			int id,
			XmlFileModule host,
			XmlEntity target)
		{
			m_Owner = owner;
			m_id = id;
			m_Host = host;
			m_Target = target;
		}

		public int Id
		{
			get
			{
				return m_id;
			}
		}

		/// <summary>
		/// The default keeps the enabled flag on the target; registry, hook and RuleEntrySingle
		/// rules override it to use the host.
		/// </summary>
		public virtual bool EntryEnabled
		{
			get
			{
				return m_Target.EntryEnabled;
			}
			set
			{
				m_Target.EntryEnabled = value;
			}
		}

		/// <summary>
		/// Default: the rule cannot be widened to all programs, and setting the flag is silently
		/// ignored.
		/// </summary>
		public virtual bool ApplyToAll
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public String HostModuleDesc
		{
			get
			{
				String text = String.Empty;

				// A stored FileDesc wins; otherwise the description is read from the file on disk
				// through the shared cache.
				if (m_Host.FileDesc != String.Empty)
				{
					// For example, FileDesc "Text Editor" with BaseModuleName "edit.exe" gives
					// "Text Editor [edit.exe]".
					text = String.Format("{0} [{1}]",
						m_Host.FileDesc,
						m_Host.BaseModuleName);
				}
				else
				{
					// Without a FileDesc the bracketed base name is not appended; only the
					// looked-up description is shown.
					text = String.Format("{0}",
						FileVersionInfoManager.Instance.GetDescription(
							m_Host.FullModuleName));
				}

				return text;
			}
		}

		/// <summary>
		/// Uses the same FileDesc-or-version-info rule as HostModuleDesc; hook rules override it to
		/// show AdditionalInfo.
		/// </summary>
		public virtual String TargetModuleDesc
		{
			get
			{
				String text = String.Empty;

				// The type test makes the repeated as-casts below non-null.
				if (m_Target is XmlFileModule)
				{
					if ((m_Target as XmlFileModule).FileDesc != String.Empty)
					{
						text = String.Format("{0} [{1}]",
							(m_Target as XmlFileModule).FileDesc,
							(m_Target as XmlFileModule).BaseModuleName);
					}
					else
					{
						text = String.Format("{0}",
							FileVersionInfoManager.Instance.GetDescription(
								(m_Target as XmlFileModule).FullModuleName));
					}
				}
				else
				{
					// Targets that are not file modules have no module to describe.
					text = "N/A";
				}

				return text;
			}
		}

		/// <summary>
		/// Empty unless a rule type supports ApplyToAll; the DLL and process-modification rules
		/// override it.
		/// </summary>
		public virtual String ApplyToAllDesc
		{
			get
			{
				return String.Empty;
			}
		}

		public XmlFileModule Host
		{
			get
			{
				return m_Host;
			}
		}

		public XmlEntity Target
		{
			get
			{
				return m_Target;
			}
		}
	}

	[Serializable]
	[TypedCollection(typeof(RuleEntry))]
	public class RuleEntryList
		: CustomArrayList
	{
		private XmlEntityType m_XmlEntityType;

		/// <summary>
		/// The entity type is fixed when the list is created, and nothing here changes it
		/// afterwards.
		/// </summary>
		public RuleEntryList(XmlEntityType xmlEntityType)
		{
			m_XmlEntityType = xmlEntityType;
		}

		public XmlEntityType XmlEntityType
		{
			get
			{
				return m_XmlEntityType;
			}
		}

		/// <summary>
		/// Scans the entries in list order and returns the first whose Id matches; returns null
		/// when none does, so callers must check for null.
		/// </summary>
		public RuleEntry GetRuleEntryById(int id)
		{
			RuleEntry result = null;

			foreach (RuleEntry entry in this)
			{
				if (entry.Id == id)
				{
					result = entry;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Each entry is handed to the editor before the list is emptied; the false argument is
		/// passed through as is.
		/// </summary>
		public override void Clear()
		{
			// Each entry is handed off while it is still in the list, and the base list is emptied
			// only after the loop.
			foreach (RuleEntry entry in this)
			{
				RuleEditor.Instance.Remove(entry, false);
			}

			base.Clear();
		}
	}

	public class RuleEntryDllBeingLoaded : RuleEntry
	{
		public RuleEntryDllBeingLoaded(RuleEntryList owner, int id,
			XmlFileModule host, XmlEntity target)
			: base(owner, id, host, target)
		{
		}

		public override bool Allowed
		{
			get
			{
				// A cast to the wrong type gives null here and throws NullReferenceException; the
				// target must be a CInspectedModule.
				return (m_Target as CInspectedModule).CanLoadIt;
			}
			set
			{
				(m_Target as CInspectedModule).CanLoadIt = value;
			}
		}

		/// <summary>
		/// Overrides the base no-op, so this rule type really stores the flag on the
		/// CInspectedModule target.
		/// </summary>
		public override bool ApplyToAll
		{
			get
			{
				return (m_Target as CInspectedModule).ApplyToAll;
			}
			set
			{
				(m_Target as CInspectedModule).ApplyToAll = value;
			}
		}

		public override string WhoDoesWhat
		{
			get
			{
				// Reads Allowed, so the same cast rule applies: a target that is not a
				// CInspectedModule throws here.
				if (Allowed)
				{
					return "Host is allowed to load target DLL";
				}
				else
				{
					return "Host is disallowed to load target DLL";
				}
			}
		}

		public override string AttackDescription
		{
			get
			{
				return String.Format(
					"Allow host {0} to load suspicious target DLL {1}",
					HostModuleDesc,
					TargetModuleDesc);
			}
		}

		public override string ApplyToAllDesc
		{
			get
			{
				// Names only the target DLL, because widening the rule drops the particular host.
				return String.Format(
					"Allow ANY program to load the suspicious DLL {0}",
					TargetModuleDesc);
			}
		}
	}

	public class RuleEntryProcessBeingModified
		: RuleEntry
	{
		public RuleEntryProcessBeingModified(RuleEntryList owner, int id,
			XmlFileModule host, XmlEntity target)
			: base(owner, id, host, target)
		{
		}

		/// <summary>
		/// State is kept on the target as CanAccessIt; a target that is not a CAttackedProcess
		/// gives a null cast and throws NullReferenceException.
		/// </summary>
		public override bool Allowed
		{
			get
			{
				return (m_Target as CAttackedProcess).CanAccessIt;
			}
			set
			{
				(m_Target as CAttackedProcess).CanAccessIt = value;
			}
		}

		/// <summary>
		/// Like the DLL rule, ApplyToAll is stored on the target rather than being a no-op.
		/// </summary>
		public override bool ApplyToAll
		{
			get
			{
				return (m_Target as CAttackedProcess).ApplyToAll;
			}
			set
			{
				(m_Target as CAttackedProcess).ApplyToAll = value;
			}
		}

		public override string WhoDoesWhat
		{
			get
			{
				if (Allowed)
				{
					return "Host is allowed to inject code in target program";
				}
				else
				{
					return "Host is disallowed to inject code in target program";
				}
			}
		}

		public override string AttackDescription
		{
			get
			{
				return String.Format(
					"Allow suspicious host program {0} to inject code in target program {1}",
					HostModuleDesc,
					TargetModuleDesc);
			}
		}

		public override string ApplyToAllDesc
		{
			get
			{
				// Names only the host, because widening the rule drops the particular target.
				return String.Format(
					"Allow suspicious host program {0} to modify ANY target program",
					HostModuleDesc);
			}
		}
	}

	public class RuleEntryRegistryModification
		: RuleEntry
	{
		public RuleEntryRegistryModification(RuleEntryList owner, int id,
			XmlFileModule host, XmlEntity target)
			: base(owner, id, host, target)
		{
		}

		/// <summary>
		/// Registry rules store both the enabled flag and the allow flag on the host, not the
		/// target.
		/// </summary>
		public override bool EntryEnabled
		{
			get
			{
				return (m_Host as SuspiciousApplication).EntryEnabled;
			}
			set
			{
				(m_Host as SuspiciousApplication).EntryEnabled = value;
			}
		}

		/// <summary>
		/// The allow flag is on the host; a host that is not a SuspiciousApplication gives null and
		/// throws NullReferenceException.
		/// </summary>
		public override bool Allowed
		{
			get
			{
				return (m_Host as SuspiciousApplication).Allowed;
			}
			set
			{
				(m_Host as SuspiciousApplication).Allowed = value;
			}
		}

		/// <summary>
		/// Branches are tested in a fixed order: AppInit DLL, load-at-startup app, driver install,
		/// then any other entity type falls back to the generic registry wording.
		/// </summary>
		public override string WhoDoesWhat
		{
			get
			{
				if (Allowed)
				{
					if (Host.XmlEntityType
						== XmlEntityType.AppInitDLLIsBeingInstalled)
					{
						return "Host is allowed to install DLLs being loaded at startup";
					}
					else if (Host.XmlEntityType
						== XmlEntityType.LoadAtStartupAppIsBeingInstalled)
					{
						return "Host is allowed to install applications being launched each time your computer starts up or a user logs on";
					}
					else if (Host.XmlEntityType
						== XmlEntityType.DriverIsBeingInstalled)
					{
						// A null cast result, or a null AdditionalInfo, throws
						// NullReferenceException at the IndexOf call below.
						SuspiciousApplication app = Host as SuspiciousApplication;

						// The Type value name is checked before Start, so AdditionalInfo
						// containing both is reported as a driver install.
						if (app.AdditionalInfo.IndexOf("<ValueName>Type</ValueName>") != -1)
						{
							return "Host is allowed to install device drivers";
						}
						else if (app.AdditionalInfo.IndexOf("<ValueName>Start</ValueName>") != -1)
						{
							return "Host is allowed to disable drivers or/and NT services";
						}
						else
						{
							// An unrecognised AdditionalInfo throws instead of returning text, so
							// callers that show these strings must be ready for the exception.
							throw new NotImplementedException(
								String.Format(
									"No implementation exits for <AdditionalInfo> {0}",
									app.AdditionalInfo));
						}
					}
					else
					{
						return "Host is allowed to modify critical registry settings";
					}
				}
				else
				{
					// The disallowed branch mirrors the allowed branch case by case, including the
					// Type-before-Start test and the exception.
					if (Host.XmlEntityType
						== XmlEntityType.AppInitDLLIsBeingInstalled)
					{
						return "Host is disallowed to install DLLs being loaded at startup";
					}
					else if (Host.XmlEntityType
						== XmlEntityType.LoadAtStartupAppIsBeingInstalled)
					{
						return "Host is disallowed to install applications being launched each time your computer starts up or a user logs on";
					}
					else if (Host.XmlEntityType
						== XmlEntityType.DriverIsBeingInstalled)
					{
						SuspiciousApplication app = Host as SuspiciousApplication;

						if (app.AdditionalInfo.IndexOf("<ValueName>Type</ValueName>") != -1)
						{
							return "Host is disallowed to install device drivers";
						}
						else if (app.AdditionalInfo.IndexOf("<ValueName>Start</ValueName>") != -1)
						{
							return "Host is disallowed to disable drivers or/and NT services";
						}
						else
						{
							throw new NotImplementedException(
								String.Format(
									"No implementation exits for <AdditionalInfo> {0}",
									app.AdditionalInfo));
						}
					}
					else
					{
						return "Host is disallowed to modify critical registry settings";
					}
				}
			}
		}

		/// <summary>
		/// Independent of Allowed, but it uses the same entity-type order and driver sub-cases as
		/// WhoDoesWhat and throws in the same unmatched case.
		/// </summary>
		public override string AttackDescription
		{
			get
			{
				if (Host.XmlEntityType
					== XmlEntityType.AppInitDLLIsBeingInstalled)
				{
					return String.Format(
						"Allow suspicious host program {0} to install DLLs being loaded at startup",
						HostModuleDesc);
				}
				else if (Host.XmlEntityType
					== XmlEntityType.LoadAtStartupAppIsBeingInstalled)
				{
					return String.Format(
						"Allow suspicious host program {0} to install applications being launched each time your computer starts up",
						HostModuleDesc);
				}
				else if (Host.XmlEntityType
					== XmlEntityType.DriverIsBeingInstalled)
				{
					SuspiciousApplication app = Host as SuspiciousApplication;

					if (app.AdditionalInfo.IndexOf("<ValueName>Type</ValueName>") != -1)
					{
						return String.Format(
							@"Allow suspicious host program {0} to install device drivers",
							HostModuleDesc);
					}
					else if (app.AdditionalInfo.IndexOf("<ValueName>Start</ValueName>") != -1)
					{
						return String.Format(
							@"Allow suspicious host program {0} to disable drivers and services",
							HostModuleDesc);
					}
					else
					{
						throw new NotImplementedException(
							String.Format(
								"No implementation exits for <AdditionalInfo> {0}",
								app.AdditionalInfo));
					}
				}
				else
				{
					return String.Format(
						"Allow suspicious host program {0} to modify critical registry settings",
						HostModuleDesc);
				}
			}
		}
	}

	/// <summary>
	/// Has no ApplyToAll override, so it keeps the base behaviour: always false, and set is
	/// ignored.
	/// </summary>
	public class RuleEntryWindowsHook : RuleEntry
	{
		public RuleEntryWindowsHook(RuleEntryList owner, int id,
			XmlFileModule host, XmlEntity target)
			: base(owner, id, host, target)
		{
		}

		/// <summary>
		/// Like registry rules, hook rules keep the enabled flag on the host: the target is built
		/// from the host's fields and is not stored.
		/// </summary>
		public override bool EntryEnabled
		{
			get
			{
				return m_Host.EntryEnabled;
			}
			set
			{
				m_Host.EntryEnabled = value;
			}
		}

		public override bool Allowed
		{
			get
			{
				return (m_Host as SuspiciousApplication).Allowed;
			}
			set
			{
				(m_Host as SuspiciousApplication).Allowed = value;
			}
		}

		public override string WhoDoesWhat
		{
			get
			{
				if (Allowed)
				{
					// ActionText is inserted verbatim; for example, ActionText "keyboard" gives
					// "Host program is allowed to install a keyboard system wide hook".
					return String.Format(
						@"Host program is allowed to install a {0} system wide hook",
						(m_Host as SuspiciousApplication).ActionText);
				}
				else
				{
					return String.Format(
						@"Host program is disallowed to install a {0} system wide hook",
						(m_Host as SuspiciousApplication).ActionText);
				}
			}
		}

		public override string AttackDescription
		{
			get
			{
				return String.Format(
					@"Allow suspicious host program {0} install {1} system wide hook", HostModuleDesc,
					(m_Host as SuspiciousApplication).ActionText);
			}
		}

		/// <summary>
		/// Hook rules have no target module; the host's AdditionalInfo is shown in its place.
		/// </summary>
		public override String TargetModuleDesc
		{
			get
			{
				return (m_Host as SuspiciousApplication).AdditionalInfo;
			}
		}

		/// <summary>
		/// Returns the same value that WhoDoesWhat and AttackDescription insert as the hook kind.
		/// </summary>
		public string HookCode
		{
			get
			{
				return (m_Host as SuspiciousApplication).ActionText;
			}
		}
	}

	public class RuleEntryCreatedTerminated : RuleEntry
	{
		/// <summary>
		/// Unlike the other rule types, this constructor takes the target as XmlFileModule, so it
		/// can never be a bare XmlEntity.
		/// </summary>
		public RuleEntryCreatedTerminated(RuleEntryList owner, int id,
			XmlFileModule host, XmlFileModule target)
			: base(owner, id, host, target)
		{
		}

		public override bool Allowed
		{
			get
			{
				// The target must be a ProcessCreatedTerminated; any other type gives null here
				// and throws.
				return (m_Target as ProcessCreatedTerminated).Allow;
			}
			set
			{
				(m_Target as ProcessCreatedTerminated).Allow = value;
			}
		}

		public override string WhoDoesWhat
		{
			get
			{
				ProcessCreatedTerminated target
					= m_Target as ProcessCreatedTerminated;

				string txt;
				// Any operation other than Created is worded as "terminate".
				if (target.Operation == ProcessCreatedTerminatedType.Created)
				{
					txt = "launch";
				}
				else
				{
					txt = "terminate";
				}

				if (Allowed)
				{
					return String.Format(
						"Host is allowed to {0} target application",
						txt);
				}
				else
				{
					return String.Format(
						"Host is disallowed to {0} target application",
						txt);
				}
			}
		}

		public override string AttackDescription
		{
			get
			{
				ProcessCreatedTerminated target
					= m_Target as ProcessCreatedTerminated;

				string txt;
				// Same launch/terminate choice as in WhoDoesWhat; the two must be kept in step
				// when new operations are added.
				if (target.Operation == ProcessCreatedTerminatedType.Created)
				{
					txt = "launch";
				}
				else
				{
					txt = "terminate";
				}

				return String.Format(
					"Allow host application {0} to {1} target program {2}",
					HostModuleDesc,
					txt,
					TargetModuleDesc);
			}
		}

		/// <summary>
		/// A short label of the target for display; for example, an empty FileDesc with
		/// BaseModuleName "app.exe" gives just "app.exe".
		/// </summary>
		public string TargetApplication
		{
			get
			{
				ProcessCreatedTerminated target
					= m_Target as ProcessCreatedTerminated;

				string result = String.Empty;

				// Unlike HostModuleDesc, there is no fallback to the file's version info; only the
				// base name is shown.
				if (target.FileDesc != String.Empty)
				{
					result = String.Format("{0} [{1}]",
						target.FileDesc,
						target.BaseModuleName);
				}
				else
				{
					result = String.Format("{0}",
						target.BaseModuleName);
				}

				return result;
			}
		}
	}

	/// <summary>
	/// Rules with no separate target: enabled state lives on the host, and ApplyToAll is off and
	/// cannot be set.
	/// </summary>
	public abstract class RuleEntrySingle : RuleEntry
	{
		/// <summary>
		/// The target argument is passed on to the base, but the shown subclasses read and write
		/// only the host.
		/// </summary>
		public RuleEntrySingle(RuleEntryList owner, int id,
			XmlFileModule host, XmlEntity target)
			: base(owner, id, host, target)
		{
		}

		/// <summary>
		/// Overrides the base so the enabled flag is read from and written to the host, not the
		/// target.
		/// </summary>
		public override bool EntryEnabled
		{
			get
			{
				return m_Host.EntryEnabled;
			}
			set
			{
				m_Host.EntryEnabled = value;
			}
		}

		public override bool ApplyToAll
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public override string ApplyToAllDesc
		{
			get
			{
				return String.Empty;
			}
		}
	}

	public class RuleEntryCanStartAny : RuleEntrySingle
	{
		public RuleEntryCanStartAny(RuleEntryList owner, int id,
			XmlFileModule host, XmlEntity target)
			: base(owner, id, host, target)
		{
		}

		/// <summary>
		/// The allow flag lives on the host, which must be a CanStartAny, or the null cast throws.
		/// </summary>
		public override bool Allowed
		{
			get
			{
				return (m_Host as CanStartAny).Allow;
			}
			set
			{
				(m_Host as CanStartAny).Allow = value;
			}
		}

		public override string WhoDoesWhat
		{
			get
			{
				if (Allowed)
				{
					return "Program is allowed to launch any other program";
				}
				else
				{
					return "Program is disallowed to launch any other program";
				}
			}
		}

		public override string AttackDescription
		{
			get
			{
				return String.Format(
					"Allow program {0} to start any other program",
					HostModuleDesc);
			}
		}
	}

	public class RuleEntryCanBeStartedByAny : RuleEntrySingle
	{
		public RuleEntryCanBeStartedByAny(RuleEntryList owner, int id,
			XmlFileModule host, XmlEntity target)
			: base(owner, id, host, target)
		{
		}

		/// <summary>
		/// The host must be a CanBeStartedByAny for this cast to succeed.
		/// </summary>
		public override bool Allowed
		{
			get
			{
				return (m_Host as CanBeStartedByAny).Allow;
			}
			set
			{
				(m_Host as CanBeStartedByAny).Allow = value;
			}
		}

		public override string WhoDoesWhat
		{
			get
			{
				if (Allowed)
				{
					return "Program can be launched by any other program";
				}
				else
				{
					return "Program cannot be launched by any other program";
				}
			}
		}

		public override string AttackDescription
		{
			get
			{
				return String.Format(
					"Allow program {0} to be started by any other program",
					HostModuleDesc);
			}
		}
	}

	public class RuleEntryCanTerminateAny : RuleEntrySingle
	{
		public RuleEntryCanTerminateAny(RuleEntryList owner, int id,
			XmlFileModule host, XmlEntity target)
			: base(owner, id, host, target)
		{
		}

		/// <summary>
		/// The host must be a CanTerminateAny for this cast to succeed.
		/// </summary>
		public override bool Allowed
		{
			get
			{
				return (m_Host as CanTerminateAny).Allow;
			}
			set
			{
				(m_Host as CanTerminateAny).Allow = value;
			}
		}

		public override string WhoDoesWhat
		{
			get
			{
				if (Allowed)
				{
					return "Program is allowed to terminate any other program";
				}
				else
				{
					return "Program is disallowed to terminate any other program";
				}
			}
		}

		public override string AttackDescription
		{
			get
			{
				return String.Format(
					"Allow program {0} to terminate any other program",
					HostModuleDesc);
			}
		}
	}

	public class RuleEntryCanBeTerminatedByAny : RuleEntrySingle
	{
		public RuleEntryCanBeTerminatedByAny(RuleEntryList owner, int id,
			XmlFileModule host, XmlEntity target)
			: base(owner, id, host, target)
		{
		}

		/// <summary>
		/// The host must be a CanBeTerminatedByAny for this cast to succeed.
		/// </summary>
		public override bool Allowed
		{
			get
			{
				return (m_Host as CanBeTerminatedByAny).Allow;
			}
			set
			{
				(m_Host as CanBeTerminatedByAny).Allow = value;
			}
		}

		public override string WhoDoesWhat
		{
			get
			{
				if (Allowed)
				{
					return "Program can be terminated by any other program";
				}
				else
				{
					return "Program cannot be terminated by any other program";
				}
			}
		}

		public override string AttackDescription
		{
			get
			{
				return String.Format(
					"Allow program {0} to be terminated by any other program",
					HostModuleDesc);
			}
		}
	}
}
