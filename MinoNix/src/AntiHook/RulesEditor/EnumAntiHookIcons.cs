namespace MinoNix.AntiHook.RulesEditor
{
	/// <summary>
	/// Indexes into FormMain's imageListAtacks.
	/// </summary>
	public enum EnumAntiHookIcons
	{
		DllAttackAllowed = 0,
		DllAttackPrevented,
		SystemAttackAllowed,
		SystemAttackPrevented,
		ProcessModificationAllowed,
		ProcessModificationPrevented
	}
}
