// Host example: stands in for the host program that loads the plug-in, and for its menu,
// which keeps the user's lists and their leads in memory.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Windows.Forms;

namespace Obsalin
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.Run(Host(args).PluginForm());
        }

        /// <summary>
        /// Loads the plug-in as the host does; args may name a JSON file of codes (key to code) for the plug-in.
        /// </summary>
        public static AppPlugin Host(string[] args)
        {
            HostMenu menu = new HostMenu();
            AppPlugin plugin = new AppPlugin(new Account { Id = "1", Code = "DEMO", Name = "Demo account" }, menu);
            if (args.Length > 0)
            {
                foreach (KeyValuePair<string, string> code in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(args[0])))
                    App.IsiListKode(plugin.FrmPlugin.ToolId, 201, code.Key, code.Value);
            }
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.Add(HostButton("Start", async () => await plugin.Start()));
            buttons.Controls.Add(HostButton("Stop", plugin.Stop));
            buttons.Controls.Add(HostButton("Reset count", plugin.ResetCount));
            menu.Window = plugin.PluginForm();
            menu.Window.Controls.Add(buttons);
            return plugin;
        }

        private static Button HostButton(string text, Action click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => click();
            return button;
        }
    }

    public class HostMenu : DynamicObject
    {
        public Form Window;
        public readonly Dictionary<string, List<Lead>> Leads = new Dictionary<string, List<Lead>> { { "1", new List<Lead>() }, { "2", new List<Lead>() } };

        public Dictionary<string, string> GetLists(Account account)
        {
            return new Dictionary<string, string> { { "1", "Customers" }, { "2", "Prospects" } };
        }

        /// <summary>
        /// Keeps the lead in the list, in place of one with the same ExtId; true when it is new there.
        /// </summary>
        public bool SaveLead(Account account, string listId, Lead lead)
        {
            bool isNew = Leads[listId].RemoveAll(x => x.ExtId == lead.ExtId) == 0;
            Leads[listId].Add(lead);
            return isNew;
        }

        public void SetUserActivity(Account account, string activity)
        {
            Window.Text = account.Name + ": activity " + activity;
        }

        /// <summary>
        /// Any other call with (account, text): the plug-in's result count.
        /// </summary>
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            Window.Text = ((Account)args[0]).Name + ": " + args[1] + " results";
            result = null;
            return true;
        }
    }
}
