/*
 * Pairs a Windows hook code string with the name of the module being injected, reports its type as
 * WindowsHook, and maps the code to a description text.
 */
namespace MinoNix.AntiHook.RulesEditor
{
	public class WindowsHookTarget : XmlEntity
	{
		/// <summary>
		/// Held as the raw name, for example "WH_KEYBOARD", not as a numeric hook id.
		/// </summary>
		private string m_WindowsHookCode;
		private string m_ModuleBeingInjected;

		public WindowsHookTarget(string windowsHookCode, string moduleBeingInjected)
		{
			m_WindowsHookCode = windowsHookCode;
			m_ModuleBeingInjected = moduleBeingInjected;
		}

		public override XmlEntityType XmlEntityType
		{
			get { return(XmlEntityType.WindowsHook); }
		}

		public string ModuleBeingInjected
		{
			get { return(m_ModuleBeingInjected); }
		}

		public string GetWindowsHookLongDescription()
		{
			string hookCodeDesc = "Unknown";

			// Matching is exact and case-sensitive, so "wh_keyboard" falls to the default; a null
			// code also reaches the default, since a switch on a null string matches no case here.
			switch(m_WindowsHookCode)
			{
				case "WH_MSGFILTER":
					hookCodeDesc = "";
					break;
				case "WH_JOURNALRECORD":
					hookCodeDesc = "";
					break;
				case "WH_JOURNALPLAYBACK":
					hookCodeDesc = "";
					break;
				case "WH_KEYBOARD":
					hookCodeDesc = "";
					break;
				case "WH_GETMESSAGE":
					hookCodeDesc = "";
					break;
				case "WH_CALLWNDPROC":
					hookCodeDesc = "";
					break;
				case "WH_CBT":
					hookCodeDesc = "";
					break;
				case "WH_SYSMSGFILTER":
					hookCodeDesc = "";
					break;
				case "WH_MOUSE":
					hookCodeDesc = "";
					break;
				case "WH_HARDWARE":
					hookCodeDesc = "";
					break;
				case "WH_DEBUG":
					hookCodeDesc = "";
					break;
				case "WH_SHELL":
					hookCodeDesc = "";
					break;
				case "WH_FOREGROUNDIDLE":
					hookCodeDesc = "";
					break;
				case "WH_CALLWNDPROCRET":
					hookCodeDesc = "";
					break;
				case "WH_KEYBOARD_LL":
					hookCodeDesc = "";
					break;
				case "WH_MOUSE_LL":
					hookCodeDesc = "";
					break;
				default:
					hookCodeDesc = "Unknown";
					break;
			}
			// The result is the text from the matching case, or "Unknown" for any code not listed.
			return(hookCodeDesc);
		}
	}
}
