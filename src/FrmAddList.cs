/*
 * A small dialog that sends a new list name for the account to the web service as a POST request.
 * It reports back through IsSave and IsOpennLink, which the caller reads after the dialog closes;
 * both stay false unless the POST succeeds.
 */
using System;
using System.Drawing;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Sunny.UI;

namespace Obsalin
{
    // Creates a list of the account on the web service.
    public class FrmAddList : UIForm
    {
        private readonly Account account;
        private readonly UITextBox name = new UITextBox { Location = new Point(12, 12), Width = 300 };
        private readonly UICheckBox openLink = new UICheckBox { Text = "Open the list page", Location = new Point(12, 45), Width = 300 };
        public bool IsSave { get; private set; }
        public bool IsOpennLink { get; private set; }

        public FrmAddList(Account account)
        {
            this.account = account;
            var save = new UIButton { Text = "Save", Location = new Point(237, 80) };
            save.Click += Save_Click;
            Controls.AddRange(new Control[] { name, openLink, save });
            AcceptButton = save;
            Text = "Add list";
            ClientSize = new Size(325, 120);
            StartPosition = FormStartPosition.CenterParent;
        }

        private async void Save_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only name does nothing, and the dialog stays open.
            if (string.IsNullOrWhiteSpace(name.Text)) return;
            try
            {
                // The body is JSON with the trimmed name as text and type "list".
                var list = new RequestPost { text = name.Text.Trim(), type = "list" };
                using (var api = new HttpClient())
                {
                    // The account code is escaped for the query string. EnsureSuccessStatusCode
                    // throws on any non-2xx status, so the flags are not set and the catch runs.
                    var content = new StringContent(JsonConvert.SerializeObject(list), Encoding.UTF8, "application/json");
                    (await api.PostAsync($"{account.Cfg.ApiUrlMyObsaLin}/api/lists?account={Uri.EscapeDataString(account.Code)}", content)).EnsureSuccessStatusCode();
                }
                IsSave = true;
                IsOpennLink = openLink.Checked;
                Close();
            }
            catch (Exception ex)
            {
                // On any failure, such as a network error or a rejected status, the form stays
                // open and shows the message.
                ShowWarningDialog(ex.Message);
            }
        }
    }
}
