// Stand-in for the Sunny.UI control library, which no registry here serves: only the members the plug-in calls.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Sunny.UI
{
    public static class BaseConfig<T> where T : new()
    {
        public static T Current { get; } = new T();
    }

    public class UIForm : Form
    {
        public void ShowWarningDialog(string message)
        {
            ShowMessage("Warning", message);
        }

        public void ShowSuccessDialog(string message, bool showMask)
        {
            ShowMessage("Success", message);
        }

        /// <summary>
        /// Shown without waiting here, unlike Sunny.UI, whose message dialogs are modal.
        /// </summary>
        private static void ShowMessage(string kind, string message)
        {
            new Form { Text = kind, Size = new Size(360, 140), Controls = { new Label { Text = message, Dock = DockStyle.Fill } } }.Show();
        }
    }

    public class UIComboTreeView : TreeView
    {
        public UIComboTreeView()
        {
            CheckBoxes = true;
        }

        public override string Text
        {
            get { return string.Join("; ", Nodes.Descendants().Where(n => n.Checked).Select(n => n.Text)); }
        }
    }

    public static class TreeNodeExtensions
    {
        public static IEnumerable<TreeNode> Descendants(this TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Descendants()));
        }
    }
}
