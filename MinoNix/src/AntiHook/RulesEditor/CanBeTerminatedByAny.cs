namespace MinoNix.AntiHook.RulesEditor
{
    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.CanBeTerminatedByAny.
    /// </summary>
    #region "Class CanBeTerminatedByAny"
    public class CanBeTerminatedByAny : GlobalActionProcess
    {

        #region "Constructors"
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="pathAndName">The full name of the module (including full path).</param>
        /// <param name="bAllow">If true, allow the source process to start or be started, terminate or be terminated.</param>
        public CanBeTerminatedByAny(string pathAndName, bool bAllow)
            : base(pathAndName, bAllow)
        {
        }
        #endregion

    }
    #endregion

}
