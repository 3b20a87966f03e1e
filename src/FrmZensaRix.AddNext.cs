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
            var attemptCount = 0;
            try
            {
                if (IsDevelopment)
                    App.IsiListKode(this.ToolId, 201, "", "");

                attemptCount = 1;
                Session.LastProcess = "";

                attemptCount = 2;
                var elementCount = new RandomGenerator().RandomNumber(Session.Cfg.IntervalListMin, Session.Cfg.IntervalListMax);
                ShowWaiting(elementCount);
                await Task.Delay(elementCount * 1000);

                var selector = App.ProsesCode(ToolId, "");
                if (selector.IsNullOrEmpty())
                    selector = "";

                attemptCount = 6;
                var element = await WebView2Helper.FindElementSafe(Driver, selector, true);
                if (element != null)
                {
                    attemptCount = 7;
                    StopScrape();
                    AddLog(BaseConfig<CT>.Current.NoResultStop, "ﳯﳈﳀﳉ", true);
                    ShowWarningDialog(BaseConfig<CT>.Current.NoResultStop, true);
                    return;
                }

                attemptCount = 7;
                await GetList();

                var childIndex = Session.Targets.Count;
                attemptCount = 8;
                if (childIndex > 0)
                {
                    if (Session.IsProcessing)
                        GetDetail();
                }
                else
                {
                    Session.IsStopScroll = true;
                    AddLog(BaseConfig<CT>.Current.NoResultStop, "ⶥⶂⶊⶃ", true);
                    StopScrape();
                }
            }
            catch (Exception failure)
            {
                AddLog(string.Format("", attemptCount, failure.Message), "慧慐慐慍慐", true);
                StopScrape();
            }
        }

        async void InitBrowser()
        {
            var stage = 0;
            try
            {
                stage = 1;
                await SetDataList(false);

                stage = 2;
                var limit = 10000;
                var waited = 0;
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
