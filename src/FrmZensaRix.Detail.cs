/*
 * Runs the detail phase of a scrape. For each queued target it opens the URL, reads the name,
 * phone, address and website by XPath inside one row element, drops duplicates and adds new leads
 * to the result grid. Session.Targets is the shared queue: handled entries are removed from it
 * while the loop walks a copy. Session.IsProcessing is checked around each navigation and after
 * each lead, so a stop ends the loop. At the end it saves the session, waits for results to reach
 * Progres 2, reopens the last page and reports completion.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Mapster;

using Microsoft.CSharp.RuntimeBinder;
using Sunny.UI;

using WebView2.DevTools.Dom;

namespace Obsalin
{
    public partial class FrmZensaRix : FrmWithCallBack
    {
        public override async void Start()
        {
            // stage records how far the run got, and the catch writes it into the error log.
            var stage = 0;
            Session.LastProcess = "";
            var lastUrl = "";
            try
            {
                if (IsDevelopment)
                {
                    App.IsiListKode(ToolId, 201, Module1.SERT("嬈嬫嬿嬲嬙嬫嬿嬔嬈嬻嬼嬈嬿嬫嬵嬿嬡噳噲噡噴噦噲噳噠噙噘噴噬噰噳噳噰噱噳噹噳噯器噳噸噙噡噣噲噣", 304796664), Module1.SERT("発発発発発発発発発発発発発発発発発発発発発発", 596197112));
                    App.IsiListKode(ToolId, 201, Module1.SERT("﯈ﯪﯻ﯋ﯪﯻﯮﯦﯣ﯐﯁ﯮﯢﯪ", 1361050511), Module1.SERT("砢砢砢砢砢砢砢砢砢砢砢砢砢砢砢砢砢砢砢砢", 837552826));
                    App.IsiListKode(ToolId, 201, Module1.SERT("易易易易易易易易易易易易易易易易易易易易易易", 1643095405), Module1.SERT("程程程程程程程程程程程程程程程程程程程程", 235959336));
                    App.IsiListKode(ToolId, 201, Module1.SERT("孞孝孠孧孝孠孡孯孴忕忯孡孚孝", 3495495), Module1.SERT("怽怽怽怽怽怽怽怽怽怽怽怽怽怽怽怽怽怽怽怽", 731091422));
                    App.IsiListKode(ToolId, 201, Module1.SERT("嗪嗫嗣嗬嗫嗣嗤嗲嗷慇慲嗤嗣嗲", 434355013), Module1.SERT("悿悿悿悿悿悿悿悿悿悿悿悿悿悿悿悿悿悿悿悿", 1181064022));
                }

                stage = 1;
                var index = 0;
                var total = Session.Targets.Count;
                // The progress bar is set up on the UI thread, with the target count as its
                // maximum; 12 targets, for example, show "0/12".
                Invoke(new Action(() =>
                {
                    Progres.Minimum = 0;
                    Progres.Maximum = total;
                    Progres.Value = 0;
                    Progres.Text = "0/" + total;
                }));

                stage = 2;
                // The loop walks a copy, so the RemoveAll calls on Session.Targets inside the loop
                // do not break the enumeration.
                var targets = Session.Targets.ToList();

                foreach (var target in targets)
                {
                    if (Session.IsProcessing == false)
                    {
                        return;
                    }

                    stage = 3;
                    // Mapster builds a new Lead from the target, copying properties with matching
                    // names such as Url, Name and Phone2.
                    var dt = target.Adapt<Lead>();
                    index += 1;

                    // The last URL visited is kept so the browser can go back to it after the
                    // loop.
                    lastUrl = dt.Url;

                    AddLog(string.Format(
                               Module1.SERT("", 611482547),
                               BaseConfig<TranslationText>.Current.GetDetail,
                               index,
                               total, dt.Name),
                           Module1.SERT("鵉鵮鵦鵯", 843160832), true);

                    // Waits at most 30 s. A timeout does not throw, so the page is read in
                    // whatever state it reached.
                    await Browser.NavigateAndWaitAsync(dt.Url, 30000);

                    // Checked again because the user may have stopped the run while the page was
                    // loading.
                    if (Session.IsProcessing == false)
                    {
                        return;
                    }

                    stage = 5;

                    // Each XPath comes from App.ProsesCode for this tool, with a built-in fallback
                    // when that returns null or empty.
                    var rowXPath = App.ProsesCode(ToolId, Module1.SERT("", 633486627));
                    if (rowXPath.IsNullOrEmpty())
                    {
                        rowXPath = Module1.SERT("", 746254522);
                    }

                    var nameXPath = App.ProsesCode(ToolId, Module1.SERT("ᗘᗺᗫᗛᗺᗫᗾᗶᗳᗀᗑᗾᗲᗺ", 1013126559));
                    if (nameXPath.IsNullOrEmpty())
                    {
                        nameXPath = Module1.SERT("", 992456976);
                    }

                    var phoneXPath = App.ProsesCode(ToolId, Module1.SERT("", 216971570));
                    if (phoneXPath.IsNullOrEmpty())
                    {
                        phoneXPath = Module1.SERT("", 245455891);
                    }

                    var addressXPath = App.ProsesCode(ToolId, Module1.SERT("", 101897092));
                    if (addressXPath.IsNullOrEmpty())
                    {
                        addressXPath = Module1.SERT("", 1725359205);
                    }

                    var websiteXPath = App.ProsesCode(ToolId, Module1.SERT("", 1515420032));
                    if (websiteXPath.IsNullOrEmpty())
                    {
                        websiteXPath = Module1.SERT("#\"\"id{Vnbcyldc~%Mnal~~!*zhoadcf~*$P", 664338445);
                    }

                    // A fixed 3-second pause after navigation, before the page is queried.
                    await Task.Delay(3000);

                    dt.Category = Session.Category;
                    // ExtId is cleared so that it is rebuilt below from this page's URL or the
                    // fallbacks.
                    dt.ExtId = null;

                    stage = 6;
                    // Every field query that follows runs relative to this row element.
                    var row = await Driver.FindElementSafe(rowXPath, true);

                    stage = 7;
                    var nameCells = await row.XPathAsync(nameXPath);

                    if (nameCells.Length > 0)
                    {
                        // Reads the textContent of the first match only, through a script run on
                        // that element.
                        dt.Name = await nameCells[0].EvaluateFunctionAsync<string>(
                            "element => element.textContent", nameCells[0]);
                    }
                    else
                    {
                        dt.Name = Module1.SERT("篎篑簧簶篎篗篛", 1219182205);
                    }

                    stage = 8;
                    // ExtId is the second-to-last path segment. A URL whose path ends in
                    // /place/X123/data gives X123. A URL ending in a slash gives the last real
                    // segment, because the trailing split piece is empty.
                    var cells = dt.Url.Split('/');

                    if (cells.Length > 1)
                    {
                        dt.ExtId = cells[cells.Length - 2].Trim();
                    }

                    stage = 9;
                    var phoneCells = await row.XPathAsync(phoneXPath);

                    if (phoneCells.Length > 0)
                    {
                        dt.Phone = await phoneCells[0].EvaluateFunctionAsync<string>(
                            "element => element.textContent", phoneCells[0]);

                        // Removes the characters matched by the pattern. A fixed 3-character
                        // prefix is then cut off if present, and the result is formatted with the
                        // configured phone format and initial filter.
                        dt.Phone = Regex.Replace(dt.Phone,
                            Module1.SERT("記訁記︅℁", 359125), "");

                        if (dt.Phone.StartsWith(
                                Module1.SERT("ၰၾၺ", 1448022089)))
                        {
                            dt.Phone = dt.Phone.Substring(3);
                        }

                        dt.Phone = dt.Phone.FormatPhone(Session.Cfg.PhoneFormat,
                            Session.Cfg.FilterPhoneInitial);
                    }

                    // If no phone was read, Phone2 from the mapped target is used instead.
                    if (string.IsNullOrEmpty(dt.Phone))
                    {
                        dt.Phone = dt.Phone2;
                    }

                    // Fallback order for the key: URL segment, then phone, then name, then a fixed
                    // value.
                    if (string.IsNullOrEmpty(dt.ExtId))
                    {
                        dt.ExtId = dt.Phone;

                        if (string.IsNullOrEmpty(dt.ExtId))
                        {
                            dt.ExtId = dt.Name;

                            if (string.IsNullOrEmpty(dt.ExtId))
                            {
                                dt.ExtId = Module1.SERT("代代代代代", 2125221818);
                            }
                        }
                    }

                    stage = 10;
                    // A result with the same ExtId counts as a duplicate. It is logged, every
                    // queued target with that ExtId is dropped, and the lead is not added.
                    var lead = Result.Datas.FirstOrDefault(x => x.ExtId == dt.ExtId);

                    if (lead != null)
                    {
                        AddLog(string.Format(
                                   Module1.SERT("ﲫﲉﲘﲨﲉﲘﲍﲅﲀﳌﲟﲘﲉﲜﳌﲗﳜﲑﳌﳖﳌﲗﳝﲑﳌﳁﳌﲗﳞﲑ", 692190444),
                                   stage,
                                   dt.Url, BaseConfig<TranslationText>.Current.DuplicateData),
                               Module1.SERT("騲騦騦騜騲騡駿駻駡", 1490068052), true);

                        Session.Targets.RemoveAll(x => x.ExtId == dt.ExtId);
                    }
                    else
                    {
                        stage = 11;
                        Lead previousLead = null;

                        if (!string.IsNullOrEmpty(dt.Phone))
                        {
                            // The second duplicate check runs only when there is a phone, and
                            // matches on Name and Phone together. A hit removes every queued
                            // target with that name.
                            previousLead = Result.Datas.FirstOrDefault(x => x.Name == dt.Name && x.Phone == dt.Phone);

                            if (previousLead != null)
                            {
                                AddLog(string.Format(
                                           Module1.SERT("騲騦騦騜騲騡験駻駨騺", 453310268),
                                           stage,
                                           dt.Url, BaseConfig<TranslationText>.Current.DuplicateData),
                                       Module1.SERT("ࣇ࣠ࣨ࣡", 1607272590), true);

                                Session.Targets.RemoveAll(x => x.Name == dt.Name);
                            }
                        }

                        // Address and website are read only for leads that passed both duplicate
                        // checks.
                        if (previousLead == null)
                        {
                            stage = 12;
                            var addressCells = await row.XPathAsync(addressXPath);

                            if (addressCells.Length > 0)
                            {
                                dt.Address = await addressCells[0].EvaluateFunctionAsync<string>(
                                    "element => element.textContent", addressCells[0]);
                            }

                            dt.Country = Module1.SERT("1235124", 1611039810);

                            stage = 13;
                            var websiteCells = await row.XPathAsync(websiteXPath);

                            if (websiteCells.Length > 0)
                            {
                                dt.Website = await websiteCells[0].EvaluateFunctionAsync<string>(
                                    Module1.SERT("ᢐᣕᣈᣋᣕᢐᣛᢜᢛᢛᢐᢇᢡᢐᢍᢁ", 846928117), websiteCells[0]);
                            }

                            stage = 16;
                            if (!string.IsNullOrEmpty(dt.ExtId))
                            {
                                stage = 19;
                                Session.Targets.RemoveAll(x => x.ExtId == dt.ExtId);
                                // AddData changes the list under its lock, and the grid's timer
                                // picks up the change. The column widths below go to ShowResult on
                                // the UI thread.
                                Result.AddData(dt);

                                var tabRes = new TabResult
                                {
                                    Name = 250,
                                    Phone = 150,
                                    Address = 100,
                                    Website = 150,
                                    Search = 260
                                };

                                Invoke(new Action(() => ShowResult(dt, tabRes)));

                                // The session is saved after every new lead, with its time in UTC.
                                Session.LastUpdate = DateTime.UtcNow;
                                SaveSession(false);

                                // Builds a dynamic call site that calls the member named by the
                                // SERT result on FrmMenu, passing Account and the result count as
                                // text. The return value is discarded, and a member that cannot be
                                // bound throws at run time into the catch below.
                                var menuSite = CallSite<Action<CallSite, object, Account, string>>.Create(
                                    Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded,
                                        Module1.SERT("", 321390611), null, typeof(FrmZensaRix),
                                        new[]
                                        {
                                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null),
                                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null)
                                        }));
                                menuSite.Target(menuSite, FrmMenu, Account, Result.Datas.Count.ToString());
                            }

                            stage = 17;
                            Invoke(new Action(() =>
                            {
                                // Only new leads advance the bar. Duplicates skip it, so the bar
                                // can end below its maximum.
                                Progres.Value += 1;

                            }));

                            stage = 18;
                            if (Session.IsDebug)
                            {
                                AddLog(Newtonsoft.Json.JsonConvert.SerializeObject(dt),
                                    Module1.SERT("\u3164ㅃㅋㅂ", 1986343213), true);
                            }

                            if (Session.IsProcessing == false)
                            {
                                return;
                            }
                        }
                    }

                    stage = 19;
                    // The random pause, in seconds between IntervalDetailMin and
                    // IntervalDetailMax, follows every target, duplicates included.
                    var delay = new RandomGenerator().RandomNumber(Session.Cfg.IntervalDetailMin,
                        Session.Cfg.IntervalDetailMax);

                    ShowWaiting(delay);

                    await Task.Delay(delay * 1000);
                }

                stage = 20;
                StopScrape();

                // The periodic save timer is turned off, and a final save is written explicitly.
                timerSaveSetting.Enabled = false;

                Session.LastProcess = "";

                Session.LastUpdate = DateTime.UtcNow;

                SaveSession(false);

                stage = 21;
                var timeout = 10000;
                var attempt = 0;

                // Up to 100 polls of 100 ms, about 10 s, waiting until no result has Progres below
                // 2. After that the run goes on regardless.
                while (attempt < timeout / 100)
                {
                    var pending = Result.Datas.Where(x =>
                    {
                        return x.Progres < 2;
                    }).Count();

                    if (pending == 0)
                    {
                        break;
                    }

                    await Task.Delay(100);
                    attempt += 1;
                }

                stage = 22;
                // The browser goes back to the last page visited, if any target was reached.
                if (!string.IsNullOrEmpty(lastUrl)) Browser.WebView.CoreWebView2.Navigate(lastUrl);
                // The placeholder in the completion text is replaced by ToolName.
                var message = BaseConfig<TranslationText>.Current.Completed.Replace(
                    Module1.SERT("壪壮壿壸壬壮壿壴壪壩壖壴壪壴壢壩", 1006137419), ToolName);

                AddLog(message, Module1.SERT("鳓鳴鳼鳵", 118594714), true);
                ShowSuccessDialog(message, true);
            }
            catch (Exception failure)
            {
                // Any exception ends the whole loop. The log entry carries the stage where it
                // happened.
                AddLog(string.Format(Module1.SERT("", 1712285410), stage, failure.Message),
                    Module1.SERT("騍騺騺騧騺", 518101576), true);
            }
        }
    }
}
