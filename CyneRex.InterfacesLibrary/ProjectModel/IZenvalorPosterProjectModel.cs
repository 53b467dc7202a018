/*
 * Describes a project model to the code that uses it. It gives the project's folder, path and
 * name, its variable, list and table collections, and its profile, context, log options and
 * environment, all read-only. It also offers calls that log at three levels, read the last error,
 * run another project and expand a macro.
 */
using System;
using System.Collections.Generic;
using CyneRex.InterfacesLibrary.ProjectModel.Collections;

namespace CyneRex.InterfacesLibrary.ProjectModel
{
    public interface IZenvalorPosterProjectModel
    {
        string Directory { get; }
        string Path { get; }
        string Name { get; }
        string ProxyRules { get; }
        string TaskId { get; }
        string LastExecutedActionId { get; }
        long LastExecutedActionElapsedTime { get; }
        ILocalVariables Variables { get; }
        IGlobalVariables GlobalVariables { get; }
        ILists Lists { get; }
        ITables Tables { get; }
        IProfile Profile { get; }
        IContext Context { get; }
        ILogOptions LogOptions { get; }
        IProjectEnvironment Environment { get; }
        object Json { get; }
        object Xml { get; }

        /// <summary>
        /// Each level has two overloads, one with an extra way string. In both, showInPoster is
        /// false unless it is passed.
        /// </summary>
        void SendWarningToLog(string message, bool showInPoster = false);
        void SendErrorToLog(string message, bool showInPoster = false);
        void SendInfoToLog(string message, bool showInPoster = false);
        void SendWarningToLog(string message, string way, bool showInPoster = false);
        void SendErrorToLog(string message, string way, bool showInPoster = false);
        void SendInfoToLog(string message, string way, bool showInPoster = false);
        LastError GetLastError();
        /// <summary>
        /// Takes another project's path, string pairs as its variable mapping and two flags, and
        /// reports its outcome as a bool.
        /// </summary>
        bool ExecuteProject(string pathToProject, IEnumerable<Tuple<string, string>> varibleMapping, bool mapOnBadExist, bool passProjectContext);
        string ExecuteMacro(string text);
    }
}
