/*
 * Receives PHP compiler diagnostics and records them as BuildMessages when Messages has been set.
 * Error and FatalError become errors, and every other severity becomes a warning.
 */
using System.Collections.Generic;
using System.Reflection;
using PHP.Core;

namespace CyneRex.LogLibrary
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class PhalangerBuildLogger : ErrorSink
    {
        public List<BuildMessage> Messages { get; set; }

        public PhalangerBuildLogger()
        {
            Messages = null;
        }
        
        protected override bool Add(int id, string message, ErrorSeverity severity, int group, string fullPath, ErrorPosition pos)
        {
            var isError = severity == ErrorSeverity.Error || severity == ErrorSeverity.FatalError;
            if (Messages != null)
            {
                Messages.Add(new BuildMessage(isError ? BuildMessageType.Error : BuildMessageType.Warning, message, fullPath, pos.FirstLine, pos.FirstColumn));
            }
            // Returns true only for Error and FatalError, whether or not Messages is set.
            return isError;
        }
        
    }
}
