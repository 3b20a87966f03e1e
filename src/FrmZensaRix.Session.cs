/*
 * Keeps the session in a JSON file per account and tool, fetches the target lists from the API
 * into the tree, switches the controls between running and idle, and sends pending results to the
 * chosen lists. LoadSession and SaveSession share that file, with writes serialized by
 * sessionFileLock; SaveToMyObsaLin runs under saveToDbLock and marks what it handled with Progres
 * 2 so later calls skip it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sunny.UI;

namespace Obsalin
{
    public partial class FrmZensaRix
    {
        private const int _catEvents = 1;
        private const int _catFinance = 2;
        /// <summary>
        /// Holds the method name, "GetList", which StartScrapeUI stores as the session's last
        /// process.
        /// </summary>
        private const string ProcessGetList = nameof(GetList);
        /// <summary>
        /// One client is shared by every form instance for both the list and the lead requests.
        /// </summary>
        private static readonly HttpClient Api = new HttpClient();
        private readonly object sessionFileLock = new object();
        private readonly object saveToDbLock = new object();

        /// <summary>
        /// For example, account code A1 and tool code T give A1_T.json in the sessions folder.
        /// </summary>
        private string SessionFile => Path.Combine(App.PathSessions, $"{Account.Code}_{ToolCode}.json");

        // Reads the last saved session: its settings always, the rest when it was left unfinished.
        private void LoadSession()
        {
            if (File.Exists(SessionFile))
            {
                var last = JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(SessionFile));
                // The stored account is replaced by the current one, and the settings are taken
                // even from a finished session.
                last.Account = Account;
                Session.Cfg = last.Cfg;
                if (last.IsProcessing)
                {
                    // Reset so the restored session starts stopped; the flag makes MountSession
                    // ask whether to continue.
                    last.IsProcessing = false;
                    Session = last;
                    IsLastSessionNotCompleted = true;
                }
            }
            Log.Datas = Session.Logs;
            Result.Start(Session);
        }

        private void SaveSession(bool updateTime = true)
        {
            try
            {
                // Passing false keeps a LastUpdate the caller has just set.
                if (updateTime) Session.LastUpdate = DateTime.UtcNow;
                lock (sessionFileLock)
                {
                    Directory.CreateDirectory(App.PathSessions);
                    File.WriteAllText(SessionFile, JsonConvert.SerializeObject(Session, Formatting.Indented));
                }
            }
            catch (Exception ex)
            {
                // A failed write is only logged, so the caller carries on with the file left as it
                // was.
                AddLog(ex.Message, "Error", true);
            }
        }

        public async Task SetDataList(bool resume = false)
        {
            try
            {
                // Each list from the API becomes a top-level node, checked when its id is in
                // Session.ListIds.
                var json = await Api.GetStringAsync($"{Account.Cfg.ApiUrlMyObsaLin}/api/lists?account={Uri.EscapeDataString(Account.Code)}");
                SaveToList.Nodes.Clear();
                foreach (var list in JsonConvert.DeserializeObject<List<RequestPost>>(json))
                    SaveToList.Nodes.Add(new TreeNode(list.text) { Name = list.id, Checked = Session.ListIds.Contains(list.id) });
            }
            catch (Exception ex)
            {
                AddLog(ex.Message, "Error", true);
                // A failed fetch returns before the resume steps, so nothing is started.
                return;
            }
            if (resume)
            {
                LockControls(true);
                BtnContinue.Visible = false;
                Session.IsProcessing = true;
                timerSaveSetting.Enabled = timerSaveToDb.Enabled = true;
                // Resuming goes straight to GetDetail with both timers on, without listing again.
                GetDetail();
            }
        }

        private void LockControls(bool locked)
        {
            foreach (var control in new Control[] { Category, LimitResults, SaveToList, BtnAddList, BtnRefreshList, BtnOtherOptions, BtnActions })
                control.Enabled = !locked;
            BtnProses.Text = locked ? BaseConfig<TranslationText>.Current.Stop : BaseConfig<TranslationText>.Current.Start;
        }

        private void StopScrapeUI()
        {
            Session.IsProcessing = false;
            timerSaveSetting.Enabled = timerSaveToDb.Enabled = false;
            LockControls(false);
            BtnProses.Enabled = true;
            Progres.Visible = true;
            Task.Run(() =>
            {
                // Runs off the UI thread because SaveToMyObsaLin blocks on its request; any error
                // is dropped.
                try { SaveToMyObsaLin(); } catch { } // the last results still unsaved
            });
        }

        private void ShowResult(Lead lead, TabResult tabResult)
        {
            Result.ShowLead(lead, tabResult);
            BtnExportToExcel.Visible = true;
        }

        private void ShowDetail()
        {
            Tab1.SelectedTab = TabResult;
        }

        private void OpenDevToolsWindow()
        {
            Browser.WebView.CoreWebView2.OpenDevToolsWindow();
        }

        // Sends the results not yet saved to the lists chosen in SaveToList; one save at a time, so
        // the last save at stop and a timer tick never send the same results twice.
        private void SaveToMyObsaLin()
        {
            lock (saveToDbLock)
            {
                List<Lead> pending;
                // The pending results are copied under the list's lock, so the request works on a
                // snapshot.
                lock (Result.Datas) pending = Result.Datas.Where(x => x.Progres < 2).ToList();
                var ignored = pending.Where(x => Session.Cfg.IsSaveOnlyHasPhone && string.IsNullOrEmpty(x.Phone)).ToList();
                var leads = pending.Except(ignored).ToList();
                // With no list chosen the leads stay pending, while the phoneless ones below are
                // still counted and marked.
                if (leads.Count > 0 && Session.ListIds.Count > 0)
                {
                    var body = JsonConvert.SerializeObject(new { listIds = Session.ListIds, leads });
                    var response = Api.PostAsync($"{Account.Cfg.ApiUrlMyObsaLin}/api/leads?account={Uri.EscapeDataString(Account.Code)}", new StringContent(body, Encoding.UTF8, "application/json")).Result;
                    // EnsureSuccessStatusCode throws on a non-success status before any lead is
                    // marked, so those leads are sent again on the next call.
                    var answer = JObject.Parse(response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result);
                    Session.JmlInsert += (int)answer["insert"];
                    Session.JmlUpdate += (int)answer["update"];
                    Session.JmlIgnored += (int)answer["ignored"];
                    leads.ForEach(x => x.Progres = 2);
                }
                Session.JmlIgnored += ignored.Count;
                ignored.ForEach(x => x.Progres = 2);
            }
        }
    }
}
