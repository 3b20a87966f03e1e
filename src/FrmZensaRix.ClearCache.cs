/*
 * Handlers that act on the browser and the UI thread. The clear-cache menu item asks for
 * confirmation, clears the WebView2 cache and reloads the URL that call returns. InvokeOnUi and
 * RunSteps run their work, ShowDetail and a StepContext run, on the UI thread through Invoke, and
 * log any exception.
 */
using Microsoft;
using Obsalin;
using Sunny.UI;
using System;
using System.Drawing;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using Z.ExtensionMethods;

namespace Obsalin;

public partial class FrmZensaRix : FrmWithCallBack
{
    private async void ClearCacheAndReload_Click(object sender, EventArgs e)
    {
        if (ShowAskDialog(Module1.SERT("", 508836250), Module1.SERT("", 958653543), UIStyle.Orange, false))
        {
            // A null or empty URL means there is nothing to reload, so no success tip is shown.
            string url = await WebView2Helper.ClearCache(this.Browser.WebView);
            if (!string.IsNullOrEmpty(url))
            {
                UIMessageTip.ShowOk(global::TranslationText.Current.Successfully, -1, null, null, false);
                await this.Browser.NavigateAndWaitAsync(url, 30000);
            }
        }
    }

    private async void InvokeOnUi()
    {
        try
        {
            // Control.Invoke blocks until ShowDetail has run on the UI thread and rethrows its
            // exceptions here, where they are logged.
            Invoke(new Action(ShowDetail));
        }
        catch (Exception ex)
        {
            this.AddLog(Module1.SERT("", 442455495) + ex.Message, Module1.SERT("쮟쮨쮨쮵쮨", 509725658), true);
        }
    }

    private async void RunSteps()
    {
        // The catch logs context.Step, whatever value it holds when the exception arrives.
        StepContext context = new StepContext();
        context.Owner = this;
        context.Step = 0;
        try
        {
            if (this.IsDevelopment)
            {
                App.IsiListKode(ToolId, 201, Module1.SERT("", 1517611843), Module1.SERT("", 565102675));
                App.IsiListKode(ToolId, 201, Module1.SERT("", 1829729740), Module1.SERT("", 1387215534));
                App.IsiListKode(ToolId, 201, Module1.SERT("", 557444529), Module1.SERT("", 1177271805));
            }
            // Run executes on the UI thread. An exception it throws comes back through Invoke to
            // the catch below.
            Invoke(new Action(context.Run));
        }
        catch (Exception ex)
        {
            this.AddLog(string.Format(Module1.SERT("", 907645872), context.Step, ex.Message), Module1.SERT("嫻嫌嫌嫑嫌", 1146641086), true);
        }
    }
}
