/*
 * Starts a listing run from the form: it checks that a list is chosen, copies the form's options
 * into the session, resets the counters, page and views, locks the controls, saves the session and
 * starts the driver. step records progress for the failure log.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AngleSharp;
using AngleSharp.Html.Parser;

using Microsoft.Web.WebView2.Core;

using Obsalin;
using Sunny.UI;

using Z.ExtensionMethods;

namespace Obsalin
{
    public partial class FrmZensaRix : FrmWithCallBack
    {
        private async void StartScrapeUI()
        {
            int step = 0;
            try
            {
                step = 1;
                if (string.IsNullOrEmpty(SaveToList.Text))
                {

                    ShowWarningDialog(BaseConfig<TranslationText>.Current.SelectListBeforeStart);
                    return;
                }
                step = 2;
                BtnProses.Enabled = false;
                step = 3;
                Session.Category = Category.Text;
                // Convert.ToInt32 throws on non-numeric text, which ends the start at step 3.
                Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
                Session.IsDebug = IsDebug.Checked;
                Session.IsLoadImage = IsLoadImages.Checked;
                step = 4;
                Session.LastProcess = ProcessGetList;

                AddLog(BaseConfig<TranslationText>.Current.Starting, "", true);
                FrmMenu.SetAccount(Account, ToolName);
                Log.ClearData();
                Result.ClearData();
                Session.Targets.Clear();

                // A limit of 0 means no limit: the box becomes 999999, and TargetLimit is read
                // again below so it picks that up.
                if (LimitResults.Text == "0")
                {
                    LimitResults.Text = "999999";
                }



                Session.SearchKeyword = "";
                Session.Category = Category.Text;
                Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
                // Checked nodes at any depth count; their ids go to ListIds and their texts to
                // ListIdsStr.
                Session.ListIds = TreeviewHelper.Descendants(SaveToList.Nodes).Where(n => n.Checked).Select(n => n.Name).ToList();
                Session.ListIdsStr = TreeviewHelper.Descendants(SaveToList.Nodes).Where(n => n.Checked).Select(n => n.Text).ToList();
                Session.IsDebug = IsDebug.Checked;

                #region View Process
                Category.Enabled = false;
                LimitResults.Enabled = false;
                SaveToList.Enabled = false;
                BtnAddList.Enabled = false;
                BtnRefreshList.Enabled = false;
                BtnOtherOptions.Enabled = false;
                BtnActions.Enabled = false;
                Progres.Visible = false;
                BtnExportToExcel.Visible = Result.Datas.Count > 0;
                Session.Page = 1;
                Session.ScrollKe = 1;
                Session.IsProcessing = true;
                Session.IsStopScroll = false;
                BtnProses.Text = BaseConfig<TranslationText>.Current.Stop;
                Session.JmlInsert = 0;
                Session.JmlUpdate = 0;
                Session.JmlIgnored = 0;

                step = 5;
                timerSaveSetting.Enabled = true;
                timerSaveToDb.Enabled = true;
                Session.LastUpdate = DateTime.UtcNow;
                // LastUpdate was set just above, so this save keeps it.
                SaveSession(false);
                #endregion

                step = 6;
                await Browser.InitDriver("");
            }
            catch (Exception ex)
            {
                // Only the Start button is enabled again; the log shows the step that failed.
                AddLog(string.Format("Gagal (Step: {0}) {1}", step, ex.Message), "", true);
                BtnProses.Enabled = true;
            }
        }
    }
}
