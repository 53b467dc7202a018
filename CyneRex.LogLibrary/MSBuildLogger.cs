/*
 * Collects MSBuild warnings and errors into a list supplied by the caller, turning each event into
 * a BuildMessage with its file, line and column.
 */
using System.Collections.Generic;
using System.Reflection;

using Microsoft.Build.Framework;

namespace CyneRex.LogLibrary
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class MSBuildLogger : ILogger
    {
        private readonly List<BuildMessage> _messages;

        public LoggerVerbosity Verbosity { get; set; }

        public string Parameters { get; set; }

        /// <summary>
        /// Only the warning and error handlers add anything; the project start and finish handlers
        /// do nothing.
        /// </summary>
        public void Initialize(IEventSource eventSource)
        {
            eventSource.ProjectStarted += ProjectStarted;
            eventSource.ProjectFinished += ProjectFinished;
            eventSource.WarningRaised += WarningRaised;
            eventSource.ErrorRaised += ErrorRaised;
        }

        /// <summary>
        /// The list is kept by reference, so the caller reads the collected messages from its own
        /// list after the build.
        /// </summary>
        public MSBuildLogger(List<BuildMessage> list)
        {
            _messages = list;
        }

        public void Shutdown() { }

        public void ProjectStarted(object sender, ProjectStartedEventArgs e) { }

        public void ProjectFinished(object sender, ProjectFinishedEventArgs e) { }

        public void WarningRaised(object sender, BuildWarningEventArgs e)
        {
            _messages.Add(new BuildMessage(BuildMessageType.Warning, e.Message, e.File, e.LineNumber, e.ColumnNumber));
        }

        public void ErrorRaised(object sender, BuildErrorEventArgs e)
        {
            _messages.Add(new BuildMessage(BuildMessageType.Error, e.Message, e.File, e.LineNumber, e.ColumnNumber));
        }
    }
}
