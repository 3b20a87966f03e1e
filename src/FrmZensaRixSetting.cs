/*
 * Builds a settings dialog by reflection over the AppSettings properties named in Names, one row
 * each, and writes the edited values back into the session's settings when OK is pressed. Render
 * must be called before the dialog is shown, since it creates every row and both buttons.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Sunny.UI;

namespace Obsalin
{
    // Edits the session's settings; OK writes them back, Cancel leaves them.
    public class FrmZensaRixSetting : UIForm
    {
        private static readonly string[] Names = { "PhoneFormat", "FilterPhoneInitial", "IsSaveOnlyHasPhone", "IntervalListMin", "IntervalListMax", "IntervalNextPageMin", "IntervalNextPageMax", "IntervalDetailMin", "IntervalDetailMax", "FilterUrls" };
        private readonly AppSession session;
        public bool IsOK { get; private set; }

        public FrmZensaRixSetting(AppSession session)
        {
            this.session = session;
            Text = "Settings";
            // Height grows 32 pixels per row: ten names give 40 + 320 = 360.
            ClientSize = new Size(420, 40 + Names.Length * 32);
            StartPosition = FormStartPosition.CenterParent;
        }

        public void Render()
        {
            var y = 10;
            foreach (var name in Names)
            {
                var value = typeof(AppSettings).GetProperty(name).GetValue(session.Cfg);
                // Booleans get a check box, every other value a text box showing its string form.
                Control box = value is bool check ? new UICheckBox { Checked = check } : (Control)new UITextBox { Text = Convert.ToString(value) };
                // The control name is the property name, which Save uses to find it again.
                box.Name = name;
                box.SetBounds(180, y, 220, 26);
                Controls.Add(new UILabel { Text = name, Location = new Point(10, y + 4), Width = 165 });
                Controls.Add(box);
                y += 32;
            }
            var ok = new UIButton { Text = "OK", Location = new Point(240, y) };
            var cancel = new UIButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(325, y) };
            ok.Click += (s, e) => Save();
            Controls.AddRange(new Control[] { ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Save()
        {
            try
            {
                // All values are converted before any is written, so a FormatException in one
                // field leaves every setting unchanged and the dialog open.
                var values = Names.ToDictionary(n => n, n => Convert.ChangeType(Controls[n] is UICheckBox check ? (object)check.Checked : Controls[n].Text, typeof(AppSettings).GetProperty(n).PropertyType));
                foreach (var pair in values)
                    typeof(AppSettings).GetProperty(pair.Key).SetValue(session.Cfg, pair.Value);
                IsOK = true;
                // Setting DialogResult closes the modal dialog.
                DialogResult = DialogResult.OK;
            }
            catch (FormatException ex)
            {
                ShowWarningDialog(ex.Message);
            }
        }
    }
}
