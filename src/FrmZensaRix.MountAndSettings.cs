/*
 * Prepares the form once a session is loaded and applies changed settings. MountSession either
 * restores an unfinished session into the log and result views or resets the session to a fresh
 * state, and in both cases starts the browser driver; HandlerSettingClick saves edited settings
 * and rebuilds the browser when the filter URLs change.
 */
using Sunny.UI;
using System;
using System.Collections.Generic;

namespace Obsalin
{
    public partial class FrmZensaRix : FrmWithCallBack
    {
        #region Mount session

        /// <summary>
        /// When no unfinished session is flagged, only the buttons and the ready message are set
        /// and the driver is not started here.
        /// </summary>
        public async void MountSession()
        {
            BtnProses.Enabled = true;
            BtnActions.Enabled = true;
            AddLog(BaseConfig<TranslationText>.Current.ReadyToStart, "", true);
            if (IsLastSessionNotCompleted)
            {
                // Cleared first so the question is asked only once per loaded session.
                IsLastSessionNotCompleted = false;
                var msg = BaseConfig<TranslationText>.Current.SessionNotCompleted.Replace("{ToolName}", ToolName);
                var dr = ShowAskDialog("", msg, UIStyle.Orange, true);
                if (dr)
                {
                    this.BtnContinue.Visible = true;
                    // The views are bound to the restored session's lists so that Continue can
                    // resume from them.
                    Log.Datas = Session.Logs;
                    Log.AdaPerubahan = true;
                    Result.Datas = Session.Results;
                    Result.AdaPerubahan = true;
                    BtnExportToExcel.Visible = Result.Datas.Count > 0;
                    FrmMenu.LblJum(Account, Result.Datas.Count.ToString());
                    timerSaveSetting.Enabled = true;


                    await Browser.InitDriver();
                }
                else
                {
                    this.BtnContinue.Visible = false;

                    // Declining discards the saved targets, logs and results by giving the session
                    // new empty lists.
                    Session.Page = 1;
                    Session.ScrollKe = 1;
                    Session.IsProcessing = false;
                    Session.IsStopScroll = false;

                    Session.Targets = new List<LeadTarget>();
                    Session.Logs = new List<Log>();
                    Session.Results = new List<Lead>();
                    Log.Datas = Session.Logs;
                    Log.AdaPerubahan = true;
                    Result.Datas = Session.Results;
                    Result.AdaPerubahan = true;
                    Session.LastUpdate = DateTime.UtcNow;
                    timerSaveSetting.Enabled = true;

                    await Browser.InitDriver();

                }
            }
        }

        #endregion

        #region Filterisasi

        private async void HandlerSettingClick(object sender, EventArgs e)
        {
            // Kept before the dialog so the value after OK can be compared with it.
            var filterUrls = Session.Cfg.FilterUrls;
            FrmZensaRixSetting frm = new FrmZensaRixSetting(Session);
            frm.Render();
            frm.ShowDialog();
            if (frm.IsOK)
            {
                SaveSession(true);
                // A change of filter URLs needs a new browser: the driver and browser are
                // disposed, set up again and started, in that order.
                if (filterUrls != Session.Cfg.FilterUrls)
                {
                    Driver?.DisposeAsync();
                    Browser?.DisposeBrowser();
                    SetupBrowser();
                    await Browser.InitBrowser();
                }
            }

            frm.Dispose();
        }

        #endregion
    }
}
