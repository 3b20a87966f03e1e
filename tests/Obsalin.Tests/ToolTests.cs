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
        private static readonly TranslationText Ct = TranslationText.Current;

        private static AppSession Session(FrmZensaRix frm) => Ui.Get<AppSession>(frm, "Session");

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
                Assert.Contains("/site/index.html", Ui.Get<AxBrowser>(frm, "Browser").WebView.Source.ToString());
                Ui.Pump(() => Ui.Get<UIComboTreeView>(frm, "SaveToList").Nodes.ContainsKey(listId), 10);
                Assert.Contains(Ui.Get<AxLog>(frm, "Log").Datas, l => l.Message == Ct.ReadyToStart);
            });
        }

        [Fact]
        public void Start_without_a_list_warns_and_changes_nothing()
        {
            Ui.With(frm =>
            {
                Ui.Click(frm, Ui.Get<Button>(frm, "BtnProses"));
                Ui.Pump(() => Ui.Dialogs.Any(d => d.Contains(Ct.SelectListBeforeStart)), 10);
                Assert.False(Session(frm).IsProcessing);
                Assert.True(Ui.Get<Control>(frm, "Category").Enabled);
                Assert.Equal(Ct.Start, Ui.Get<Button>(frm, "BtnProses").Text);
            });
        }

        [Fact]
        public void Start_with_a_list_walks_the_browser_until_it_stops_itself()
        {
            var listId = Ui.AddList("Walk " + Guid.NewGuid());
            Ui.With(frm =>
            {
                var lists = Ui.Get<UIComboTreeView>(frm, "SaveToList");
                Ui.Pump(() => lists.Nodes.ContainsKey(listId), 10);
                lists.Nodes[listId].Checked = true;
                FastIntervals(frm);
                Ui.Click(frm, Ui.Get<Button>(frm, "BtnProses"));
                Ui.Pump(() => Session(frm).IsProcessing, 10);
                Assert.False(Ui.Get<Control>(frm, "SaveToList").Enabled);
                Assert.Equal(Ct.Stop, Ui.Get<Button>(frm, "BtnProses").Text);
                Assert.Equal(new[] { listId }, Session(frm).ListIds);

                Ui.Pump(() => !Session(frm).IsProcessing, 60);
                var logs = Ui.Get<AxLog>(frm, "Log").Datas;
                Assert.Contains(logs, l => l.Message == Ct.NoResultStop);
                Assert.True(Ui.Get<Control>(frm, "SaveToList").Enabled);
                Assert.Equal(Ct.Start, Ui.Get<Button>(frm, "BtnProses").Text);
            });
        }

        [Fact]
        public void Start_again_while_running_stops()
        {
            var listId = Ui.AddList("Stop " + Guid.NewGuid());
            Ui.With(frm =>
            {
                var lists = Ui.Get<UIComboTreeView>(frm, "SaveToList");
                Ui.Pump(() => lists.Nodes.ContainsKey(listId), 10);
                lists.Nodes[listId].Checked = true;
                Ui.Click(frm, Ui.Get<Button>(frm, "BtnProses"));
                Ui.Pump(() => Session(frm).IsProcessing, 10);
                Ui.Click(frm, Ui.Get<Button>(frm, "BtnProses"));
                Ui.Pump(() => !Session(frm).IsProcessing, 10);
                Assert.True(Ui.Get<Control>(frm, "Category").Enabled);
                Assert.Equal(Ct.Start, Ui.Get<Button>(frm, "BtnProses").Text);
                Assert.Contains(Ui.Get<AxLog>(frm, "Log").Datas, l => l.Message == Ct.StopByUser);
            });
        }
    }
}
