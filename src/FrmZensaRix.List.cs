using Microsoft.Web.WebView2.WinForms;
using Sunny.UI;
using System;
using System.Linq;
using System.Threading.Tasks;
using WebView2.DevTools.Dom;
using Newtonsoft.Json;

namespace Obsalin
{
    public partial class FrmZensaRix : FrmWithCallBack
    {
        public async Task PerformScrapeAsync()
        {
            int stepIndex = 0;
            var sourceList = new DataList();
            try
            {
                while (true)
                {
                    if (IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 627099728), Module1.SERT("", 1112720111));
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 1630530017), Module1.SERT("", 1445918920));
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 54279317), Module1.SERT("", 1164504768));
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 221699116), Module1.SERT("", 1772674801));
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 1701552652), Module1.SERT("", 2026218411));
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 1543805671), Module1.SERT("", 119759807));
                    }

                    await Task.Delay(1000 * 2);

                    stepIndex = 2;

                    string url = App.ProsesCode(ToolId, Module1.SERT("ਞ਼ਭਕਰਪਭਆਚਸ਼\u0A37ਭਸਰ\u0A37਼ਫਕਰਪਭ", 701696601));
                    if (url.IsNullOrEmpty())
                    {
                        url = Module1.SERT("懋彩彃忉彃忾弌懂彚彚彉彃彜彏彃彙忋", 1358920365);
                    }


                    string selector = App.ProsesCode(ToolId, Module1.SERT("ຉຫ຺ຂວຽ຺ຑຂວຽ຺ງ຺ຫຣ", 273288910));
                    if (selector.IsNullOrEmpty())
                    {
                        selector = Module1.SERT("⟄⟮⟷⟞", 2114911145);
                    }


                    string attribute = App.ProsesCode(ToolId, Module1.SERT("", 131565173));
                    if (attribute.IsNullOrEmpty())
                    {
                        attribute = Module1.SERT("愕忣憆懖扴戨愘戨掚愕愙愔戔愘戨抴抙戀戨懢", 1785376570);
                    }


                    string text = App.ProsesCode(ToolId, Module1.SERT("", 1044418794));
                    if (text.IsNullOrEmpty())
                    {
                        text = Module1.SERT("噖噕噉噊", 114487848);
                    }


                    string title = App.ProsesCode(ToolId, Module1.SERT("", 581824552));
                    if (title.IsNullOrEmpty())
                    {
                        title = Module1.SERT("➧➦➦⟥⟠➦➦⟺⟹⟨⟧⟒⟉⟪⟥⟨⟺⟺➴➮⟹⟨⟮⟬⟺⟖⟪⟼⟻⟻⟬⟧⟽➮⟔", 214640521);
                    }

                    await Task.Delay(1000 * 7); // delay loading

                    var container = await Driver.WaitForXPathAsync(url);
                    if (container == null)
                    {
                        AddLog(Module1.SERT("ࠐࠞࠍࠛࠈࡠࠉ࡝ࡁࡆࠉ࠘ࠍࠕࠕ࡝ࠐࠞ࠙ࠋ࠘ࠑࠏࡕࠏࠊࠌࡍࠑࠑࠞࠍࡕ࠘", 2027529274), Module1.SERT("粝粺粲粻", 320896212), true);
                        StopScrape();
                        return;
                    }
                    stepIndex = 3;
                    var containers = await container.XPathAsync(selector);
                    if (containers.Length == 0)
                    {
                        AddLog(Module1.SERT("", 508330489), Module1.SERT("", 982951530), true);
                        StopScrape();
                    }
                    stepIndex = 4;

                    foreach (var link in containers)
                    {
                        if (Session.Targets.Count < Session.TargetLimit)
                        {
                            await link.EvaluateFunctionAsync(Module1.SERT("౤࡙ౡࡓౘࡖేࡕోౡࡗీౠࡖᝏ᝕ᝌᚄᜮᛑ", 741714491));
                            stepIndex = 5;
                            var cells = await link.XPathAsync(attribute);
                            if (cells.Length > 0)
                            {
                                sourceList.Name = await cells[0].EvaluateFunctionAsync<string>(Module1.SERT("൝ดളൟ൞ൈ൴ൔดൕൖละൖ൴൵൘ൡൟฬะรา", 1572638957), cells[0]);
                                sourceList.Url = await cells[0].EvaluateFunctionAsync<string>(Module1.SERT("༣སཻླྀས༣ཨ༮༴༣༠", 1310920518), cells[0]);
                            }
                            stepIndex = 7;
                            if (!string.IsNullOrEmpty(sourceList.Name))
                            {
                                stepIndex = 8;
                                string extId = sourceList.Url;
                                if (Session.Targets.Count(x => x.ExtId == extId) == 0)
                                {
                                    Session.Targets.Add(new LeadTarget(extId, sourceList.Name, sourceList.Url, ToolCode, Session.SearchKeyword));
                                }
                            }
                        }
                    }



                    //following listing
                    stepIndex = 9;
                    if (Session.IsDebug)
                    {
                        AddLog(string.Format(Module1.SERT("ޞߒޘߑޚޒ߂ޟߑޚߑߌ߂ߑߔߒߖߑޚߌޔޑߌߌ", 787270723), Session.Page, containers.Length, Session.Targets.Count), Module1.SERT("ᖽᖚᖒᖛ", 1937053172), true);
                    }
                    stepIndex = 11;
                    if (Session.Targets.Count < Session.TargetLimit)
                    {
                        stepIndex = 12;

                        var button = await WebView2Helper.FindElementSafe(Driver, text, true);

                        if (button != null)
                        {
                            var forms = await button.XPathAsync(title);

                            if (forms.Length > 0)
                            {
                                stepIndex = 13;
                                string label = await forms[0].EvaluateFunctionAsync<string>(Module1.SERT("⾭\u2FE8⿵⿶\u2FE8⾭\u2FE6⾡⾦⾦⾭⾺⾜⾭⾰⾼", 2078355400), forms[0]);
                                if (label != null)
                                {
                                    stepIndex = 14;
                                    int total = int.Parse(label) + 1;
                                    label = total.ToString();
                                    stepIndex = 15;
                                    string href = App.ProsesCode(ToolId, Module1.SERT("‰€νݜΐ€νΉڼਤ਼ਰ਼ਾݥऺത", 244311920));
                                    if (href.IsNullOrEmpty())
                                    {
                                        href = Module1.SERT("", 87251268) + label + Module1.SERT("蝻蜁", 896829276);
                                    }
                                    else
                                    {
                                        href = href.Replace(Module1.SERT(")+77&)%+4'", 1894664119), label);
                                    }


                                    var pages = await button.XPathAsync(href ?? "");
                                    if (pages.Length > 0)
                                    {
                                        stepIndex = 16;
                                        await pages[0].EvaluateFunctionAsync(Module1.SERT("ܣ࡛࡛࠭ࠪࠩࠫࠫࠪࠫࠪࠩࠫࠫ࠭܉܎܉", 269518651));
                                        int pageNumber = new RandomGenerator().RandomNumber(Session.Cfg.IntervalNextPageMin, Session.Cfg.IntervalNextPageMax);

                                        await Task.Delay(pageNumber * 1000);

                                        await pages[0].EvaluateFunctionAsync(Module1.SERT("▢▤▧▦➾✞➿▤▧▦➾✟▤▧▦▨❆▤▧▦➾➯▤▧▦➾✠", 217348583));
                                        Session.Page = 1 + Session.Page;
                                        continue;
                                    }
                                    else
                                    {
                                        AddLog(Sunny.UI.BaseConfig<TranslationText>.Current.LimitResults, Module1.SERT("", 1892590050), true);
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }
            catch (Exception error)
            {
                AddLog(string.Format(Module1.SERT("ᄓᄱᄠᄘᄽᄧᄠᅴᄯᅤᄩᅴᅮᅴᄯᅥᄩ", 809374036), stepIndex, error.Message), Module1.SERT("鉅鉲鉲鉯鉲", 1167823360), true);
            }
        }

    }
}
