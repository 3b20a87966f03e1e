/*
 * Exercises the ZensaRix tool form through its controls under xUnit, checking the session, the
 * result grid, the log, the browser and the dialogs after each step. Expected texts come from
 * TranslationText.Current rather than from literals. List names carry a fresh Guid so that names
 * from different tests differ. The two reopening tests first save a session left mid-run, then
 * open the form again with freshSession false to check the resume prompt. The settings and phone
 * tests work on FrmZensaRixSetting and FormatPhone directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MiniExcelLibs;
using Obsalin;
using Sunny.UI;
using Xunit;

namespace Obsalin.Tests
{
    public class ToolTests
    {
        /// <summary>
        /// Expected UI texts are read from the current translation, so the asserts follow it
        /// instead of fixed strings.
        /// </summary>
        private static readonly TranslationText Ct = TranslationText.Current;

        private static AppSession Session(FrmZensaRix frm) => Ui.Get<AppSession>(frm, "Session");

        /// <summary>
        /// Sets the list and detail intervals, both minimum and maximum, to 0 so that a run started
        /// afterwards uses no interval between its steps.
        /// </summary>
        private static void FastIntervals(FrmZensaRix frm)
        {
            var cfg = Session(frm).Cfg;
            cfg.IntervalListMin = cfg.IntervalListMax = cfg.IntervalDetailMin = cfg.IntervalDetailMax = 0;
        }

        [Fact]
        public void Opens_with_its_texts_the_site_the_lists_and_a_log()
        {
            var listId = Ui.AddList("Open " + Guid.NewGuid());
            Ui.With(frm =>
            {
                Assert.Equal(Ct.Process, Ui.Get<TabPage>(frm, "TabProcess").Text);
                Assert.Equal(Ct.Start, Ui.Get<Button>(frm, "BtnProses").Text);
                // The browser is expected to start on the site's index page.
                Assert.Contains("/site/index.html", Ui.Get<AxBrowser>(frm, "Browser").WebView.Source.ToString());
                Ui.Pump(() => Ui.Get<UIComboTreeView>(frm, "SaveToList").Nodes.ContainsKey(listId), 10);
                Assert.Contains(Ui.Get<AxLog>(frm, "Log").Datas, l => l.Message == Ct.ReadyToStart);
            });
        }

        [Fact]
        public void Start_without_a_list_or_a_limit_changes_nothing()
        {
            var listId = Ui.AddList("No limit " + Guid.NewGuid());
            Ui.With(frm =>
            {
                var start = Ui.Get<Button>(frm, "BtnProses");
                // With no list checked, Start only shows the select-a-list dialog: nothing starts,
                // and the category and the button stay as they were.
                Ui.Click(frm, start);
                Ui.Pump(() => Ui.Dialogs.Any(d => d.Contains(Ct.SelectListBeforeStart)), 10);
                Assert.False(Session(frm).IsProcessing);
                Assert.True(Ui.Get<Control>(frm, "Category").Enabled);
                Assert.Equal(Ct.Start, start.Text);

                var lists = Ui.Get<UIComboTreeView>(frm, "SaveToList");
                Ui.Pump(() => lists.Nodes.ContainsKey(listId), 10);
                // A checked list with an empty result limit gets past the list check but fails,
                // logging a message that starts with "Gagal (Step: 3)". The run stays stopped and
                // Start stays enabled.
                lists.Nodes[listId].Checked = true;
                Ui.Get<Control>(frm, "LimitResults").Text = "";
                Ui.Click(frm, start);
                Ui.Pump(() => Ui.Get<AxLog>(frm, "Log").Datas.Any(l => l.Message.StartsWith("Gagal (Step: 3)")), 10);
                Assert.False(Session(frm).IsProcessing);
                Assert.True(start.Enabled);
            });
        }

        // Checks the list in Save to list and presses Start; returns once the run is processing.
        private static void StartWithList(FrmZensaRix frm, string listId)
        {
            var lists = Ui.Get<UIComboTreeView>(frm, "SaveToList");
            Ui.Pump(() => lists.Nodes.ContainsKey(listId), 10);
            lists.Nodes[listId].Checked = true;
            Ui.Click(frm, Ui.Get<Button>(frm, "BtnProses"));
            Ui.Pump(() => Session(frm).IsProcessing, 10);
        }

        [Fact]
        public void Start_with_a_list_walks_the_browser_until_it_stops_itself()
        {
            var listId = Ui.AddList("Walk " + Guid.NewGuid());
            Ui.With(frm =>
            {
                FastIntervals(frm);
                StartWithList(frm, listId);
                // While running, Save to list is locked, the button reads Stop, and the session
                // holds exactly the one checked list.
                Assert.False(Ui.Get<Control>(frm, "SaveToList").Enabled);
                Assert.Equal(Ct.Stop, Ui.Get<Button>(frm, "BtnProses").Text);
                Assert.Equal(new[] { listId }, Session(frm).ListIds);

                // The end is waited for with 60 against the 10 used elsewhere. The run must stop
                // by itself with NoResultStop and then re-enable Save to list and restore a
                // visible Start button.
                Ui.Pump(() => !Session(frm).IsProcessing, 60);
                var logs = Ui.Get<AxLog>(frm, "Log").Datas;
                Assert.Contains(logs, l => l.Message == Ct.NoResultStop);
                Assert.True(Ui.Get<Control>(frm, "SaveToList").Enabled);
                Assert.Equal(Ct.Start, Ui.Get<Button>(frm, "BtnProses").Text);
                Assert.True(Ui.Get<Button>(frm, "BtnProses").Visible);
            });
        }

        [Fact]
        public void Start_again_while_running_stops()
        {
            var listId = Ui.AddList("Stop " + Guid.NewGuid());
            Ui.With(frm =>
            {
                StartWithList(frm, listId);
                // A second click on the same button stops the run, logs StopByUser and re-enables
                // the category.
                Ui.Click(frm, Ui.Get<Button>(frm, "BtnProses"));
                Ui.Pump(() => !Session(frm).IsProcessing, 10);
                Assert.True(Ui.Get<Control>(frm, "Category").Enabled);
                Assert.Equal(Ct.Start, Ui.Get<Button>(frm, "BtnProses").Text);
                Assert.Contains(Ui.Get<AxLog>(frm, "Log").Datas, l => l.Message == Ct.StopByUser);
            });
        }
        [Fact]
        public void Export_to_excel_writes_the_results()
        {
            Ui.With(frm =>
            {
                var result = Ui.Get<AxScrape>(frm, "Result");
                // Two leads are added in order, one with only a phone and one with only a website;
                // the sheet must keep that order and the website value.
                result.AddData(new Lead { ExtId = "1", Name = "Pearl Grill", Phone = "17112233" });
                var lead = new Lead { ExtId = "2", Name = "Dilmun Cafe", Website = "http://dilmun.example" };
                result.AddData(lead);
                // ShowResult is called with the last lead and a TabResult. Afterwards, the
                // session's results and the grid's data must be the same list object.
                Ui.Call(frm, "ShowResult", lead, new TabResult { Name = 250, Phone = 150, Address = 100, Website = 150, Search = 260 });
                Assert.Same(Session(frm).Results, result.Datas);
                // The export is expected in the temp folder under the name below, so the current
                // directory is pointed there and any old file is deleted first.
                Environment.CurrentDirectory = Path.GetTempPath();
                var file = Path.Combine(Path.GetTempPath(), "ǆǻǠǦǯ.xlsx");
                File.Delete(file);
                Ui.Click(frm, Ui.Get<Button>(frm, "BtnExportToExcel"));
                Ui.Pump(() => File.Exists(file), 20);
                // Rows are read back with the first row as header, so cells are found by column
                // name.
                var rows = MiniExcel.Query(file, useHeaderRow: true).Cast<System.Collections.Generic.IDictionary<string, object>>().ToList();
                Assert.Equal(new[] { "Pearl Grill", "Dilmun Cafe" }, rows.Select(r => (string)r["Name"]));
                Assert.Equal("http://dilmun.example", rows[1]["Website"]);
            });
        }
        [Fact]
        public void Add_list_creates_it_on_the_service_reloads_and_opens_its_page()
        {
            var name = "Added " + Guid.NewGuid();
            Ui.With(frm =>
            {
                // The handler fills the dialog's only text box with the new name, ticks its only
                // check box and accepts by returning true.
                Ui.Answer = dialog =>
                {
                    dialog.Controls.OfType<UITextBox>().Single().Text = name;
                    dialog.Controls.OfType<UICheckBox>().Single().Checked = true;
                    return true;
                };
                var lists = Ui.Get<UIComboTreeView>(frm, "SaveToList");
                Ui.Click(frm, Ui.Get<Button>(frm, "BtnAddList"));
                // The new list must appear in Save to list, and the browser must move to the list
                // page carrying the session id.
                Ui.Pump(() => lists.Nodes.Cast<TreeNode>().Any(n => n.Text == name), 15);
                var webView = Ui.Get<AxBrowser>(frm, "Browser").WebView;
                Ui.Pump(() => webView.Source.ToString().Contains("/nbc/demo/list?session=" + Session(frm).Id), 15);
            });
        }

        [Fact]
        public void Results_not_yet_saved_are_sent_to_the_chosen_lists_once()
        {
            var listId = Ui.AddList("Save " + Guid.NewGuid());
            Ui.With(frm =>
            {
                var session = Session(frm);
                session.ListIds.Add(listId);
                session.Cfg.IsSaveOnlyHasPhone = true;
                var result = Ui.Get<AxScrape>(frm, "Result");
                result.AddData(new Lead { ExtId = "1", Name = "Pearl Grill", Phone = "17112233" });
                result.AddData(new Lead { ExtId = "2", Name = "No phone" });
                // Saving twice checks that nothing is sent again. With IsSaveOnlyHasPhone on, only
                // the lead with a phone is stored, so the list holds one lead, the counts are 1
                // inserted, 0 updated and 1 ignored, and both leads end with Progres 2.
                Ui.Call(frm, "SaveToMyObsaLin");
                Ui.Call(frm, "SaveToMyObsaLin");
                Assert.Equal(new[] { "Pearl Grill" }, Ui.Leads(listId).Select(l => (string)l["Name"]));
                Assert.Equal(new[] { 1, 0, 1 }, new[] { session.JmlInsert, session.JmlUpdate, session.JmlIgnored });
                Assert.All(result.Datas, l => Assert.Equal(2, l.Progres));
            });
        }
        /// <summary>
        /// The detail page that the unfinished run below keeps as its only target.
        /// </summary>
        private static readonly string Target = Ui.Api + "/site/detail/1/index.html";

        /// <summary>
        /// Saves a session that looks like an interrupted run: the processing flag is set, with one
        /// target, one earlier result and one earlier log.
        /// </summary>
        private static void LeaveRunUnfinished()
        {
            Ui.With(frm =>
            {
                var session = Session(frm);
                session.IsProcessing = true;
                session.Targets.Add(new LeadTarget(Target, "Pearl Grill", Target, "zensarix", ""));
                session.Results.Add(new Lead { ExtId = "9", Name = "Saved earlier" });
                session.Logs.Add(new Log { Message = "Logged earlier" });
                Ui.Call(frm, "SaveSession", true);
            });
        }

        [Fact]
        public void Reopening_an_unfinished_run_asks_and_continue_walks_its_saved_targets()
        {
            LeaveRunUnfinished();
            Ui.With(frm =>
            {
                // Reopening must ask about the unfinished run, with {ToolName} in the text
                // replaced by ZensaRix, show Continue, and bring back the saved result and log.
                Assert.Contains(Ui.Dialogs, d => d.Contains(Ct.SessionNotCompleted.Replace("{ToolName}", "ZensaRix")));
                Assert.True(Ui.Get<Button>(frm, "BtnContinue").Visible);
                Assert.Contains(Ui.Get<AxScrape>(frm, "Result").Datas, l => l.Name == "Saved earlier");
                Assert.Contains(Ui.Get<AxLog>(frm, "Log").Datas, l => l.Message == "Logged earlier");
                // Continue is pressed only once the form's Driver is set. The browser must then
                // open the saved target, and the run must still be processing.
                Ui.Pump(() => Ui.Get<object>(frm, "Driver") != null, 20);
                Ui.Click(frm, Ui.Get<Button>(frm, "BtnContinue"));
                var webView = Ui.Get<AxBrowser>(frm, "Browser").WebView;
                Ui.Pump(() => webView.Source.ToString() == Target, 30);
                Assert.True(Session(frm).IsProcessing);
            }, freshSession: false);
        }

        [Fact]
        public void Reopening_an_unfinished_run_and_answering_no_starts_clean()
        {
            LeaveRunUnfinished();
            Ui.With(frm =>
            {
                // Answering no to the prompt hides Continue and drops the saved targets and
                // results.
                Assert.False(Ui.Get<Button>(frm, "BtnContinue").Visible);
                Assert.Empty(Session(frm).Targets);
                Assert.Empty(Ui.Get<AxScrape>(frm, "Result").Datas);
            }, freshSession: false, answer: dialog => false);
        }

        [Fact]
        public void Settings_ok_writes_them_back_and_cancel_leaves_them()
        {
            var session = new AppSession { Cfg = new AppSettings() };
            // Cancel runs first on the shared session, so its asserts see the AppSettings
            // defaults: an empty phone format, a detail maximum of 5 and save-only-with-phone off.
            // OK then writes the edited values into the same session.
            foreach (var ok in new[] { false, true })
            {
                var frm = new FrmZensaRixSetting(session);
                frm.Render();
                frm.Controls["PhoneFormat"].Text = "+### ####";
                frm.Controls["IntervalDetailMax"].Text = "9";
                ((CheckBox)frm.Controls["IsSaveOnlyHasPhone"]).Checked = true;
                // The dialog closes itself as soon as it is shown, through its accept or its
                // cancel button.
                frm.Shown += (s, e) => (ok ? frm.AcceptButton : frm.CancelButton).PerformClick();
                frm.ShowDialog();
                Assert.Equal(ok, frm.IsOK);
                Assert.Equal(ok ? "+### ####" : "", session.Cfg.PhoneFormat);
                Assert.Equal(ok ? 9 : 5, session.Cfg.IntervalDetailMax);
                Assert.Equal(ok, session.Cfg.IsSaveOnlyHasPhone);
            }
        }
        [Fact]
        public void Driver_finds_elements_by_xpath_and_reads_their_text()
        {
            Ui.With(frm =>
            {
                var browser = Ui.Get<AxBrowser>(frm, "Browser");
                Ui.Await(browser.InitDriver());
                Assert.Same(browser.Driver, Ui.Get<object>(frm, "Driver"));
                // FindElementSafe gives the element for a matching XPath. It gives null both for
                // no match and for an invalid expression instead of throwing.
                var title = Ui.Await(browser.Driver.FindElementSafe("//h1", true));
                Assert.Equal("Restaurants", Ui.Await(title.EvaluateFunctionAsync<string>("element => element.textContent", title)));
                Assert.Null(Ui.Await(browser.Driver.FindElementSafe("//h9", true)));
                Assert.Null(Ui.Await(browser.Driver.FindElementSafe("not an xpath ((", true)));
            });
        }

        [Fact]
        public void Load_images_devtools_and_clear_cache_act_on_the_browser()
        {
            Ui.With(frm =>
            {
                var browser = Ui.Get<AxBrowser>(frm, "Browser");
                var loads = 0;
                browser.WebView.NavigationCompleted += (s, e) => loads++;
                // Ticking Load images must set the browser's IsAllowImages and bring one page
                // load.
                Ui.Get<CheckBox>(frm, "IsLoadImages").Checked = true;
                Assert.True(browser.Cfg.IsAllowImages);
                Ui.Pump(() => loads == 1, 20);

                // Clear cache must bring a second load, show exactly one dialog and leave the
                // browser on the index page.
                Ui.Click(frm, Ui.Get<ToolStripMenuItem>(frm, "MnClearCache"));
                Ui.Pump(() => loads == 2, 20);
                Assert.Single(Ui.Dialogs);
                Assert.Contains("/site/index.html", browser.WebView.Source.ToString());

                // The driver is started before DevTools is opened, and the DevTools context must
                // then report it active.
                Ui.Await(browser.InitDriver());
                Ui.Call(frm, "OpenDevToolsWindow");
                Assert.True(browser.WebView.DevToolsContext.IsDevToolsActive);
            });
        }
        [Fact]
        public void Phones_keep_their_digits_pass_the_initials_filter_and_fill_the_format()
        {
            // Only digits are kept, so "+973 1711-2233" gives 97317112233. With the filter "973,
            // 974", a number starting with 62 gives an empty string. The 11 digits of
            // "973-17112233" fill the 11 # of "+### #### ####" in order.
            Assert.Equal("97317112233", "+973 1711-2233".FormatPhone("", ""));
            Assert.Equal("", "+62 811 222".FormatPhone("", "973, 974"));
            Assert.Equal("+973 1711 2233", "973-17112233".FormatPhone("+### #### ####", "973"));
        }
    }
}
