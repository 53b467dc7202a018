// Stand-in for PHP.Core.ErrorSink, ErrorSeverity and ErrorPosition of the Phalanger PHP compiler
// (PhpNetCore.dll), which no package registry serves. The compiler hands every diagnostic to an
// ErrorSink; here Report does that, passes it to the sink's Add and counts what Add returns.
namespace PHP.Core
{
    public enum ErrorSeverity
    {
        Information,
        Warning,
        WarningAsError,
        Error,
        FatalError
    }

    public struct ErrorPosition
    {
        public int FirstLine;
        public int FirstColumn;
        public int LastLine;
        public int LastColumn;

        public ErrorPosition(int firstLine, int firstColumn, int lastLine, int lastColumn)
        {
            FirstLine = firstLine;
            FirstColumn = firstColumn;
            LastLine = lastLine;
            LastColumn = lastColumn;
        }
    }

    public abstract class ErrorSink
    {
        public int ErrorCount { get; private set; }
        public int WarningCount { get; private set; }

        public void Report(int id, string message, ErrorSeverity severity, int group, string fullPath, ErrorPosition pos)
        {
            if (Add(id, message, severity, group, fullPath, pos))
                ErrorCount++;
            else
                WarningCount++;
        }

        protected abstract bool Add(int id, string message, ErrorSeverity severity, int group, string fullPath, ErrorPosition pos);
    }
}
