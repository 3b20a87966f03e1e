/*
 * Opens the tool's main window: CreateTool reads the account, the API address and the tool's code,
 * name and main URL from the app settings, where a missing key gives null, and Main runs the
 * FrmZensaRix built from them.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace Obsalin
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(CreateTool());
        }

        public static FrmZensaRix CreateTool()
        {
            var cfg = ConfigurationManager.AppSettings;
            var account = new Account { Id = cfg["AccountId"], Code = cfg["AccountCode"], Name = cfg["AccountName"], Cfg = new AppSettings { ApiUrlMyObsaLin = cfg["ApiUrlMyObsaLin"] } };
            return new FrmZensaRix(account, new FrmMenu()) { ToolCode = cfg["ToolCode"], ToolName = cfg["ToolName"], UrlUtama = cfg["UrlUtama"] };
        }
    }
}
