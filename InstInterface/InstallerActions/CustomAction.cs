/*
 * Wraps caller-supplied delegates as an installer action, so a step's Do and Undo logic can be
 * given inline, as a lambda, without a new class. The name falls back to a default string when
 * CustomName is null.
 */
using DotNet4Replacement;
using Resources;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// <para>Defines the CustomAction class</para>
    /// </summary>
    public class CustomAction : InstallerAction
    {
        // Define the action name
        public override string Name
        {
            get { return CustomName ?? Strings.CustomAction; }
        }

        private string _customName;
        public string CustomName
        {
            get { return _customName; }
            set { _customName = value; }
        }

        private Func<bool> _doFunc;
        public Func<bool> DoFunc
        {
            get { return _doFunc; }
            set { _doFunc = value; }
        }

        private Action _undoFunc;
        public Action UndoFunc
        {
            get { return _undoFunc; }
            set { _undoFunc = value; }
        }

       public override bool Do()
        {
            // With no DoFunc set, the step reports failure by returning false.
            if(DoFunc != null)
            {
                return DoFunc();
            }

            return false;
        }

        public override void Undo()
        {
            // With no UndoFunc set, Undo does nothing.
            if (UndoFunc != null)
            {
                UndoFunc();
            }
        }
    }
}
