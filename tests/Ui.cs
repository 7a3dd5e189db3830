using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FavoriteLinkChecker.Tests
{
    /// <summary>
    /// Drives the forms as a user would: clicks their buttons, answers the dialogs they open modally
    /// and closes the message boxes they show, keeping the boxes' texts in Messages.
    /// </summary>
    public static class Ui
    {
        static readonly List<(Type Type, Action<Form> Act)> expected = new();
        static readonly HashSet<Form> seen = new();
        static readonly System.Threading.Timer timer = new(_ => Answer(), null, 50, 50);

        public static List<string> Messages { get; } = new();

        public static T Get<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        public static void Click(Form form, string button) => Get<Button>(form, button).PerformClick();

        public static DataGridView Grid(Form screen) => Get<DataGridView>(screen, "dataGridView1");

        /// <summary>Sets the screen's timeout, clicks チェック開始 and waits for the summary, at most the given seconds.</summary>
        public static void Check(Form screen, int timeout, int seconds = 30)
        {
            screen.GetType().GetProperty("TimeoutPeriod").SetValue(screen, timeout);
            Click(screen, "btnStart");
            Until(() => Get<Label>(screen, "lblErrorNumber").Text.StartsWith("チェック完了"), seconds);
        }

        /// <summary>Starts a check, cancels it at once and waits until the screen gives its controls back.</summary>
        public static void StartAndCancel(Form screen)
        {
            Click(screen, "btnStart");
            Click(screen, "btnCancel");
            Until(() => Get<Button>(screen, "btnClose").Enabled, 2);
        }

        /// <summary>Lets the screen's shared HTTP handler accept the test server's self-signed certificate.</summary>
        public static void TrustTestCertificate(Form screen) =>
            Get<HttpClientHandler>(screen, "handler").ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;

        /// <summary>Calls one of the form's own event handlers.</summary>
        public static void Handle(Form form, string handler, EventArgs e) =>
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, e });

        /// <summary>Runs act on the next form of type T that is shown, after the caller's click opens it.</summary>
        public static void When<T>(Action<T> act) where T : Form => When(typeof(T), form => act((T)form));

        public static void When(Type type, Action<Form> act)
        {
            lock (expected)
            {
                expected.Add((type, act));
            }
        }

        /// <summary>
        /// Runs on a pool thread every 50 ms; each answer is handed to the form's own thread.
        /// </summary>
        static void Answer()
        {
            List<Form> shown;
            try
            {
                shown = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.IsHandleCreated && !seen.Contains(f)).ToList();
            }
            catch (InvalidOperationException)
            {
                return; // the list changed while it was read; the next tick reads it again
            }
            lock (expected)
            {
                Answer(shown);
            }
        }

        static void Answer(List<Form> shown)
        {
            foreach (Form form in shown)
            {
                if (form.GetType().Name == "MessageBoxForm")
                {
                    seen.Add(form);
                    Messages.Add(form.Text + ": " + form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form));
                    form.BeginInvoke(new Action(form.Close));
                    continue;
                }
                int index = expected.FindIndex(e => e.Type == form.GetType());
                if (index >= 0)
                {
                    seen.Add(form);
                    Action<Form> act = expected[index].Act;
                    expected.RemoveAt(index);
                    form.BeginInvoke(new Action(() => act(form)));
                }
            }
        }

        /// <summary>Processes messages until the condition holds; fails after the given seconds.</summary>
        public static void Until(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("condition not reached");
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
