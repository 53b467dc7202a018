/*
 * Implements IZenvalorPosterProjectModel with fixed values. Directory, Path, Name and ProxyRules
 * return constant strings, and Variables returns one FakeLocalVariables object. The six log
 * methods forward to InternalError.PutError: warnings map to ErrorType.path, errors to
 * ErrorType.wrong and info to ErrorType.info. The optional way argument is passed through, or an
 * empty string when it is absent, and showInPoster is ignored. Every other property and method
 * throws NotImplementedException when read or called.
 */
using System;
using System.Collections.Generic;
using CyneRex.InterfacesLibrary.ProjectModel;
using CyneRex.InterfacesLibrary.ProjectModel.Collections;
using CyneRex.LogLibrary;

namespace Global.Fake
{
    /// <summary>
    /// Besides being Serializable, the class derives from MarshalByRefObject, so across an
    /// application domain boundary it is reached through a proxy rather than copied.
    /// </summary>
    [Serializable]
    public class FakeProjectModel: MarshalByRefObject, IZenvalorPosterProjectModel
    {
        public string Directory
        {
            get
            {
                return "FakeProjectDirectory";
            }
        }

        public string Path
        {
            get
            {
                // Built from Directory, so the result is "FakeProjectDirectory\" with a trailing
                // backslash.
                return Directory + "\\";
            }
        }

        /// <summary>
        /// Created once per model instance, so every read of Variables returns this same object.
        /// </summary>
        private readonly FakeLocalVariables _vars = new FakeLocalVariables();

        public ILocalVariables Variables
        {
            get
            {
                return _vars;
            }
        }

        public IGlobalVariables GlobalVariables
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public ILists Lists
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string Name
        {
            get
            {
                return "FakeName";
            }
        }

        public ITables Tables
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public IProfile Profile
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string ProxyRules
        {
            get
            {
                return "FakeProxyRules";
            }
        }

        public IContext Context
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string TaskId
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Warnings are recorded with ErrorType.path. The way and final arguments are empty strings
        /// here, and showInPoster has no effect.
        /// </summary>
        public void SendWarningToLog(string message, bool showInPoster = false)
        {
            InternalError.PutError(InternalErrorStruct.ErrorType.path, "", message, "");
        }

        public void SendErrorToLog(string message, bool showInPoster = false)
        {
            InternalError.PutError(InternalErrorStruct.ErrorType.wrong, "", message, "");
        }

        public void SendInfoToLog(string message, bool showInPoster = false)
        {
            InternalError.PutError(InternalErrorStruct.ErrorType.info, "", message, "");
        }

        /// <summary>
        /// The overloads that take way pass it as the second PutError argument in place of the
        /// empty string. The message stays third.
        /// </summary>
        public void SendWarningToLog(string message, string way, bool showInPoster = false)
        {
            InternalError.PutError(InternalErrorStruct.ErrorType.path, way, message, "");
        }

        public void SendErrorToLog(string message, string way, bool showInPoster = false)
        {
            InternalError.PutError(InternalErrorStruct.ErrorType.wrong, way, message, "");
        }

        public void SendInfoToLog(string message, string way, bool showInPoster = false)
        {
            InternalError.PutError(InternalErrorStruct.ErrorType.info, way, message, "");
        }

        public LastError GetLastError()
        {
            throw new NotImplementedException();
        }

        public bool ExecuteProject(string pathToProject, IEnumerable<Tuple<string, string>> varibleMapping, bool mapOnBadExist, bool passProjectContext)
        {
            throw new NotImplementedException();
        }

        public ILogOptions LogOptions
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string ExecuteMacro(string text)
        {
            throw new NotImplementedException();
        }

        public string LastExecutedActionId
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public long LastExecutedActionElapsedTime
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public object Json
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public object Xml
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public IProjectEnvironment Environment
        {
            get
            {
                throw new NotImplementedException();
            }
        }
    }
}
