/*
 * Base for rule entries that name a file: it keeps the path as given, splits it into the module
 * path and its command-line parameters, and holds description, version and checksum strings.
 * Setting FileDesc or FileVersion to empty makes it try to fill the value from the file's version
 * resource, which needs FullModuleName, so the path must be set first, as the constructor does.
 * The base XmlEntityType throws, so each concrete kind overrides it.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace MinoNix.AntiHook.RulesEditor
{
	public class XmlFileModule : XmlEntity
	{
		private string m_PathAndName;
		private string m_FileDesc;
		private string m_FileVersion;
		private string m_Checksum;
		private string m_BaseModuleName;
		private string m_FullModuleName;
		private string m_Params;

		public XmlFileModule(string pathAndName)		
		{
			m_BaseModuleName = string.Empty;
			m_FullModuleName = string.Empty;
			m_Params = string.Empty;
			// Every "\??\" occurrence is removed, so "\??\C:\app.exe" is stored as "C:\app.exe".
			PathAndName = pathAndName.Replace("\\??\\", string.Empty);
			// The backing fields are assigned directly, so construction does no file lookup.
			m_FileDesc = string.Empty;
			m_FileVersion = string.Empty;
			m_Checksum = string.Empty;
		}

		public override XmlEntityType XmlEntityType
		{
			get 
			{ 
				throw new NotImplementedException(
					string.Format("XmlEntityType is not implemented for {0}", this.GetType().Name));
			}
		}

		public string PathAndName
		{
			get 
			{ 
				return(m_PathAndName); 
			}
			set 
			{
				//parse command line into module and parameters
				string[] parameters = PathHelper.Instance.ParseCommandLine(value);

				// is there any data
				if (parameters.Length > 0)
				{
					// initialize parameter
					m_Params = string.Empty;
					
					// determine module's name and path
					int slashPos = parameters[0].LastIndexOf("\\");
					// For "C:\Windows\notepad.exe" the last backslash is at index 10, giving base
					// name "notepad.exe" and the whole string as full name; with no backslash, or
					// one at the very end, both names are the whole first part.
					if (slashPos == -1 || slashPos == (parameters[0].Length - 1))
					{
						m_BaseModuleName = parameters[0];
						m_FullModuleName = m_BaseModuleName;
					}
					else
					{
						m_BaseModuleName = parameters[0].Substring(slashPos + 1, parameters[0].Length - slashPos - 1);
						m_FullModuleName = parameters[0];
					}

					// get module parameters, if any
					m_Params = parameters[1].Trim();
				}
				else
				{
					m_BaseModuleName = string.Empty;
					m_FullModuleName = string.Empty;
					m_Params = string.Empty;
				}

				// set full pathAndName
				m_PathAndName = value;
			}
		}

		public string FileDesc
		{
			get 
			{ 
				return(m_FileDesc); 
			}
			set 
			{ 
				// keep file desc
				m_FileDesc = value;

				// if file desc is blank try to retrieve file desc
				if (m_FileDesc == string.Empty)
				{
					// Errors reading the file are swallowed, leaving the description empty; a null
					// value skips the lookup because it is not equal to string.Empty.
					try
					{
						FileInfo fileInfo = new FileInfo(this.FullModuleName);
						if (fileInfo.Exists)
						{
							FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(this.FullModuleName);
							m_FileDesc = fileVersionInfo.FileDescription;
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public string FileVersion
		{
			get 
			{ 
				return(m_FileVersion); 
			}
			set 
			{ 
				// keep file version
				m_FileVersion = value;

				// if file version is blank try to retrieve file version
				if (m_FileVersion == string.Empty)
				{
					// Same lookup as FileDesc, reading FileVersion from the file's version
					// resource.
					try
					{
						FileInfo fileInfo = new FileInfo(this.FullModuleName);
						if (fileInfo.Exists)
						{
							FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(this.FullModuleName);
							m_FileVersion = fileVersionInfo.FileVersion;
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public string Checksum
		{
			get { return(m_Checksum); }
			set { m_Checksum = value; }
		}
		
		public string BaseModuleName
		{
			get { return (m_BaseModuleName); }
		}

		public string FullModuleName
		{
			get { return (m_FullModuleName); }
		}

		public override object Clone()
		{
			XmlFileModule entry = new XmlFileModule(this.PathAndName);
			entry.EntryEnabled = this.EntryEnabled;
			entry.FileDesc = this.FileDesc;
			entry.FileVersion = this.FileVersion;
			entry.Checksum = this.Checksum;
			return(entry);
		}
	}
}
