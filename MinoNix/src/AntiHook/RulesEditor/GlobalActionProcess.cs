namespace MinoNix.AntiHook.RulesEditor
{
    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.GlobalActionProcess.
    /// </summary>
    #region "Class GlobalActionProcess"
    public class GlobalActionProcess : ProcessBase
    {
        #region "Fields"
        /// <summary>
        /// True permits the action that the derived class stands for, and false denies it.
        /// </summary>
        protected bool m_bAllow;
        #endregion


        #region "Constructors"
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="pathAndName">The full name of the module (including full path).</param>
        /// <param name="bAllow">If true, allow the source process to start or be started, terminate or be terminated.</param>
        public GlobalActionProcess(string pathAndName, bool bAllow)
            : base(pathAndName)
        {
            m_bAllow = bAllow;
        }
        #endregion


        #region "Properties"
        /// <summary>
        /// Gets/sets If true, allow the source process to start or be started, terminate or be terminated.
        /// </summary>
        public bool Allow
        {
            get
            {
                return m_bAllow;
            }
            set
            {
                m_bAllow = value;
            }
        }
        #endregion


        #region "Methods"
        /// <summary>
        /// get key used for find.
        /// </summary>
        /// <returns>the key used for find</returns>
        public override string Get_Key()
        {
            // The key is the full module name alone, so two entries for the same module share a
            // key. ProcessCreatedTerminated adds the operation to its key to keep its rules apart.
            return FullModuleName;
        }
        #endregion

    }
    #endregion

}
