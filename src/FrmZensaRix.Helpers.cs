/*
 * Helpers the scrape flow calls: they show the waiting indicator from any thread, add log rows,
 * apply the current translation to the form, and link the list phase to the detail phase through
 * GetList and GetDetail.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Sunny.UI;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using System.Windows.Forms;
using AngleSharp.Html.Parser;
using Mapster;

namespace Obsalin
{
    public partial class FrmZensaRix : FrmWithCallBack
    {
        string GetCategoryId(string Category)
        {
            string Value = "";
            switch (Category)
            {

            }
            return Value;
        }

        public void ShowWaiting(int inSecond)
        {
            // Marshalled with Invoke, so background code can call it. The timer interval is at
            // least one second: 7 gives 7000 ms, while 0 or a negative value gives 1000 ms.
            Invoke(new Action(delegate {
                this.Waiting.Visible = true;
                this.TimerWaiting.Interval = Math.Max(1, inSecond) * 1000;
                this.TimerWaiting.Enabled = true;
            }));
        }
      
        public void AddLog(string Message, string Category = "Info", bool AddToDebug = true)
        {
            // While Log is still null, messages are dropped.
            Log?.AddData(ToolName, Message, Category, AddToDebug);
        }

        public void TranslateForm()
        {
            // All labels, buttons, menu items and tabs take their text from the current
            // TranslationText. This is called from InitializeComponent after every control exists.
            var ct = TranslationText.Current;

            LblCategory.Text = ct.Category;
            LblLimitResults.Text = ct.LimitResults;
            LblData.Text = ct.Data;
            LblSaveToList.Text = ct.SaveToList;
            LblOptions.Text = ct.Options;

            IsDebug.Text = ct.IsDebug;
            IsLoadImages.Text = ct.IsLoadImages;

            BtnProses.Text = ct.Start;
            BtnContinue.Text = ct.Continue;
            BtnExportToExcel.Text = ct.ExportToExcel;
            BtnOtherOptions.Text = ct.OtherOptions;
            BtnActions.Text = ct.Actions;

            MnClearCache.Text = ct.ClearCache;
            MnTest.Text = ct.Test;

            TabProcess.Text = ct.Process;
            TabResult.Text = ct.Results;
            TabLogs.Text = ct.Logs;

            // Translate only marks each grid for a refresh on the next timer tick.
            Log?.Translate();
            Result?.Translate();
        }

        public async void ScrollAndNextPage()
        {
        }

        public async Task GetList()
        {
            // Awaited by AddNext, so the targets are complete before the detail phase is chosen.
            await PerformScrapeAsync();
        }

        public async void GetDetail()
        {
            // The bar is shown before Start. Start is async void, so this returns as soon as the
            // detail loop reaches its first await.
            Progres.Visible = true;
            Start();
        }

        protected override void Dispose(bool disposing)
        {
            // The container is disposed only when disposing is true, not on the finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
