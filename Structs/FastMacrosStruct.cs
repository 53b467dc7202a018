/*
 * Serializable pair of an integer and a macro string, each exposed by a property that reads or
 * writes its field without checks.
 */
using System;
namespace Structs
{
    [Serializable]
    public class FastMacrosStruct
    {
        private int number;
        /// <summary>
        /// Starts empty rather than null, though the setter still accepts null.
        /// </summary>
        private string macros = string.Empty;

        public int Number
        {
            get
            {
                return this.number;
            }
            set
            {
                this.number = value;
            }
        }

        public string Macros
        {
            get
            {
                return this.macros;
            }
            set
            {
                this.macros = value;
            }
        }

    }
}
