// Stand-in for the Sunny.UI (SunnyUI) control library, which is not served here: thin subclasses
// of the WinForms controls, its dialogs and its config base, with only the members the project calls.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Sunny.UI
{
    public enum UIStyle { Blue, Orange, Green, Red }

    public class BaseConfig<T> where T : BaseConfig<T>, new()
    {
        public static T Current { get; } = new T();
    }

    public class UIForm : Form
    {
        private readonly Button extendBox = new Button { Text = "⚙", Size = new Size(28, 24), Visible = false, Anchor = AnchorStyles.Top | AnchorStyles.Right };
        public event EventHandler ExtendBoxClick;

        public UIForm()
        {
            extendBox.Click += (s, e) => ExtendBoxClick?.Invoke(this, e);
            Controls.Add(extendBox);
        }

        public bool ShowExtendBox
        {
            get => extendBox.Visible;
            set { extendBox.Visible = value; extendBox.Location = new Point(ClientSize.Width - 30, 2); extendBox.BringToFront(); }
        }

        /// <summary>
        /// The style and showMask arguments are ignored here and a plain WinForms box is shown,
        /// unlike SunnyUI, which colours its dialog by the style and can lay a mask over the owner
        /// form.
        /// </summary>
        public bool ShowAskDialog(string title, string message, UIStyle style = UIStyle.Blue, bool showMask = false) => ShowDialogBox(title, message, true);

        public void ShowWarningDialog(string message, bool showMask = false) => ShowDialogBox("Warning", message, false);

        public void ShowSuccessDialog(string message, bool showMask = false) => ShowDialogBox("Success", message, false);

        private bool ShowDialogBox(string title, string message, bool ask)
        {
            using (var dlg = new Form { Text = title, Size = new Size(420, 180), StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                dlg.Controls.Add(new Label { Text = message, Location = new Point(12, 12), Size = new Size(380, 70) });
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(220, 100) };
                dlg.Controls.Add(ok);
                dlg.AcceptButton = ok;
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(305, 100), Visible = ask };
                dlg.Controls.Add(cancel);
                dlg.CancelButton = cancel;
                return dlg.ShowDialog(this) == DialogResult.OK;
            }
        }
    }

    public static class UIMessageTip
    {
        /// <summary>
        /// Only text and delay are used here, and the text shows as a tooltip in the middle of the
        /// active form; SunnyUI also uses the floating, point and centring arguments to place its
        /// tip.
        /// </summary>
        public static void ShowOk(string text, int delay = 1000, bool? floating = null, Point? point = null, bool isCenter = true)
        {
            var tip = new ToolTip();
            var owner = Form.ActiveForm ?? Application.OpenForms.Cast<Form>().FirstOrDefault();
            if (owner != null) tip.Show(text, owner, owner.Width / 2, owner.Height / 2, delay < 0 ? 2000 : delay);
        }
    }

    public static class UIControlExtensions
    {
        public static void ShowContextMenuStrip(this Control control, ContextMenuStrip menu, int x, int y) => menu.Show(control, new Point(x, y));
    }

    public class UISplitContainer : SplitContainer { }
    public class UITabControl : TabControl { }
    public class UIButton : Button { }
    public class UISymbolButton : UIButton { }
    public class UICheckBox : CheckBox { }
    public class UILabel : Label { }
    public class UITextBox : TextBox { }
    public class UIComboBox : ComboBox { }
    public class UIProcessBar : ProgressBar { }
    public class UIProgressIndicator : ProgressBar
    {
        public UIProgressIndicator() { Style = ProgressBarStyle.Marquee; }
    }

    public class UIContextMenuStrip : ContextMenuStrip
    {
        public bool UseAnimation { get; set; }
        public bool UseNumber { get; set; }
    }

    public class UIComboTreeNode
    {
        public int NodeIndex { get; set; } = -1;
    }

    // A drop-down of checkable nodes; Text lists the checked nodes.
    public class UIComboTreeView : UserControl
    {
        private readonly Button box = new Button { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        private readonly TreeView tree = new TreeView { CheckBoxes = true, Size = new Size(260, 160) };
        private readonly ToolStripDropDown drop = new ToolStripDropDown();

        public UIComboTreeView()
        {
            Controls.Add(box);
            drop.Items.Add(new ToolStripControlHost(tree));
            box.Click += (s, e) => drop.Show(this, 0, Height);
            box.Paint += (s, e) => { if (box.Text != Text) box.Text = Text; };
        }

        public TreeNodeCollection Nodes => tree.Nodes;

        public UIComboTreeNode SelectedNode => new UIComboTreeNode { NodeIndex = tree.SelectedNode?.Index ?? -1 };

        public override string Text
        {
            get => string.Join("; ", Descendants(tree.Nodes).Where(n => n.Checked).Select(n => n.Text));
            set { }
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> Descendants(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Descendants(n.Nodes)));
    }
}
