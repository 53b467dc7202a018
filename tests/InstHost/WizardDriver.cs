/*
 * Gives the tests one place to build the wizard form, reach its private fields by name, press its
 * wizard buttons and pump Windows Forms messages on the test thread. Every click and wait runs
 * Application.DoEvents, which is also what lets the MessageBoxes timer fire and answer modal
 * boxes. Dispose closes the form before it stops the box answerer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraWizard;
using InstHost;

namespace Tests.InstHostWizard
{
    /// <summary>
    /// Drives a real InstallerWizardForm on the test thread: clicks its buttons, pumps its
    /// messages and answers the message boxes it opens.
    /// </summary>
    internal sealed class WizardDriver : IDisposable
    {
        /// <summary>
        /// Private and public instance fields alike, since the tests read the form's designer
        /// fields.
        /// </summary>
        private static readonly BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private readonly MessageBoxes boxes = new MessageBoxes();

        public readonly InstallerWizardForm Form;
        public readonly WizardControl Wizard;

        public List<string> Boxes { get { return boxes.Captions; } }

        public WizardDriver()
        {
            // Pumping half a second after Show lets the form load and show its first page before a
            // test looks at it.
            Form = new InstallerWizardForm();
            Wizard = Get<WizardControl>("wizardControl");
            Form.Show();
            Pump(500);
        }

        public T Get<T>(string field)
        {
            // Looks the field up on InstallerWizardForm itself, so a misspelt name throws
            // NullReferenceException rather than returning a default.
            return (T)typeof(InstallerWizardForm).GetField(field, Any).GetValue(Form);
        }

        public T GetOf<T>(object owner, string field)
        {
            // Uses the owner's runtime type, so fields of nested controls such as grids and
            // buttons can be reached.
            return (T)owner.GetType().GetField(field, Any).GetValue(owner);
        }

        public BaseWizardPage Page { get { return Wizard.SelectedPage; } }

        /// <summary>
        /// True when the selected page is the page stored in the named field.
        /// </summary>
        public bool At(string page) { return Page == Get<BaseWizardPage>(page); }

        /// <summary>
        /// The wizard's buttons are fields of WizardControl reached by name, such as NextButton or
        /// CancelButton; 200 ms of pumping after the click lets the page change.
        /// </summary>
        public void Click(string button)
        {
            ((Button)typeof(WizardControl).GetField(button, Any).GetValue(Wizard)).PerformClick();
            Pump(200);
        }

        public void Next() { Click("NextButton"); }

        /// <summary>
        /// Always pumps for the full time; WaitFor is the choice when a condition can end the wait
        /// early.
        /// </summary>
        public void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public bool WaitFor(Func<bool> condition, int seconds = 90)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // The condition is tested before the deadline, so one that is already true returns
            // true at once; otherwise it returns false once the seconds have passed, 90 by
            // default.
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public void Dispose()
        {
            typeof(InstallerWizardForm).GetField("loadFailed", Any).SetValue(Form, true);
            Form.Close();
            Form.Dispose();
            // The boxes are disposed last, so any box opened while the form closes is still
            // answered.
            boxes.Dispose();
        }
    }

    /// <summary>
    /// Answers Yes to every modal box opened on the test thread and keeps their captions.
    /// </summary>
    internal sealed class MessageBoxes : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks on the thread that pumps messages, so every 100 ms it fires
        /// during DoEvents and inside modal box loops.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        public readonly List<string> Captions = new List<string>();

        public MessageBoxes()
        {
            timer.Tick += (sender, e) =>
            {
                // OpenForms is copied first because answering a form can close it and change the
                // collection while it is being walked.
                var open = new List<Form>();
                foreach (Form form in Application.OpenForms)
                    open.Add(form);
                foreach (Form form in open)
                {
                    if (!form.Modal)
                        continue;
                    Captions.Add(form.Text);
                    // Setting DialogResult on a modal form ends its modal loop, closing it with
                    // Yes.
                    form.DialogResult = DialogResult.Yes;
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
