/*
 * Plain data classes for accounts, scrape targets, found leads, log lines, grid widths and browser
 * options, plus a step holder and a menu form that shows an account's count in its title.
 */
using System;

namespace Obsalin
{
    /// <summary>
    /// Cfg holds the account's settings, including the API base URL used for the list and lead
    /// requests.
    /// </summary>
    public class Account
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public AppSettings Cfg { get; set; }
    }

    public class LeadTarget
    {
        /// <summary>
        /// The listing scrape stores the item URL here and deduplicates on it.
        /// </summary>
        public string ExtId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string ToolCode { get; set; }
        public string Keyword { get; set; }

        public LeadTarget(string extId, string name, string url, string toolCode, string keyword)
        {
            ExtId = extId;
            Name = name;
            Url = url;
            ToolCode = toolCode;
            Keyword = keyword;
        }
    }

    /// <summary>
    /// One collected result; SaveToMyObsaLin sends it while Progres is below 2.
    /// </summary>
    public class Lead
    {
        public string ExtId { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Phone2 { get; set; }
        public string Address { get; set; }
        public string Country { get; set; }
        public string Website { get; set; }
        public string Category { get; set; }
        public string Keyword { get; set; }
        public string ToolCode { get; set; }
        public string Url { get; set; }
        // 0 new, 2 saved to the lists
        public int Progres { get; set; }
    }

    public class Log
    {
        /// <summary>
        /// Stamped with local time when the object is created.
        /// </summary>
        public DateTime Time { get; set; } = DateTime.Now;
        public string ToolName { get; set; }
        public string Category { get; set; }
        public string Message { get; set; }
    }

    // Column widths of the Results grid.
    public class TabResult
    {
        public int Name { get; set; }
        public int Phone { get; set; }
        public int Address { get; set; }
        public int Website { get; set; }
        public int Search { get; set; }
    }

    public class ObsalinBrowserConfig
    {
        public bool IsDefaultImageDetection { get; set; }
        public string SessionFolder { get; set; }
        public string OpeningUrl { get; set; }
        public bool AutoInitBrowser { get; set; }
        public bool AutoInitDriver { get; set; }
        public bool AutoOpenDevTools { get; set; }
        public bool IsAllowImages { get; set; }
        public bool DeleteFolderBeforeStart { get; set; }
        public bool IsDebug { get; set; }
    }

    public class ObsalinEventArgs : EventArgs
    {
        public string Url { get; set; }
    }

    public class StepContext
    {
        public FrmZensaRix Owner { get; set; }
        public int Step { get; set; }

        /// <summary>
        /// Delegates to the owner form's Start.
        /// </summary>
        public void Run() => Owner.Start();
    }

    public class FrmMenu : System.Windows.Forms.Form
    {
        /// <summary>
        /// For example, an account named Shop with 12 results shows "Shop: 12".
        /// </summary>
        public void LblJum(Account account, string jum) => Text = $"{account.Name}: {jum}";

        /// <summary>
        /// Only the account is kept, in Tag.
        /// </summary>
        public void SetAccount(Account account, string toolName) => Tag = account;
    }
}
