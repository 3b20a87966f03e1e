/*
 * Shows a shared list in a read-only DataGridView. Writers change the list under a lock on it and
 * set AdaPerubahan. A 500 ms UI-thread timer rebinds the grid to a snapshot of the list. AxScrape
 * binds the grid to a session's result list, scrolls to a lead and exports to Excel. AxLog adds
 * log rows and can echo them to debug output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MiniExcel = MiniExcelLibs.MiniExcel;

namespace Obsalin
{
    // A grid over a list that other threads may fill: the grid is refreshed on the UI thread when AdaPerubahan is set.
    public class AxGrid<T> : UserControl
    {
        protected readonly DataGridView Grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };
        /// <summary>
        /// This is a WinForms timer, so RefreshGrid runs on the UI thread. It is enabled from
        /// construction on.
        /// </summary>
        private readonly Timer refresh = new Timer { Interval = 500, Enabled = true };

        public List<T> Datas { get; set; } = new List<T>();
        public bool AdaPerubahan { get; set; }

        public AxGrid()
        {
            Controls.Add(Grid);
            refresh.Tick += (s, e) => RefreshGrid();
        }

        protected void RefreshGrid()
        {
            // Rebinds only when the flag is set or the counts differ. For example, a grid with 5
            // rows over a list of 6 items refreshes even if nobody set the flag.
            if (!AdaPerubahan && Grid.RowCount == Datas.Count) return;
            AdaPerubahan = false;
            // Binds to a copy taken under the lock, so later Adds from other threads never change
            // the list the grid is showing.
            lock (Datas) Grid.DataSource = Datas.ToList();
        }

        protected void Add(T data)
        {
            lock (Datas) Datas.Add(data);
            AdaPerubahan = true;
        }

        public void ClearData()
        {
            lock (Datas) Datas.Clear();
            AdaPerubahan = true;
        }

        public void Stop() => refresh.Stop();

        // The grid's columns are the data's own names: nothing to translate.
        public void Translate() => AdaPerubahan = true;
    }

    public class AxScrape : AxGrid<Lead>
    {
        public AppSession Session { get; set; }

        public void Start(AppSession session)
        {
            Session = session;
            // From here on Add writes straight into session.Results, and that list becomes the
            // lock object.
            Datas = session.Results;
            AdaPerubahan = true;
        }

        public void AddData(Lead lead) => Add(lead);

        public void ShowLead(Lead lead, TabResult tab)
        {
            RefreshGrid();
            // Each column is looked up by its property name and given the width from the matching
            // TabResult field.
            foreach (var width in new[] { ("Name", tab.Name), ("Phone", tab.Phone), ("Address", tab.Address), ("Website", tab.Website), ("Keyword", tab.Search) })
                Grid.Columns[width.Item1].Width = width.Item2;
            // The row is matched by reference to the bound Lead. If no row matches, the grid does
            // not scroll.
            var row = Grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.DataBoundItem == lead);
            if (row != null) Grid.FirstDisplayedScrollingRowIndex = row.Index;
        }

        public void ExportData(string name)
        {
            using (var dialog = new SaveFileDialog { FileName = name + ".xlsx", Filter = "Excel|*.xlsx" })
            {
                // Exports a snapshot taken under the lock, and overwrites any file already at the
                // chosen path.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    lock (Datas) MiniExcel.SaveAs(dialog.FileName, Datas.ToList(), overwriteFile: true);
            }
        }
    }

    public class AxLog : AxGrid<Log>
    {
        public void AddData(string toolName, string message, string category, bool addToDebug)
        {
            Add(new Log { ToolName = toolName, Message = message, Category = category });
            // Debug.WriteLine writes only in builds where DEBUG is defined.
            if (addToDebug) System.Diagnostics.Debug.WriteLine($"{toolName} [{category}] {message}");
        }

        public void Write(string text) => AddData("", text, "Debug", true);
    }
}
