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
        private static readonly BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private readonly System.Windows.Forms.Timer boxCloser = new System.Windows.Forms.Timer { Interval = 100 };

        public readonly InstallerWizardForm Form;
        public readonly WizardControl Wizard;
        public readonly List<string> Boxes = new List<string>();
        public DialogResult Answer = DialogResult.Yes;

        public WizardDriver()
        {
            boxCloser.Tick += CloseBoxes;
            boxCloser.Start();
            Form = new InstallerWizardForm();
            Wizard = Get<WizardControl>("wizardControl");
            Form.Show();
            Pump(500);
        }

        public T Get<T>(string field)
        {
            return (T)typeof(InstallerWizardForm).GetField(field, Any).GetValue(Form);
        }

        public T GetOf<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, Any).GetValue(owner);
        }

        public BaseWizardPage Page { get { return Wizard.SelectedPage; } }

        public bool At(string page) { return Page == Get<BaseWizardPage>(page); }

        public void Click(string button)
        {
            ((Button)typeof(WizardControl).GetField(button, Any).GetValue(Wizard)).PerformClick();
            Pump(200);
        }

        public void Next() { Click("NextButton"); }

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
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        private void CloseBoxes(object sender, EventArgs e)
        {
            foreach (Form open in new List<Form>(EnumerateForms()))
            {
                if (open == Form || !open.Modal)
                    continue;
                Boxes.Add(open.Text);
                open.DialogResult = Answer;
            }
        }

        private static IEnumerable<Form> EnumerateForms()
        {
            foreach (Form open in Application.OpenForms)
                yield return open;
        }

        public void Dispose()
        {
            boxCloser.Stop();
            typeof(InstallerWizardForm).GetField("loadFailed", Any).SetValue(Form, true);
            Form.Close();
            Form.Dispose();
            boxCloser.Dispose();
        }
    }
}
