/*
 * Holds one compiler warning or error with its file, line and column. CreateFullMessage writes the
 * line and column into a bracketed block. Parse reads the two numbers back out of such text and
 * gives -1 for any value it cannot find or convert.
 */
using System;
using System.Reflection;

namespace CyneRex.LogLibrary
{
    /// <summary>
    /// Only two kinds exist, so the build loggers map every severity that is not an error to
    /// Warning.
    /// </summary>
    public enum BuildMessageType
    {
        Warning,
        Error
    }

    /// <summary>
    /// Сообщение при компиляции.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class BuildMessage
    {
        public BuildMessageType Type { get; set; }
        public string Message { get; set; }
        public string File { get; set; }
        public int Line { get; set; }
        public int Column { get; set; }

        public BuildMessage(BuildMessageType type, string message, string file, int line, int column)
        {
            this.Type = type;
            this.Message = message;
            this.File = file;
            this.Line = line;
            this.Column = column;
        }

        /// <summary>
        /// Создает расширенное сообщение.
        /// </summary>
        /// <returns>Сообщение об ошибке или предупреждении.</returns>
        public string CreateFullMessage()
        {
            if (!string.IsNullOrWhiteSpace(Message))
            {
                return string.Format("{0}. [Строка {1}; Колонка {2}]", Message, Line, Column);
            }
            else
            {
                return string.Format("[Строка {0}; Колонка {1};]", Line, Column);
            }
        }

        /// <summary>
        /// Парсит строку с номером строки и колонки на отдельные числа.
        /// </summary>
        public static void Parse(string message, out int line, out int column)
        {
            // Splitting on both brackets separates the text before the block from the text inside
            // it. "Bad. [Строка 5; Колонка 7]" gives two parts, the second being the position. A
            // block with no message before it gives one part.
            var bracketParts = message.Split(new string[] { "[", "]" }, StringSplitOptions.RemoveEmptyEntries);

            var position = string.Empty;
            // With three or more parts position stays empty, and both values come back as -1.
            if (bracketParts.Length == 1)
            {
                position = bracketParts[0];
            }
            if (bracketParts.Length == 2)
            {
                position = bracketParts[1];
            }
            // Removing the labels and semicolons turns "Строка 5; Колонка 7" into "5" and "7". Any
            // other number of pieces sets both outputs to -1.
            var numbers = position.Split(new string[] { "Строка ", " Колонка ", ";" }, StringSplitOptions.RemoveEmptyEntries);

            if (numbers.Length == 2)
            {
                // Each number is converted separately, so a bad line value still lets the column
                // come through.
                try
                {
                    line = Convert.ToInt32(numbers[0].Trim());
                }
                catch (Exception)
                {
                    line = -1;
                }

                try
                {
                    column = Convert.ToInt32(numbers[1].Trim());
                }
                catch (Exception)
                {
                    column = -1;
                }
            }
            else
            {
                line = -1;
                column = -1;
            }
        }
    }
}
