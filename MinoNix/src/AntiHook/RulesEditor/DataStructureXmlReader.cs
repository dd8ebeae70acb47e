namespace MinoNix.AntiHook.RulesEditor
{
	/// <summary>
	/// Names of the grid columns: each XML_TAG_* is the RuleEntry property a column binds, and
	/// each *_DISPLAY is a column header.
	/// </summary>
	public class DataStructureXmlReader
	{
		public const string XML_TAG_ENTRY_ENABLED = "EntryEnabled";
		public const string XML_TAG_ALLOWED = "Allowed";
		public const string XML_TAG_WHO_DOES_WHAT = "WhoDoesWhat";
		public const string XML_TAG_ID = "Id";

		public const string XML_TAG_ENTRY_ENABLED_DISPLAY = "Enabled";
		public const string XML_TAG_ALLOWED_DISPLAY = "Allowed";
		public const string HOST_PROCESS_NAME_DISPLAY = "Host Program";
		public const string WHAT_TO_DO_DISPLAY = "What To Do";
		public const string DLL_TO_BE_LOADED_DISPLAY = "DLL To Be Loaded";
		public const string TARGET_PROCESS_NAME_DISPLAY = "Target Program";
		public const string HOOK_ENTITY_TO_BE_INJECTED_DISPLAY = "Module Being Injected";
		public const string ENTITY_LAUNCHED_TERMINATED_DISPLAY = "Target Application";
		public const string ENTITY_CAN_DO_ANY_DISPLAY = "Program";
		public const string ID_DISPLAY = "Id";

		private DataStructureXmlReader()
		{
		}
	}
}
