/*
 * Two steps of the scrape flow. InitBrowser loads the saved lists, polls until Browser has been
 * assigned, then starts it. AddNext waits a random interval, then looks for a no-results element
 * on the page. It collects targets through GetList and hands over to GetDetail when there are any;
 * otherwise it stops the scrape. Both track a step number and stop or log when an exception is
 * caught.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using AngleSharp.Dom;
using CT = TranslationText;
using Obsalin;
using Z.ExtensionMethods;
using Microsoft.Web.WebView2.WinForms;
using Sunny.UI;
using Microsoft.Win32;
using Mapster;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public partial class FrmZensaRix : FrmWithCallBack
    {
        async void AddNext()
        {
            var step = 0;
            try
            {
                if (IsDevelopment)
                    App.IsiListKode(this.ToolId, 201, "", "");

                step = 1;
                Session.LastProcess = "";

                step = 2;
                // The delay is in seconds, drawn between IntervalListMin and IntervalListMax. For
                // example, 5 shows the waiting indicator for 5 seconds and waits 5000 ms below.
                var delay = new RandomGenerator().RandomNumber(Session.Cfg.IntervalListMin, Session.Cfg.IntervalListMax);
                ShowWaiting(delay);
                await Task.Delay(delay * 1000);

                var noResultsXPath = App.ProsesCode(ToolId, "");
                if (noResultsXPath.IsNullOrEmpty())
                    noResultsXPath = "";

                step = 6;
                // A non-null result means the element that marks an empty result page was found,
                // so the run stops and a warning is shown.
                var noResults = await WebView2Helper.FindElementSafe(Driver, noResultsXPath, true);
                if (noResults != null)
                {
                    step = 7;
                    StopScrape();
                    AddLog(BaseConfig<CT>.Current.NoResultStop, "ﳯﳈﳀﳉ", true);
                    ShowWarningDialog(BaseConfig<CT>.Current.NoResultStop, true);
                    return;
                }

                step = 7;
                // Awaited, so Session.Targets is read only after the list scrape has finished.
                await GetList();

                var targetCount = Session.Targets.Count;
                step = 8;
                if (targetCount > 0)
                {
                    // The detail phase starts only if the run was not stopped while the list was
                    // being collected.
                    if (Session.IsProcessing)
                        GetDetail();
                }
                else
                {
                    // Scrolling is flagged to stop before StopScrape, because no targets were
                    // found.
                    Session.IsStopScroll = true;
                    AddLog(BaseConfig<CT>.Current.NoResultStop, "ⶥⶂⶊⶃ", true);
                    StopScrape();
                }
            }
            catch (Exception failure)
            {
                AddLog(string.Format("", step, failure.Message), "慧慐慐慍慐", true);
                // Any exception in these steps also stops the scrape.
                StopScrape();
            }
        }

        async void InitBrowser()
        {
            var stage = 0;
            try
            {
                stage = 1;
                // The lists are loaded before the browser is waited for.
                await SetDataList(false);

                stage = 2;
                var limit = 10000;
                var waited = 0;
                // limit / 100 gives 100 polls of 100 ms, so about 10 seconds. If Browser is still
                // null after that, the call below throws and the catch logs stage 3.
                while (waited < limit / 100)
                {
                    if (Browser != null)
                        break;

                    await Task.Delay(100);
                    waited += 1;
                }

                stage = 3;
                await Browser.InitBrowser();
            }
            catch (Exception error)
            {
                AddLog(string.Format("", stage, error.Message), "噞噹噱噸", true);
            }
        }
    }
}
