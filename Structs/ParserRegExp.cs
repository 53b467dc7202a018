/*
 * Holds a name and a regular-expression string and raises a change event after each assignment so
 * subscribers can react.
 */
using System;
namespace Structs
{
    public class ParserRegExp
    {
        private string name = string.Empty;

        private string regexp = string.Empty;

        public event System.EventHandler NameChanged;
        public event System.EventHandler RegExpChanged;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                // Fires on every set, even when the value is unchanged; the field is updated
                // first, so handlers read the new value.
                if (NameChanged != null) NameChanged(this, new EventArgs());
            }
        }

        public string RegExp
        {
            get
            {
                return regexp;
            }
            set
            {
                regexp = value;
                if (RegExpChanged != null) RegExpChanged(this, new EventArgs());
            }
        }

    }
}
