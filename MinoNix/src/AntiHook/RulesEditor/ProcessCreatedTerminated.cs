namespace MinoNix.AntiHook.RulesEditor
{
    using System;

    #region "Enum ProcessCreatedTerminatedType"
    /// <summary>
    /// Enumeration of RulesEditor.ProcessCreatedTerminatedType.
    /// </summary>
    public enum ProcessCreatedTerminatedType
    {
        /// <summary>
        /// When source process is started.
        /// </summary>
        Created = 0,

        /// <summary>
        /// When source process is terminated.
        /// </summary>
        Terminated
    }
    #endregion

    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.ProcessCreatedTerminated.
    /// </summary>
    #region "Class ProcessCreatedTerminated"
    public class ProcessCreatedTerminated : GlobalActionProcess
    {
        #region "Fields"
        /// <summary>
        /// Set only in the constructor, with no setter. A different operation needs a new entry,
        /// which also gives a different key.
        /// </summary>
        ProcessCreatedTerminatedType m_Operation;
        #endregion


        #region "Constructors"
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="operation">The operation triggered the action.</param>
        /// <param name="pathAndName">The full name of the module (including full path).</param>
        /// <param name="bAllow">If true, allow the source process to start or be started, terminate or be terminated.</param>
        public ProcessCreatedTerminated(
            ProcessCreatedTerminatedType operation,
            string pathAndName,
            bool bAllow)
            : base(pathAndName, bAllow)
        {
            m_Operation = operation;
        }
        #endregion


        #region "Properties"
        /// <summary>
        /// Gets the operation triggered the action.
        /// </summary>
        public ProcessCreatedTerminatedType Operation
        {
            get
            {
                return m_Operation;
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
            // The numeric operation prefixes the key so one module can hold both a created and a
            // terminated rule. Created gives "0:" plus FullModuleName, and Terminated gives "1:"
            // plus FullModuleName.
            return string.Format("{0}:{1}", (int)m_Operation, FullModuleName);
        }
        #endregion

    }
    #endregion

}
