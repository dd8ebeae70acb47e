/*
 * Names the kinds of monitored activity a rule can cover, as bit flags that RuleEditor uses as
 * keys for its rule lists.
 */
using System;

namespace MinoNix.AntiHook.RulesEditor
{
    [FlagsAttribute]
    public enum XmlEntityType
    {
          /// <summary>
          /// Each single kind has its own bit, and three values are unions; for example,
          /// LoadAtStartup is 16 | 32 = 48.
          /// </summary>
          Unknown                          = 0
        , ProcessHost                      = 1
        , DllBeingLoaded                   = 2
        , ProcessBeingModified             = 4
        , InspectedProcessesAndModules     = (DllBeingLoaded | ProcessBeingModified)
        , DriverIsBeingInstalled           = 8
        , AppInitDLLIsBeingInstalled       = 16
        , LoadAtStartupAppIsBeingInstalled = 32
        , LoadAtStartup                    = (AppInitDLLIsBeingInstalled | LoadAtStartupAppIsBeingInstalled)
        , WindowsHook                      = 64
        , LaunchedProcess                  = 128
        , TerminatedProcess                = 256
        , LaunchedAndTerminatedProcesses   = (LaunchedProcess | TerminatedProcess)
        , CanStartAny                      = 512
        , CanBeStartedByAny                = 1024
        , CanTerminateAny                  = 2048
        , CanBeTerminatedByAny             = 4096
    }
}
