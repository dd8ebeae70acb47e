/*
 * Converts between full Windows paths and portable forms that use the placeholders *SystemRoot*,
 * *SystemRootSystem32*, *InternetExplorerDirectory* and *programfiles*. ToFormatted replaces a
 * known directory with its placeholder, and FromFormatted puts the real directory back. Both rely
 * on lazily filled directory getters, which cache each value in a field of the single shared
 * instance. ParseCommandLine separately splits a command line into program and arguments.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.InteropServices;

namespace MinoNix.AntiHook.RulesEditor
{
	public class PathHelper
	{
		// Gets the system directory, for example C:\\WINNT\system32
		[DllImport("kernel32.dll")]
		static extern uint GetSystemDirectory(
			[Out]StringBuilder lpBuffer,
			uint uSize
			);

		public static readonly PathHelper Instance
			= new PathHelper();

		private string m_SystemRoot
			= String.Empty;

		private string m_SystemRootSystem32
			= String.Empty;

		private string m_InternetExplorerDirectory
			= String.Empty;

		private PathHelper()
		{
		}

		public string GetSystemRoot()
		{
			if (m_SystemRoot == String.Empty)
			{
				m_SystemRoot
					= Environment.ExpandEnvironmentVariables("%SystemRoot%");
			}

			return m_SystemRoot;
		}

		public string GetSystemRootSystem32()
		{
			if (m_SystemRootSystem32 == String.Empty)
			{
				m_SystemRootSystem32 = String.Empty;

				// Buffer of 8192 characters; GetSystemDirectory returns 0 on failure, which leaves
				// the field empty so the next call tries again.
				uint dim = 8 * 1024;
				StringBuilder sb = new StringBuilder((int)dim);
					
				if (GetSystemDirectory(
						sb,
						dim)
						!= 0)
				{
					m_SystemRootSystem32
						= sb.ToString();
				}
			}

			return m_SystemRootSystem32;
		}

		public string GetInternetExplorerDirectory()
		{
			// An absent key or a non-string value leaves the field empty, so the registry is read
			// again on each later call.
			if (m_InternetExplorerDirectory == String.Empty)
			{
				m_InternetExplorerDirectory = String.Empty;

				// http://support.microsoft.com/default.aspx?scid=kb%3Ben-us%3B833274
				// Q833274.asp
				// 
				// The Windows Registry Editor is used to generate the path to 
				// the Internet Explorer programs.   With this information, 
				// software programs can use the IEXPLORE.EXE from the
				// correct folder on the computer to launch Internet Explorer.
				//
				// HKEY_CLASSES_ROOT\CLSID\{0002DF01-0000-0000-C000-000000000046}\LocalServer32
				// @="C:\\PROGRA~1\\INTERN~1\\iexplore.exe" 

				string keyName
					= @"CLSID\{0002DF01-0000-0000-C000-000000000046}\LocalServer32";

				RegistryKey regRootKey = Registry.ClassesRoot;

				// OpenSubKey returns null when the key is absent; the directory then stays empty.
				RegistryKey regKey
					= regRootKey.OpenSubKey(keyName);
		
				try
				{
					object regValue = regKey == null ? null : regKey.GetValue(String.Empty);
			
					if (regValue != null
						&&
						regValue is String)
					{
						m_InternetExplorerDirectory
							= regValue as String;

						// The registry value may be quoted, e.g.
						// "C:\PROGRA~1\INTERN~1\iexplore.exe"; quotes and the file name are
						// stripped, leaving the directory.
						m_InternetExplorerDirectory
							= Path.GetDirectoryName(m_InternetExplorerDirectory.Replace(
								"\"",
								String.Empty));
					}					
				}
				finally
				{
					if (regKey != null)
						regKey.Close();
				}
			}

			return m_InternetExplorerDirectory;
		}

		public string GetProgramFilesDirectory()
		{
			string systemRoot
				= GetSystemRoot();

			DirectoryInfo programFilesInfo
				= new DirectoryInfo(systemRoot);

			// For example, a SystemRoot of C:\WINDOWS has parent C:\, whose Name is "C:\", giving
			// "C:\Program Files".
			string programFiles
				= programFilesInfo.Parent.Name + @"Program Files";

			return programFiles;
		}

		public string ToFormatted(
			string input)
		{
			// Program Files
			string _input = input.ToLower();

			// Matching is done on lowercased text, so a hit returns the whole path in lower case:
			// "C:\Program Files\App\a.exe" becomes "*programfiles*\app\a.exe".
			_input =
				_input.Replace(
					GetProgramFilesDirectory().ToLower(),
					@"*programfiles*");

			if (input.ToLower() != _input)
			{
				return _input;
			}

			FileInfo fileInfo = null;

			try
			{
				fileInfo = new FileInfo(input);
			}
			catch
			{
				// input is not a valid file name
				return input;
			}

			// Only existing files are mapped, and only when they sit directly in a known
			// directory. The whole path must equal directory plus file name, ignoring case, so a
			// file in a subfolder of system32 is returned unchanged.
			if (fileInfo.Exists)
			{
				string formatted
					= String.Format(
						@"{0}\{1}",
						GetSystemRootSystem32(),
						fileInfo.Name);

				// E.g. with system directory C:\WINDOWS\system32,
				// "C:\WINDOWS\System32\kernel32.dll" becomes "*SystemRootSystem32*\kernel32.dll".
				if (formatted.ToLower() == input.ToLower())
				{
					formatted
						= String.Format(
							@"*SystemRootSystem32*\{0}",
							fileInfo.Name);
					
					return formatted;
				}

				formatted
					= String.Format(
						@"{0}\{1}",
						GetSystemRoot(),
						fileInfo.Name);

				if (formatted.ToLower() == input.ToLower())
				{
					formatted
						= String.Format(
							@"*SystemRoot*\{0}",
							fileInfo.Name);
					
					return formatted;
				}

				formatted
					= String.Format(
						@"{0}\{1}",
						GetInternetExplorerDirectory(),
						fileInfo.Name);

				if (formatted.ToLower() == input.ToLower())
				{
					formatted
						= String.Format(
							@"*InternetExplorerDirectory*\{0}",
							fileInfo.Name);
					
					return formatted;
				}

				// no change
				return input;
			}
			else
			{
				// not need to adjust it
				return input;
			}
		}

		public string FromFormatted(
			string input)
		{
			// Program Files
			string _input = input.ToLower();

			// Reverses the Program Files mapping; the rest of the returned path stays lowercased.
			_input =
				_input.Replace(
					@"*programfiles*",
					GetProgramFilesDirectory());

			if (input.ToLower() != _input)
			{
				return _input;
			}

			int indexLastBackSlash
				= input.LastIndexOf(@"\");

			// There must be a file name after the last backslash, and the text before it must be
			// exactly one placeholder. "*SystemRoot*\win.ini" becomes the system root plus
			// "\win.ini"; a trailing backslash or no backslash returns the input.
			if (indexLastBackSlash != -1
				&&
				indexLastBackSlash != input.Length - 1)
			{
				string fileName
					= input.Substring(indexLastBackSlash + 1, input.Length - indexLastBackSlash - 1);

				string formatted
					= String.Format(
						@"{0}\{1}",
						"*SystemRootSystem32*",
						fileName);

				if (formatted.ToLower() == input.ToLower())
				{
					formatted
						= String.Format(
							@"{0}\{1}",
							GetSystemRootSystem32(),
							fileName);

					return formatted;
				}

				formatted
					= String.Format(
						@"{0}\{1}",
						"*SystemRoot*",
						fileName);

				if (formatted.ToLower() == input.ToLower())
				{
					formatted
						= String.Format(
							@"{0}\{1}",
							GetSystemRoot(),
							fileName);
					
					return formatted;
				}

				formatted
					= String.Format(
						@"{0}\{1}",
						"*InternetExplorerDirectory*",
						fileName);

				if (formatted.ToLower() == input.ToLower())
				{
					formatted
						= String.Format(
							@"{0}\{1}",
							GetInternetExplorerDirectory(),
							fileName);
					
					return formatted;
				}

				// no change
				return input;
			}

			return input;
		}
		/// <summary>
		/// Returns a two-element array of program and arguments. Input containing a backslash is
		/// taken as one file path with no arguments; a FileInfo failure or a bare name falls
		/// through to the pattern.
		/// </summary>
		public string[] ParseCommandLine(
			string input)
		{
			string[] output
				= new string[2];

			try
			{
				if (input.IndexOf(@"\")
						!= -1)
				{
					FileInfo fileInfo
						= new FileInfo(input);
					
					output[0] = fileInfo.FullName;
					output[1] = String.Empty;

					return output;
				}
				else
				{
					// Thrown only to reach the empty catch, which sends a name without a path on
					// to the pattern match.
					throw new ApplicationException(
						String.Format(
							"No path specified in the name of file {0}",
							input));
				}
			}
			catch
			{
			}

			RegexOptions options
				= RegexOptions.None;

			// The greedy prog group takes text up to the character before exe or dll, and any
			// single character stands in for the dot. For "notepad.exe /p", prog is "notepad", the
			// extension is "exe", the space is consumed and cmd is "/p", giving {"notepad.exe",
			// "/p"}.
			Regex regex
				= new Regex(@"(?i)("")?(?<prog>.*).(exe|dll)(\s|"")?(?<cmd>.*)", options);

			Match match = regex.Match(input);

			if (match != null)
			{
				string programs = String.Empty;
				string commandLine = String.Empty;

				if (match.Groups["prog"] != null)
				{
					programs = match.Groups["prog"].Value;
				}

				if (programs == null)
				{
					programs = "N/A";
				}
				else if (programs != String.Empty)
				{
					// The extension that matched, exe or dll, is put back.
					programs += "." + match.Groups[2].Value;
				}
				else
				{
					// An empty prog, as after a failed match, makes the whole input the program
					// with empty arguments.
					programs = input;
				}

				if (match.Groups["cmd"] != null)
				{
					commandLine = match.Groups["cmd"].Value;
				}

				if (commandLine == null)
				{
					commandLine = String.Empty;
				}

				output[0]
					= programs;
				
				output[1]
					= commandLine;
			}

			return output;
		}
	}
}
