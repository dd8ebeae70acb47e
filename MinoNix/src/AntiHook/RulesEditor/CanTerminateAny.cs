namespace MinoNix.AntiHook.RulesEditor
{
    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.CanTerminateAny.
    /// </summary>
    #region "Class CanTerminateAny"
    public class CanTerminateAny : GlobalActionProcess
    {

        #region "Constructors"
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="pathAndName">The full name of the module (including full path).</param>
        /// <param name="bAllow">If true, allow the source process to start or be started, terminate or be terminated.</param>
        public CanTerminateAny(string pathAndName, bool bAllow)
            : base(pathAndName, bAllow)
        {
        }
        #endregion

    }
    #endregion

}
