/*
 * Hosts a browser-driven scraping tool inside a form. On Load it builds an AppSession from the
 * account and the last saved category and target, then creates an AxBrowser and loads the save-to
 * list. The browser's lifecycle events hide and then show the process button, store the driver and
 * resume a run that was still processing. One button both starts and stops a run, and category,
 * limit, debug and image controls write straight into Session or the browser config. Session is
 * read by nearly every handler, so SetupForm must finish before the user acts; Browser and Driver
 * stay null until setup and driver start.
 */
using Mapster;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Contexts;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using AngleSharp;
using AngleSharp.Html.Parser;

namespace Obsalin
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public partial class FrmZensaRix : FrmWithCallBack
    {
        public Account Account;
        public FrmMenu FrmMenu;
        public int ToolId = 954;
        public string ToolCode = "";
        public string ToolName = "";
        public string UrlUtama = "";
        /// <summary>
        /// Only ResetCount, shown here, writes this counter; it sets it back to zero.
        /// </summary>
        public int CountNewMessage = 0;

        public string ctgGlobal = "";
        public bool IsDevelopment = false;
        private AxLog Log;
        private AxScrape Result;
        private AxBrowser Browser;
        private AppSession Session;
        private WebView2DevToolsContext Driver;
        private bool IsLastSessionNotCompleted = false;
        private DateTime LastUpdateSession = DateTime.Now;
        private UIContextMenuStrip mnOtherOptions;

        /// <summary>
        /// Cached list strings; the refresh and continue handlers empty it before reloading the
        /// list, so stale entries are not kept.
        /// </summary>
        private List<string> LstStr = new List<string>();
        private readonly HtmlParser Parser = new HtmlParser();

        /// <summary>
        /// Thirty-second interval; created disabled, so it does nothing until enabled elsewhere.
        /// </summary>
        private readonly System.Timers.Timer timerSaveSetting = new System.Timers.Timer()
        {
            Interval = 30000,
            Enabled = false,
        };
        /// <summary>
        /// Created disabled; OnTimerSaveToDb stops and restarts it around each save.
        /// </summary>
        private readonly System.Timers.Timer timerSaveToDb = new System.Timers.Timer()
        {
            Interval = 3000, // 3 detik
            Enabled = false,
        };

        private IContainer components = null;
        private UISplitContainer MainContainer;
        private UITabControl Tab1;
        private TabPage TabProcess;
        private TabPage TabResult;
        private TabPage TabLogs;
        private UIButton BtnProses;
        private UICheckBox IsLoadImages;
        private UIButton BtnExportToExcel;
        private UILabel LblOptions;
        private UILabel LblLimitResults;
        private UITextBox LimitResults;
        private UILabel LblData;
        private UICheckBox IsDebug;
        private UIButton BtnActions;
        private UIProcessBar Progres;
        private UIButton BtnOtherOptions;
        private UIProgressIndicator Waiting;
        private System.Windows.Forms.Timer TimerWaiting;
        private UIComboBox Category;
        private UILabel LblCategory;
        private UIButton BtnContinue;
        private UILabel LblSaveToList;
        private UIComboTreeView SaveToList;
        private UISymbolButton BtnAddList;
        private UISymbolButton BtnRefreshList;
        private UIContextMenuStrip MnActions;
        private ToolStripMenuItem MnClearCache;
        private ToolStripMenuItem MnTest;

        public FrmZensaRix(Account account, dynamic frmMenu)
        {
            InitializeComponent();
            // Setup is deferred to Load so that the designer controls and the window handle exist
            // before SetupForm touches them and calls Invoke.
            Load += (s, e) => SetupForm(account, frmMenu);
        }

        private void BtnProses_Click(object sender, EventArgs e)
        {
            // The same button toggles a run, using Session.IsProcessing as the current state.
            if (Session.IsProcessing == false)
                StartScrape();
            else
            {
                // StopScrape only updates the UI through Invoke; the full teardown is in Stop.
                StopScrape();
                AddLog(Sunny.UI.BaseConfig<TranslationText>.Current.StopByUser, global::Module1.SERT("쿤쿃쿋쿂", 737071021), true);
            }
        }

        private void BtnContinue_Click(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                // Clearing first makes SetDataList(true) rebuild from scratch; that call is not
                // awaited inside the Invoke delegate.
                LstStr.Clear();
                this.SetDataList(true);
            }));
        }

        private async void BtnAddList_Click(object sender, EventArgs e)
        {
            var frm = CreateFrmFast<FrmAddList>(this.Account);
            frm.Owner = this;
            // ShowDialog blocks until the dialog closes, so IsSave and IsOpennLink are final when
            // read.
            frm.ShowDialog();
            if (frm.IsSave)
            {
                // The list is reloaded before the link opens, so the new list is already present
                // when the page loads.
                await this.SetDataList();

                if (frm.IsOpennLink)
                {
                    // Nodes whose index is _catEvents or _catFinance open the detail_news page;
                    // any other node opens the list page. Both URLs carry the current result
                    // session id.
                    if (SaveToList.SelectedNode.NodeIndex.In(_catEvents, _catFinance))
                        this.OnResultOpenUrl(this.Result.Session, $"{this.Account.Cfg.ApiUrlMyObsaLin}/nbc/{this.Result.Session.Account.Code}/detail_news?session={this.Result.Session.Id}");
                    else
                        this.OnResultOpenUrl(this.Result.Session, $"{this.Account.Cfg.ApiUrlMyObsaLin}/nbc/{this.Result.Session.Account.Code}/list?session={this.Result.Session.Id}");
                }
            }
        }

        private async void BtnRefreshList_Click(object sender, EventArgs e)
        {
            LstStr.Clear();
            await this.SetDataList();
        }

        private void BtnExportToExcel_Click(object sender, EventArgs e)
        {
            this.Result.ExportData(global::Module1.SERT("ǆǻǠǦǯ", 229441923));
        }

        private void BtnActions_Click(object sender, EventArgs e)
        {
            BtnActions.ShowContextMenuStrip(MnActions, 0, BtnActions.Height);
        }

        private async void BtnOtherOptions_Click(object sender, EventArgs e)
        {
            if (IsDevelopment)
            {
                // In development mode the click only writes a log line and no menu is shown.
                Log?.Write(SERT("悐悆ᶛᶏᶚ匿匄匋匐匈匄"));
            }
            else
            {
                // A new menu is built on every click, so the check marks reflect the state at that
                // moment.
                mnOtherOptions?.Dispose(); // the menu of the last click
                mnOtherOptions = new UIContextMenuStrip
                {
                    UseAnimation = true,
                    UseNumber = false
                };
                var mnDevTools = new ToolStripMenuItem
                {
                    Name = "MnDevTools",
                    Checked = Browser != null && Browser.WebView.DevToolsContext != null && Browser.WebView.DevToolsContext.IsDevToolsActive,
                    Text = SERT("眩眊眘眔眏眐眊眘")
                };
                var mnLoadImages = new ToolStripMenuItem
                {
                    Name = "MnLoadImages",
                    Checked = IsLoadImages.Checked,
                    Text = SERT("睪睞眹睖睗睘睚睖眹")
                };
                var mnDebug = new ToolStripMenuItem
                {
                    Name = "MnDebug",
                    Checked = IsDebug.Checked,
                    Text = SERT("眜眞睒眎眑眊睞睒")
                };

                mnDevTools.Click += (s, h) => this.OpenDevToolsWindow();
                // Toggling the checkboxes rather than the config fires their CheckedChanged
                // handlers, which apply the change.
                mnLoadImages.Click += (s, h) => this.IsLoadImages.Checked = !this.IsLoadImages.Checked;
                mnDebug.Click += (s, h) => this.IsDebug.Checked = !this.IsDebug.Checked;

                mnOtherOptions.Items.AddRange(new ToolStripItem[]
                {
                    mnDevTools,
                    mnLoadImages,
                    mnDebug
                });
                BtnOtherOptions.ShowContextMenuStrip(mnOtherOptions, 0, BtnOtherOptions.Height);
            }
        }

        private async void MnClearCache_Click(object sender, EventArgs e)
        {
            await this.Browser.Driver.ClearBrowserCache();
        }

        private void MnTest_Click(object sender, EventArgs e)
        {
        }

        private async void Category_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Non-numeric values, such as while the combo is still binding, are ignored. A value
            // of "07" is stored as "7" because it passes through Convert.ToInt32.
            if (StringHelper.IsNumber(this.Category.SelectedValue))
            {
                this.Session.Category = Convert.ToInt32(this.Category.SelectedValue).ToString();
                await this.SetDataList();
            }
        }

        private void LimitResults_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Handled stops the text box from processing Enter itself, and the key then acts
                // like a click on the process button.
                e.Handled = true;
                BtnProses_Click(this, e);
            }
        }

        private void LimitResults_TextChanged(object sender, EventArgs e)
        {
            // Empty or non-numeric text leaves the previous TargetLimit unchanged, so clearing the
            // box does not reset the limit.
            if (string.IsNullOrEmpty(LimitResults.Text) == false)
            {
                if (StringHelper.IsNumber(LimitResults.Text)) Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
            }
        }

        private void IsDebug_CheckedChanged(object sender, EventArgs e)
        {
            Session.IsDebug = IsDebug.Checked;
            if (Browser != null) Browser.Cfg.IsDebug = IsDebug.Checked;
        }

        private void IsLoadImages_CheckedChanged(object sender, EventArgs e)
        {
            if (Browser != null)
            {
                Browser.Cfg.IsAllowImages = IsLoadImages.Checked;
                // A reload is needed because the image setting only affects requests made after it
                // changes.
                Browser.WebView.Reload();
            }
        }

        private void TimerWaiting_Tick(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                this.Waiting.Visible = false;
                this.BtnProses.Visible = true;
                // The timer turns itself off, so each Enabled = true gives a single tick that
                // hides the indicator and restores the button.
                this.TimerWaiting.Enabled = false;
            }));
        }

        private void OnBrowserInitiated()
        {
            // Any exception from Invoke, for example when the form is closing, is ignored so that
            // browser start-up goes on.
            try { Invoke(new Action(() => this.BtnProses.Visible = false)); } catch { }
        }

        private async void OnBrowserReady()
        {
            // The session is saved with false before MountSession runs, and the process button is
            // shown again at that point.
            this.SaveSession(false);
            this.BtnProses.Visible = true;
            this.MountSession();
        }

        private async void OnDriverInitiated()
        {
            // Untuk menampilkan Web Browser
            MainContainer.Panel1.Controls.Add(Browser.WebView);
            // The driver is cached here; Stop disposes it.
            Driver = Browser.Driver;
            BtnProses.Enabled = true;
            // If the session was still processing when the driver started, the run resumes through
            // AddNext.
            if (Session.IsProcessing) AddNext();
        }

        private void OnResponseFiltered(object sender, ObsalinEventArgs e)
        {
        }

        private void OnResultOpenUrl(object sender, string e)
        {
            Browser.WebView.Source = new Uri(e);
        }

        private void OnTimerSaveToDb(object source, EventArgs e)
        {
            try
            {
                // Stopping the timer during the save keeps ticks from overlapping. Restarting it
                // in finally keeps saving going after a failure, so each save starts at least 3
                // seconds after the previous one ends.
                timerSaveToDb.Stop();
                this.SaveToMyObsaLin();
            }
            catch { } // NoAction
            finally
            {
                timerSaveToDb.Start();
            }
        }

        private async void SetupForm(Account account, object frmMenu)
        {
            // The step value tells the error log which stage failed: 1 covers session creation,
            // session load, browser setup and the form-ready call, and 2 covers loading the list.
            int step = 0;
            this.Account = account;
            this.FrmMenu = frmMenu as FrmMenu;
            try
            {
                step = 1;
                this.Session = new AppSession()
                {
                    Cfg = account.Cfg.Clone(),
                    Account = account,
                    Category = AppConfigHelper.LastCategory(),
                    Target = AppConfigHelper.LastTarget()
                };
                this.LoadSession();

                // Setup Browser
                this.SetupBrowser();

                // On Form Ready
                this.OnSetupFormSuccess(this.Account, this.FrmMenu);

                // Set Data List
                step = 2;
                // Errors from this await are caught by the catch block because the await is inside
                // the try.
                await this.SetDataList();
            }
            catch (Exception ex)
            {
                AddLog(String.Format(global::Module1.SERT("կՙՈՉՌվՎՓՋՏՙՎԜՏՈՙՌԜՇԌՁԜԆԜՇԍՁ", 751568188), step, ex.Message), global::Module1.SERT("枦枑枑枌枑", 773285859), true);
            }
        }

        private void SetupBrowser()
        {
            int step = 0;
            try
            {
                step = 1;
                // The session folder is built from App.PathSessions, the account code and the
                // account id, so each account gets its own browser profile.
                string Folder = String.Concat(App.PathSessions, this.Account.Code, global::Module1.SERT("쾺", 1967050647), this.Account.Id, global::Module1.SERT("読", 2066909937));
                string cId = GetCategoryId(Session.Category);
                // The opening URL is UrlUtama followed by the id of the session's current
                // category.
                string Url = UrlUtama + global::Module1.SERT("\uee52", 545517181) + cId;
                ObsalinBrowserConfig Cfg = new ObsalinBrowserConfig()
                {
                    IsDefaultImageDetection = true,
                    SessionFolder = Folder,
                    OpeningUrl = Url,
                    AutoInitBrowser = false,
                    AutoInitDriver = false,
                    AutoOpenDevTools = false,
                    IsAllowImages = IsLoadImages.Checked,
                    DeleteFolderBeforeStart = false,
                    IsDebug = IsDebug.Checked,
                };
                this.Browser = new AxBrowser(Cfg);
                step = 2;
                Browser.BrowserInitiated += OnBrowserInitiated;
                Browser.BrowserReady += OnBrowserReady;
                Browser.DriverInitiated += OnDriverInitiated;
                Browser.ResponseFiltered += OnResponseFiltered;
                step = 3;
                MainContainer.Panel1.Controls.Add(Browser.WebView);
            }
            catch (Exception ex)
            {
                AddLog(String.Format(global::Module1.SERT("կՙՈՉՌվՎՓՋՏՙՎԜՏՈՙՌԜՇԌՁԜԆԜՇԍՁ", 751568188), step, ex.Message), global::Module1.SERT("枦枑枑枌枑", 773285859), true);
            }
        }

        private async void StartScrape()
        {
            // The UI is switched first, then the session is saved, and only then does Result start
            // with that saved session.
            StartScrapeUI();
            SaveSession();
            this.Result.Start(this.Session);
        }

        private void StopScrape()
        {
            Invoke(new Action(() => StopScrapeUI()));
        }

        public void Stop()
        {
            // The flag is cleared first so that a late OnDriverInitiated does not call AddNext.
            // After that, log, result, driver and browser are shut down in that order, and each is
            // skipped if it is null.
            Session.IsProcessing = false;
            this.Log?.Stop();
            Result?.Stop();
            Driver?.DisposeAsync();
            Browser?.DisposeBrowser();
        }

        public void ResetCount()
        {
            this.CountNewMessage = 0;
        }
    }
}
