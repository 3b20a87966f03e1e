using System.Drawing;
using System.Windows.Forms;
using Sunny.UI;

namespace Obsalin
{
    public partial class FrmZensaRix
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            MainContainer = new UISplitContainer { Dock = DockStyle.Fill };
            Tab1 = new UITabControl { Dock = DockStyle.Fill };
            TabProcess = new TabPage();
            TabResult = new TabPage();
            TabLogs = new TabPage();
            LblCategory = new UILabel();
            Category = new UIComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            LblLimitResults = new UILabel();
            LimitResults = new UITextBox { Text = "10" };
            LblSaveToList = new UILabel();
            SaveToList = new UIComboTreeView();
            BtnAddList = new UISymbolButton { Text = "+" };
            BtnRefreshList = new UISymbolButton { Text = "⟳" };
            LblOptions = new UILabel();
            IsLoadImages = new UICheckBox();
            IsDebug = new UICheckBox();
            BtnActions = new UIButton { Enabled = false };
            BtnOtherOptions = new UIButton();
            BtnProses = new UIButton { Enabled = false };
            Waiting = new UIProgressIndicator { Visible = false };
            BtnContinue = new UIButton { Visible = false };
            LblData = new UILabel();
            Progres = new UIProcessBar();
            BtnExportToExcel = new UIButton { Visible = false };
            TimerWaiting = new System.Windows.Forms.Timer(components);
            MnActions = new UIContextMenuStrip();
            MnClearCache = new ToolStripMenuItem();
            MnTest = new ToolStripMenuItem();
            Log = new AxLog { Dock = DockStyle.Fill };
            Result = new AxScrape { Dock = DockStyle.Fill };

            Place(LblCategory, 10, 15, 110); Place(Category, 130, 15, 260);
            Place(LblLimitResults, 10, 50, 110); Place(LimitResults, 130, 50, 260);
            Place(LblSaveToList, 10, 85, 110); Place(SaveToList, 130, 85, 190); Place(BtnAddList, 325, 85, 30); Place(BtnRefreshList, 360, 85, 30);
            Place(LblOptions, 10, 120, 110); Place(IsLoadImages, 130, 120, 125); Place(IsDebug, 265, 120, 125);
            Place(BtnActions, 130, 155, 125); Place(BtnOtherOptions, 265, 155, 125);
            Place(Waiting, 10, 205, 110, 20); Place(BtnProses, 130, 200, 260, 36); Place(BtnContinue, 130, 245, 260, 36);
            Place(LblData, 10, 295, 110); Place(Progres, 130, 295, 260, 24); Place(BtnExportToExcel, 130, 330, 260, 36);
            TabResult.Controls.Add(Result);
            TabLogs.Controls.Add(Log);
            Tab1.TabPages.AddRange(new[] { TabProcess, TabResult, TabLogs });
            MainContainer.Panel2.Controls.Add(Tab1);
            MnActions.Items.AddRange(new ToolStripItem[] { MnClearCache, MnTest });
            Controls.Add(MainContainer);
            ClientSize = new Size(1280, 760);
            Text = "ZensaRix";
            ShowExtendBox = true;
            TranslateForm();

            BtnProses.Click += BtnProses_Click;
            BtnContinue.Click += BtnContinue_Click;
            BtnAddList.Click += BtnAddList_Click;
            BtnRefreshList.Click += BtnRefreshList_Click;
            BtnExportToExcel.Click += BtnExportToExcel_Click;
            BtnActions.Click += BtnActions_Click;
            BtnOtherOptions.Click += BtnOtherOptions_Click;
            MnClearCache.Click += ClearCacheAndReload_Click;
            MnTest.Click += MnTest_Click;
            Category.SelectedIndexChanged += Category_SelectedIndexChanged;
            LimitResults.KeyDown += LimitResults_KeyDown;
            LimitResults.TextChanged += LimitResults_TextChanged;
            IsDebug.CheckedChanged += IsDebug_CheckedChanged;
            IsLoadImages.CheckedChanged += IsLoadImages_CheckedChanged;
            TimerWaiting.Tick += TimerWaiting_Tick;
            timerSaveToDb.Elapsed += OnTimerSaveToDb;
            timerSaveSetting.Elapsed += (s, e) => SaveSession(false);
            ExtendBoxClick += HandlerSettingClick;
            Load += (s, e) => MainContainer.SplitterDistance = ClientSize.Width - 420;
            Shown += (s, e) => InitBrowser();
            FormClosing += (s, e) => Stop();
        }

        private void Place(Control control, int x, int y, int width, int height = 28)
        {
            control.SetBounds(x, y, width, height);
            TabProcess.Controls.Add(control);
        }
    }
}
