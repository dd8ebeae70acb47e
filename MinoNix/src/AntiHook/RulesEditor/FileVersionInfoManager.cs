/*
 * Builds a display label for a file path from its version resource description and bare file name.
 * It caches the label per path in a map held by the single shared instance, so only the first call
 * for a path reads the file.
 */
using System;
using System.Collections;
using System.Diagnostics;

namespace MinoNix.AntiHook.RulesEditor
{
	public sealed class FileVersionInfoManager
	{
		public static readonly FileVersionInfoManager Instance
			= new FileVersionInfoManager();

		private SortedList	m_slFileVersionInfoMap;

		private FileVersionInfoManager()
		{
			// Keys ignore case, so "C:\A.EXE" and "c:\a.exe" share one cached label.
			m_slFileVersionInfoMap =
				new SortedList(
					new CaseInsensitiveComparer());
		}

		public string GetDescription(string fileName)
		{
			string strDescription = String.Empty;
			string strFileNameOnly = String.Empty;

			try
			{
				if(!m_slFileVersionInfoMap.ContainsKey(fileName))
				{
					FileVersionInfo fvr = FileVersionInfo.GetVersionInfo(fileName);
					if(fvr.FileDescription.Trim() != String.Empty)
					{
						strDescription += fvr.FileDescription.Trim();
					}
				
					string[] fileParts = fileName.Split('\\');
					if(fileParts.Length > 0)
					{
						strFileNameOnly = fileParts[fileParts.Length - 1];
						if(strDescription.Length > 0)
						{
							strDescription += " ";
						}
						// E.g. description "Notepad" for "C:\WINDOWS\notepad.exe" gives "Notepad
						// [notepad.exe]"; without a description the label is just "[notepad.exe]".
						strDescription += "[" + strFileNameOnly + "]"; 
					}

					m_slFileVersionInfoMap.Add(fileName, strDescription);
				}
				else
				{
					strDescription = m_slFileVersionInfoMap[fileName] as String;
				}
			}
			catch
			{
				// On any failure, such as a missing file, the bracketed name alone is cached and
				// returned.
				string[] fileParts = fileName.Split('\\');
				if(fileParts.Length > 0)
				{
					strFileNameOnly = fileParts[fileParts.Length - 1];
					strDescription = "[" + strFileNameOnly + "]";
				}
				else
				{
					strDescription = fileName;

					if(strDescription.Trim() == String.Empty)
					{
						strDescription = "Not available";
					}
				}

				m_slFileVersionInfoMap.Add(fileName, strDescription);
			}
			
			return strDescription;
		}
	}
}
