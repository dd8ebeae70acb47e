/*
 * Holds one file or process entry of a rules list. Its command line is split into a module path, a
 * base file name and parameters, and the entry also keeps a description, version, checksum,
 * enabled flag and remembered answer. Description and version read the file's version resource
 * when set to empty, so PathAndName must be assigned first. Clone rebuilds an entry from the path
 * and copies the other fields.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace MinoNix.AntiHook.RulesEditor
{
	public enum ProcessBeingEnum
	{
		NA = 0,
		Modified = 1,
		Started = 2
	};

	public enum SuspiciousModuleEnum
	{
		DLL = 0,
		Process = 1
	}

	public class CXmlFileModule : XmlObject, ICloneable
	{
		private string m_PathAndName;
		protected bool m_bEntryEnabled;
		private string m_FileDesc;
		private string m_FileVersion;
		private string m_Checksum;
		private bool m_bAnswerRemembered;
		private string m_BaseModuleName;
		private string m_FullModuleName;
		private string m_Params;

		public CXmlFileModule(string pathAndName)
		{
			m_BaseModuleName = string.Empty;
			m_FullModuleName = string.Empty;
			m_Params = string.Empty;

			// Replace removes every occurrence of the \??\ sequence before the setter parses the
			// command line.
			PathAndName = pathAndName.Replace(@"\??\", string.Empty);

			m_bEntryEnabled = true;
			m_FileDesc = string.Empty;
			m_FileVersion = string.Empty;
			m_Checksum = string.Empty;
			m_bAnswerRemembered = false;
		}

		public string PathAndName
		{
			get
			{
				return m_PathAndName;
			}
			set
			{
				string[] args = PathHelper.Instance.ParseCommandLine(value);
				if (args.Length > 0)
				{
					m_Params = string.Empty;

					// For example, "C:\Windows\notepad.exe" gives slash 10, so the base name is
					// "notepad.exe" and the full name is the whole path.
					int slash = args[0].LastIndexOf(@"\");

					// With no backslash, or one only at the end, the whole first argument serves
					// as both the base and the full name.
					if (slash == -1 || slash == (args[0].Length - 1))
					{
						// module (exe only) - ex: rundll32
						m_BaseModuleName = args[0];
						m_FullModuleName = m_BaseModuleName;
					}
					else
					{
						m_BaseModuleName = args[0].Substring(slash + 1, args[0].Length - slash - 1);
						m_FullModuleName = args[0];
					}

					m_Params = args[1].Trim();
				}
				else
				{
					m_BaseModuleName = string.Empty;
					m_FullModuleName = string.Empty;
					m_Params = string.Empty;
				}

				m_PathAndName = value;
			}
		}

		public bool EntryEnabled
		{
			get
			{
				return m_bEntryEnabled;
			}
			set
			{
				m_bEntryEnabled = value;
			}
		}

		public string FileDesc
		{
			get
			{
				return m_FileDesc;
			}
			set
			{
				m_FileDesc = value;
				// An empty value is replaced by the FileDescription of the file at FullModuleName;
				// if the file is missing or reading fails, the empty string stays.
				if (m_FileDesc == string.Empty)
				{
					try
					{
						FileInfo file = new FileInfo(FullModuleName);
						if (file.Exists)
						{
							FileVersionInfo myFileVersionInfo =
								FileVersionInfo.GetVersionInfo(FullModuleName);

							m_FileDesc = myFileVersionInfo.FileDescription;
						}

					}
					catch { }
				}
			}
		}

		public string FileVersion
		{
			get
			{
				return m_FileVersion;
			}
			set
			{
				m_FileVersion = value;
				// An empty value is filled the same way from the file's FileVersion.
				if (m_FileVersion == string.Empty)
				{
					try
					{
						FileInfo file = new FileInfo(FullModuleName);
						if (file.Exists)
						{
							FileVersionInfo myFileVersionInfo =
								FileVersionInfo.GetVersionInfo(FullModuleName);

							m_FileVersion = myFileVersionInfo.FileVersion;
						}
					}
					catch { }
				}
			}
		}

		public string Checksum
		{
			get
			{
				return m_Checksum;
			}
			set
			{
				m_Checksum = value;
			}
		}

		public bool AnswerRemembered
		{
			get
			{
				return m_bAnswerRemembered;
			}
			set
			{
				m_bAnswerRemembered = value;
			}
		}

		public string BaseModuleName
		{
			get { return m_BaseModuleName; }
		}

		public string FullModuleName
		{
			get { return m_FullModuleName; }
		}

		#region ICloneable Members

		public virtual object Clone()
		{
			// The constructor re-derives the module names and parameters from the path.
			CXmlFileModule module = new CXmlFileModule(PathAndName);

			module.EntryEnabled = EntryEnabled;
			module.FileDesc = FileDesc;
			module.FileVersion = FileVersion;
			module.Checksum = Checksum;
			module.AnswerRemembered = AnswerRemembered;

			return module;
		}

		#endregion
	}
}
