// Stand-in for the host program's plug-in kit: the interface, the account, the host's window,
// its code store and the helpers the plug-in calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;

namespace Obsalin
{
    public interface IPlugin2
    {
        string Name();
        FrmTemplate PluginForm();
        Task Start();
        void Stop();
        void ResetCount();
    }

    public class Account
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class FrmTemplate : Form
    {
        public FrmTemplate(Account account, dynamic frmMenu, Form plugin)
        {
            Text = account.Name;
            Size = new Size(1100, 750);
            plugin.TopLevel = false;
            plugin.FormBorderStyle = FormBorderStyle.None;
            plugin.Dock = DockStyle.Fill;
            Controls.Add(plugin);
            plugin.Show();
        }
    }

    /// <summary>
    /// The host's code store: codes the host gets from its server, kept per tool.
    /// </summary>
    public static class App
    {
        private static readonly Dictionary<(string, string), string> Codes = new Dictionary<(string, string), string>();

        public static void IsiListKode(string toolId, int type, string key, string value)
        {
            Codes[(toolId, key)] = value;
        }

        public static string ProsesCode(string toolId, string key)
        {
            return Codes.TryGetValue((toolId, key), out string code) ? code : "";
        }
    }

    public static class StringHelper
    {
        public static string FormatPhone(string phone, string format, string initial)
        {
            if (!string.IsNullOrEmpty(initial) && !phone.StartsWith(initial))
                return "";
            if (string.IsNullOrEmpty(format))
                return phone;
            int next = 0;
            return new string(format.Select(c => c == '#' && next < phone.Length ? phone[next++] : c).ToArray());
        }
    }

    public class RandomGenerator
    {
        private static readonly Random Random = new Random();

        public int RandomNumber(int min, int max)
        {
            return Random.Next(min, max + 1);
        }
    }

    public static class WebView2Helper
    {
        public static async Task<HtmlElement> FindElementSafe(HtmlElement context, string path, bool orContext)
        {
            try
            {
                HtmlElement[] found = await context.XPathAsync(path);
                if (found.Length > 0)
                    return found[0];
            }
            catch (Exception)
            {
            }
            return orContext ? context : null;
        }
    }
}
