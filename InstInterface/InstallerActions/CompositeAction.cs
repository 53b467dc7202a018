/*
 * Runs a list of child installer actions in order as one action and undoes them in reverse. Do
 * gives each child the shared Processor and Product and maps the child's progress range into this
 * action's range. It stops at the first child that fails, throws or is preceded by a user abort.
 * The protected actionNumber field records how far Do got, and Undo reads it to undo children from
 * that point back to the first.
 */
using System;
using System.Collections.Generic;
using InstInterface;

namespace InstInterface.InstallerActions
{
    public class CompositeAction : InstallerAction
    {
        /// <summary>
        /// Callers fill this list before Do. Each child's StartPercent is read as a 0–100 position
        /// within this action's own progress range.
        /// </summary>
        protected List<InstallerAction> actions = new List<InstallerAction>();
        public List<InstallerAction> Actions
        {
            get { return actions; }
        }

        private string customName;
        public string CustomName
        {
            get { return customName; }
            set { customName = value; }
        }

        public override bool Do()
        {
            Logger.Write(String.Format(HiddenStrings.Get(1720), Name));
            actionNumber = 0;
            while (actionNumber < actions.Count)
            {
                // Abort is checked only when a Processor is set, and only between children, never
                // while one is running.
                if (Processor != null)
                {
                    if (Processor.IsAbortedByUser)
                    {
                        // The child at actionNumber never ran, so Undo starts at the one before it.
                        actionNumber--;
                        return false;
                    }
                }
                actions[actionNumber].Processor = Processor;
                actions[actionNumber].Product = Product;
                // With this action spanning 20–60 and a child at 50, the child starts at 20 +
                // (int)(40 * 50 / 100d) = 40.
                actions[actionNumber].StartPercent = StartPercent + (int)((EndPercent - StartPercent) * actions[actionNumber].StartPercent / 100d);
                // The next child's StartPercent is still its relative value here, because only the
                // current child has been rewritten so far. The last child always ends at this
                // action's EndPercent.
                actions[actionNumber].EndPercent = actionNumber < actions.Count - 1
                    ? StartPercent + (int)((EndPercent - StartPercent) * actions[actionNumber + 1].StartPercent / 100d)
                    : EndPercent;
                try
                {
                    Logger.Write(String.Format(HiddenStrings.Get(1784), actions[actionNumber].Name));
                    bool result;
                    result = actions[actionNumber].Do();
                    Logger.Write(String.Format(HiddenStrings.Get(1848), actions[actionNumber].Name, result));
                    // A false result is turned into an exception so both failure paths share the
                    // logging and error report below.
                    if (!result)
                    {
                        throw new Exception(String.Format(HiddenStrings.Get(1920), actions[actionNumber]));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(HiddenStrings.Get(442) + Name + HiddenStrings.Get(480) + ex.GetType() + HiddenStrings.Get(2002) + ex, Logger.MessageStatus.Error);
                    Processor.InstallProcessError(HiddenStrings.Get(2008) + ex.Message);
                    // actionNumber still points at the failing child, so Undo also calls Undo on
                    // that child.
                    return false;
                }
                actionNumber++;
            }
            Logger.Write(String.Format(HiddenStrings.Get(2052), Name));
            return true;
        }

        public CompositeAction()
        {
        }

        public override string Name
        {
            // Falls back to a default name when no CustomName is set.
            get { return CustomName ?? HiddenStrings.Get(1680); }
        }

        /// <summary>
        /// Shared between Do and Undo: the index of the child that is running or last reached.
        /// </summary>
        protected int actionNumber;

        public override void Undo()
        {
            int index;
            // After a full successful run actionNumber equals actions.Count, so the last child
            // is the first one undone.
            index = Math.Min(actionNumber, actions.Count - 1);
            // Every remaining child is undone even if an earlier Undo threw. With an empty list,
            // or an abort before the first child, the index is -1 and nothing runs.
            while (index >= 0)
            {
                try
                {
                    Logger.Write(String.Format(HiddenStrings.Get(2114), actions[index].Name));
                    actions[index].Undo();
                    Logger.Write(String.Format(HiddenStrings.Get(2186), actions[index].Name));
                }
                catch (Exception ex)
                {
                    Logger.Write(String.Format(HiddenStrings.Get(2252), Name, ex), Logger.MessageStatus.Error);
                }
                index--;
            }
        }
    }
}
