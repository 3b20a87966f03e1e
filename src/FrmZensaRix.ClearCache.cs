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
    private async void UIButton3_Click(object sender, EventArgs e)
    {
        if (ShowAskDialog(Module1.SERT("", 508836250), Module1.SERT("", 958653543), UIStyle.Orange, 0 != 0))
        {
            string text = await WebView2Helper.ClearCache(this.Browser.WebView);
            if (!string.IsNullOrEmpty(text))
            {
                UIMessageTip.ShowOk(global::TranslationText.Current.Successfully, -1, default(bool?), default(Point?), 0 != 0);
                await this.Browser.NavigateAndWaitAsync(text, 30000);
            }
        }
    }

    private async void InvokeOnUi()
    {
        try
        {
            ((Control)this).Invoke(new Action(ShowDetail));
        }
        catch (Exception ex)
        {
            this.AddLog(Module1.SERT("", 442455495) + ex.Message, Module1.SERT("쮟쮨쮨쮵쮨", 509725658), true);
        }
    }

    private async void RunSteps()
    {
        StepContext context = new StepContext();
        context.Owner = this;
        context.Step = 0;
        try
        {
            if (this.IsDevelopment)
            {
                int toolId = this.ToolId;
                int objId = 201;
                App.IsiListKode(toolId, objId, Module1.SERT("", 1517611843), Module1.SERT("", 565102675));
                int toolId2 = this.ToolId;
                int objId2 = 201;
                App.IsiListKode(toolId2, objId2, Module1.SERT("", 1829729740), Module1.SERT("", 1387215534));
                int toolId3 = this.ToolId;
                int objId3 = 201;
                App.IsiListKode(toolId3, objId3, Module1.SERT("", 557444529), Module1.SERT("", 1177271805));
            }
            ((Control)this).Invoke(new Action(context.Run));
        }
        catch (Exception ex)
        {
            Exception exz = ex;
            this.AddLog(string.Format(Module1.SERT("", 907645872), context.Step, exz.Message), Module1.SERT("嫻嫌嫌嫑嫌", 1146641086), true);
        }
    }
}
