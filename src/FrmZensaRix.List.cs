/*
 * Walks a paged listing in the embedded browser and collects one target per listed entry until the
 * session's target limit is reached or paging ends. Each pass of the loop looks up its XPaths in
 * App's code table, falling back to built-in defaults, waits for the listing container, reads a
 * name and URL from every item and adds new ones to Session.Targets. It then reads the current
 * page number from the pager, clicks the link for the next number and starts the loop again;
 * stepIndex records how far a pass got so the catch can report it.
 */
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
            // Last step reached, written into the error log when an exception ends the run; it is
            // not reset between pages.
            int stepIndex = 0;
            // One entry object is shared by every item on every page; its Name and Url are set
            // only when the link XPath matches inside an item.
            var entry = new DataList();
            try
            {
                while (true)
                {
                    // In development the six codes are registered at the start of each pass, so
                    // the ProsesCode lookups below find them instead of getting an empty string.
                    if (IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 627099728), Module1.SERT("", 1112720111));
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 1630530017), Module1.SERT("", 1445918920));
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 54279317), Module1.SERT("", 1164504768));
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 221699116), Module1.SERT("", 1772674801));
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 1701552652), Module1.SERT("", 2026218411));
                        App.IsiListKode(ToolId, 201, Module1.SERT("", 1543805671), Module1.SERT("", 119759807));
                    }

                    // These two seconds plus the seven below give the page about nine seconds to
                    // load before the container is awaited; the same wait follows every page
                    // click.
                    await Task.Delay(1000 * 2);

                    stepIndex = 2;

                    // ProsesCode returns an empty string for an unregistered code, which sends
                    // each of these lookups to its default XPath.
                    string containerXPath = App.ProsesCode(ToolId, Module1.SERT("ਞ਼ਭਕਰਪਭਆਚਸ਼\u0A37ਭਸਰ\u0A37਼ਫਕਰਪਭ", 701696601));
                    if (containerXPath.IsNullOrEmpty())
                    {
                        containerXPath = Module1.SERT("懋彩彃忉彃忾弌懂彚彚彉彃彜彏彃彙忋", 1358920365);
                    }


                    string itemXPath = App.ProsesCode(ToolId, Module1.SERT("ຉຫ຺ຂວຽ຺ຑຂວຽ຺ງ຺ຫຣ", 273288910));
                    if (itemXPath.IsNullOrEmpty())
                    {
                        itemXPath = Module1.SERT("⟄⟮⟷⟞", 2114911145);
                    }


                    string linkXPath = App.ProsesCode(ToolId, Module1.SERT("", 131565173));
                    if (linkXPath.IsNullOrEmpty())
                    {
                        linkXPath = Module1.SERT("愕忣憆懖扴戨愘戨掚愕愙愔戔愘戨抴抙戀戨懢", 1785376570);
                    }


                    string pagerXPath = App.ProsesCode(ToolId, Module1.SERT("", 1044418794));
                    if (pagerXPath.IsNullOrEmpty())
                    {
                        pagerXPath = Module1.SERT("噖噕噉噊", 114487848);
                    }


                    string currentPageXPath = App.ProsesCode(ToolId, Module1.SERT("", 581824552));
                    if (currentPageXPath.IsNullOrEmpty())
                    {
                        currentPageXPath = Module1.SERT("➧➦➦⟥⟠➦➦⟺⟹⟨⟧⟒⟉⟪⟥⟨⟺⟺➴➮⟹⟨⟮⟬⟺⟖⟪⟼⟻⟻⟬⟧⟽➮⟔", 214640521);
                    }

                    await Task.Delay(1000 * 7); // delay loading

                    // Without the container nothing can be read, so the run is logged and stopped
                    // and the method returns before any paging.
                    var container = await Driver.WaitForXPathAsync(containerXPath);
                    if (container == null)
                    {
                        AddLog(Module1.SERT("ࠐࠞࠍࠛࠈࡠࠉ࡝ࡁࡆࠉ࠘ࠍࠕࠕ࡝ࠐࠞ࠙ࠋ࠘ࠑࠏࡕࠏࠊࠌࡍࠑࠑࠞࠍࡕ࠘", 2027529274), Module1.SERT("粝粺粲粻", 320896212), true);
                        StopScrape();
                        return;
                    }
                    stepIndex = 3;
                    var items = await container.XPathAsync(itemXPath);
                    if (items.Length == 0)
                    {
                        AddLog(Module1.SERT("", 508330489), Module1.SERT("", 982951530), true);
                        StopScrape();
                    }
                    stepIndex = 4;

                    foreach (var item in items)
                    {
                        // The limit is checked per item, so once the count reaches TargetLimit the
                        // remaining items of the page add nothing.
                        if (Session.Targets.Count < Session.TargetLimit)
                        {
                            await item.EvaluateFunctionAsync(Module1.SERT("౤࡙ౡࡓౘࡖేࡕోౡࡗీౠࡖᝏ᝕ᝌᚄᜮᛑ", 741714491));
                            stepIndex = 5;
                            var cells = await item.XPathAsync(linkXPath);
                            if (cells.Length > 0)
                            {
                                // Both values come from the first matching element only, which is
                                // passed to each script as its argument.
                                entry.Name = await cells[0].EvaluateFunctionAsync<string>(Module1.SERT("൝ดളൟ൞ൈ൴ൔดൕൖละൖ൴൵൘ൡൟฬะรา", 1572638957), cells[0]);
                                entry.Url = await cells[0].EvaluateFunctionAsync<string>(Module1.SERT("༣སཻླྀས༣ཨ༮༴༣༠", 1310920518), cells[0]);
                            }
                            stepIndex = 7;
                            if (!string.IsNullOrEmpty(entry.Name))
                            {
                                stepIndex = 8;
                                // The URL doubles as the external id, so a listing seen twice, on
                                // the same or a later page, adds only one target.
                                string extId = entry.Url;
                                if (Session.Targets.Count(x => x.ExtId == extId) == 0)
                                {
                                    Session.Targets.Add(new LeadTarget(extId, entry.Name, entry.Url, ToolCode, Session.SearchKeyword));
                                }
                            }
                        }
                    }



                    //following listing
                    stepIndex = 9;
                    if (Session.IsDebug)
                    {
                        AddLog(string.Format(Module1.SERT("ޞߒޘߑޚޒ߂ޟߑޚߑߌ߂ߑߔߒߖߑޚߌޔޑߌߌ", 787270723), Session.Page, items.Length, Session.Targets.Count), Module1.SERT("ᖽᖚᖒᖛ", 1937053172), true);
                    }
                    stepIndex = 11;
                    // Paging is only tried while under the limit; every path that does not reach
                    // the continue below falls through to the break and ends the run.
                    if (Session.Targets.Count < Session.TargetLimit)
                    {
                        stepIndex = 12;

                        // FindElementSafe returns the first match, or null when nothing matches or
                        // the search throws.
                        var pager = await WebView2Helper.FindElementSafe(Driver, pagerXPath, true);

                        if (pager != null)
                        {
                            var currentPageCells = await pager.XPathAsync(currentPageXPath);

                            if (currentPageCells.Length > 0)
                            {
                                stepIndex = 13;
                                string pageText = await currentPageCells[0].EvaluateFunctionAsync<string>(Module1.SERT("⾭\u2FE8⿵⿶\u2FE8⾭\u2FE6⾡⾦⾦⾭⾺⾜⾭⾰⾼", 2078355400), currentPageCells[0]);
                                if (pageText != null)
                                {
                                    stepIndex = 14;
                                    // The current page text must be a plain integer: "3" gives 4,
                                    // while text such as "3 of 9" makes int.Parse throw and the
                                    // catch logs step 14.
                                    int nextPage = int.Parse(pageText) + 1;
                                    pageText = nextPage.ToString();
                                    stepIndex = 15;
                                    string nextPageXPath = App.ProsesCode(ToolId, Module1.SERT("‰€νݜΐ€νΉڼਤ਼ਰ਼ਾݥऺത", 244311920));
                                    if (nextPageXPath.IsNullOrEmpty())
                                    {
                                        // With no configured XPath, one is built by putting the
                                        // next page number between two fixed pieces.
                                        nextPageXPath = Module1.SERT("", 87251268) + pageText + Module1.SERT("蝻蜁", 896829276);
                                    }
                                    else
                                    {
                                        // A configured XPath is a template whose placeholder is
                                        // replaced by the next page number.
                                        nextPageXPath = nextPageXPath.Replace(Module1.SERT(")+77&)%+4'", 1894664119), pageText);
                                    }


                                    var nextPageLinks = await pager.XPathAsync(nextPageXPath ?? "");
                                    if (nextPageLinks.Length > 0)
                                    {
                                        stepIndex = 16;
                                        await nextPageLinks[0].EvaluateFunctionAsync(Module1.SERT("ܣ࡛࡛࠭ࠪࠩࠫࠫࠪࠫࠪࠩࠫࠫ࠭܉܎܉", 269518651));
                                        // RandomNumber includes both bounds, so a range of 3 to 5
                                        // waits 3, 4 or 5 seconds between the two scripts run on
                                        // the link.
                                        int delay = new RandomGenerator().RandomNumber(Session.Cfg.IntervalNextPageMin, Session.Cfg.IntervalNextPageMax);

                                        await Task.Delay(delay * 1000);

                                        await nextPageLinks[0].EvaluateFunctionAsync(Module1.SERT("▢▤▧▦➾✞➿▤▧▦➾✟▤▧▦▨❆▤▧▦➾➯▤▧▦➾✠", 217348583));
                                        // The page counter is advanced before continue restarts
                                        // the loop, which looks up the XPaths again and scrapes
                                        // the newly loaded page.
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
                // Any exception ends the whole run; it is logged with the step it happened in and
                // not rethrown.
                AddLog(string.Format(Module1.SERT("ᄓᄱᄠᄘᄽᄧᄠᅴᄯᅤᄩᅴᅮᅴᄯᅥᄩ", 809374036), stepIndex, error.Message), Module1.SERT("鉅鉲鉲鉯鉲", 1167823360), true);
            }
        }

    }
}
