/*
 * Runs the tool's main form on the test's own thread and waits for it to be ready before running a
 * test body against it. Private fields and methods are reached by reflection, and clicks are
 * queued so they run while Pump drives the message loop. During each pump a timer records and
 * answers every new modal dialog. AddList and Leads call the HTTP service whose base URL comes
 * from app settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Obsalin;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Obsalin.Tests
{
    // Opens the tool as Program does and drives it on the test's thread; modal dialogs are answered by Answer.
    static class Ui
    {
        /// <summary>
        /// Holds one entry per modal dialog seen: the texts of its top-level controls joined by
        /// "|". It is cleared by With and quoted in timeout messages.
        /// </summary>
        public static readonly List<string> Dialogs = new List<string>();
        public static Func<Form, bool> Answer = f => true;
        public static readonly string Api = System.Configuration.ConfigurationManager.AppSettings["ApiUrlMyObsaLin"];
        /// <summary>
        /// Remembers the dialogs already handled, so a dialog still open on later ticks is recorded
        /// and clicked only once. It is never cleared.
        /// </summary>
        private static readonly HashSet<Form> answered = new HashSet<Form>();

        public static void With(Action<FrmZensaRix> body, bool freshSession = true, Func<Form, bool> answer = null)
        {
            // Points sessions at a new, empty temp folder that ends with a separator, so saved
            // sessions do not carry over between tests.
            if (freshSession) App.PathSessions = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            // With this context, awaits inside the tool resume on this thread, and they only
            // proceed while Pump is running.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Dialogs.Clear();
            Answer = answer ?? (f => true);
            var frm = Program.CreateTool();
            try
            {
                frm.Show();
                // The form counts as ready once BtnProses is both enabled and visible, and it has
                // up to 60 seconds to get there.
                Pump(() => Get<Button>(frm, "BtnProses").Enabled && Get<Button>(frm, "BtnProses").Visible, 60);
                body(frm);
            }
            finally
            {
                frm.Close();
                frm.Dispose();
            }
        }

        public static T Get<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);

        public static object Call(object owner, string name, params object[] args) =>
            owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(owner, args);

        /// <summary>
        /// The click is queued rather than run at once, so a modal dialog it opens is shown inside
        /// the caller's next Pump, where the timer can answer it.
        /// </summary>
        public static void Click(Form frm, object item) =>
            frm.BeginInvoke(new Action(() => { if (item is Button button) button.PerformClick(); else ((ToolStripItem)item).PerformClick(); }));

        public static void Pump(Func<bool> until, int seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            using (var timer = new System.Windows.Forms.Timer { Interval = 200, Enabled = true })
            {
                timer.Tick += (s, e) =>
                {
                    // The list is copied first because clicking a button can close a dialog and
                    // change OpenForms.
                    foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && answered.Add(f)).ToList())
                    {
                        Dialogs.Add(string.Join("|", dialog.Controls.Cast<Control>().Select(c => c.Text)));
                        (Answer(dialog) ? dialog.AcceptButton : dialog.CancelButton)?.PerformClick();
                    }
                };
                while (!until())
                {
                    if (DateTime.Now > end) throw new TimeoutException("waited " + seconds + " s; dialogs: " + string.Join(" / ", Dialogs));
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
            }
        }

        public static T Await<T>(System.Threading.Tasks.Task<T> task)
        {
            // Result is read only after the task completes, so a faulted task throws an
            // AggregateException here.
            Pump(() => task.IsCompleted, 30);
            return task.Result;
        }

        /// <summary>
        /// This overload only waits for completion and does not rethrow the task's exception.
        /// </summary>
        public static void Await(System.Threading.Tasks.Task task) => Pump(() => task.IsCompleted, 30);

        public static string AddList(string name)
        {
            using (var http = new HttpClient())
            {
                var body = new StringContent("{\"text\":\"" + name + "\",\"type\":\"list\"}", Encoding.UTF8, "application/json");
                // Blocks until the response arrives and returns its "id" field as a string.
                return (string)JObject.Parse(http.PostAsync(Api + "/api/lists?account=demo", body).Result.Content.ReadAsStringAsync().Result)["id"];
            }
        }

        public static JArray Leads(string listId)
        {
            using (var http = new HttpClient())
                return JArray.Parse(http.GetStringAsync(Api + "/api/leads?list=" + listId).Result);
        }
    }
}
