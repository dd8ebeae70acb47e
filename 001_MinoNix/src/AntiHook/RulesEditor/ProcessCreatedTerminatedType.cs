namespace MinoNix.AntiHook.RulesEditor
{
    /// <summary>
    /// Created is explicitly 0, so it is the default value of this enum.
    /// </summary>
    public enum ProcessCreatedTerminatedType
    {
        Created = 0
        , Terminated
    }
}
