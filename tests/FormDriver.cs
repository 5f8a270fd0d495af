using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Evmeria.Orpheus.IM1.Harness.Tests
{
    /// <summary>
    /// Drives an IM1HarnessForm, created but not shown, through its own handlers, as a click would.
    /// </summary>
    public static class FormDriver
    {
        public static IM1HarnessForm Create()
        {
            // As under a debugger: a control touched off its own thread throws.
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = true;
            IM1HarnessForm form = new IM1HarnessForm();
            // The handle lets the tickers' and callbacks' threads hand their work to this thread.
            IntPtr handle = form.Handle;
            return form;
        }

        public static void Call(IM1HarnessForm form, string handler)
        {
            typeof(IM1HarnessForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        public static T Control<T>(IM1HarnessForm form, string name)
        {
            return (T)typeof(IM1HarnessForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static string Log(IM1HarnessForm form)
        {
            return Control<TextBox>(form, "textBoxLogging").Text;
        }

        /// <summary>Runs the form's messages until the log holds the text or the time is up.</summary>
        public static string WaitForLog(IM1HarnessForm form, string text, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Log(form).Contains(text) && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return Log(form);
        }

        /// <summary>Answers every message box with OK, and keeps its text, until the form is disposed.</summary>
        public static List<string> AnswerMessageBoxes(IM1HarnessForm form)
        {
            List<string> texts = new List<string>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            form.Disposed += (s, e) => timer.Dispose();
            return texts;
        }
    }
}
