/*
 * Runs the scraping side of the form. The constructor restores saved settings and fills the Save
 * to tree from the host menu. The list stage turns matching links on the shown page into targets
 * before the detail stage starts. A one-second timer pushes unsaved leads to the host, and a
 * five-second timer writes the session to a JSON file per account. Session is the state all of
 * these share.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public partial class FrmSynoLia
    {
        public readonly AppSession Session;

        public FrmSynoLia(Account account, dynamic frmMenu) : base(account, (object)frmMenu)
        {
            InitializeComponent();
            // Only the settings of a saved session are reused: they go into a new AppSession, and
            // the rest of the file is not carried over.
            AppSettings cfg = File.Exists(SessionFile) ? JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(SessionFile)).Cfg : new AppSettings();
            Session = new AppSession(account.Code, account.Name, cfg);
            // Each key becomes the node's Name and each value its Text, so key 1 with text
            // Customers gives the node 1:Customers.
            foreach (KeyValuePair<string, string> list in frmMenu.GetLists(account))
            {
                SaveToList.Nodes.Add(list.Key, list.Value);
            }
            FormClosed += (sender, e) => Session.IsProcessing = false;
        }

        /// <summary>
        /// One file per account, e.g. Code DEMO and Id 1 give session-DEMO-1.json beside the
        /// program.
        /// </summary>
        private string SessionFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "session-" + Account.Code + "-" + Account.Id + ".json");

        public void Start()
        {
            BtnProses_Click(BtnProses, EventArgs.Empty);
        }

        public void ResetCount()
        {
            Session.JmlInsert = Session.JmlUpdate = Session.JmlIgnored = 0;
        }

        private void SaveSession(bool showMessage)
        {
            // Copies the current result and log rows in first, so the file, overwritten whole,
            // holds them.
            Session.SetData(Result.Datas, Log.Datas);
            File.WriteAllText(SessionFile, JsonConvert.SerializeObject(Session));
        }

        private void StopScrape()
        {
            Session.IsProcessing = false;
            Category.Enabled = LimitResults.Enabled = SaveToList.Enabled = BtnAddList.Enabled = BtnRefreshList.Enabled = true;
            BtnOtherOptions.Enabled = BtnActions.Enabled = BtnProses.Enabled = true;
            BtnProses.Text = Sunny.UI.BaseConfig<CT>.Current.Process;
        }

        /// <summary>
        /// The list stage: the links of the page shown become the targets, then their details are read.
        /// </summary>
        private async Task ScrapeListAsync()
        {
            Regex filter = new Regex(Session.Cfg.FilterUrls);
            foreach (Element link in await Driver.XPathAsync("//a[@href]"))
            {
                // -1 means no cap. Otherwise the scan stops once the targets, counting any already
                // held, reach the limit, so a limit of 1 keeps only the first passing link.
                if (Session.TargetLimit != -1 && Session.Targets.Count >= Session.TargetLimit)
                {
                    break;
                }
                string url = new Uri(Browser.Source, await link.GetAttributeAsync("href")).AbsoluteUri;
                // Targets are unique by Url: with the pattern /d\d\.html$, other.html is dropped
                // and a second link to d1.html is skipped.
                if (filter.IsMatch(url) && !Session.Targets.Any(t => t.Url == url))
                {
                    Session.Targets.Add(new LeadTarget { Name = await link.EvaluateFunctionAsync<string>("e => e.textContent", link), Url = url });
                }
            }
            AddLog(string.Format("{0} targets", Session.Targets.Count), "LIST", true);
            await ScrapeDetailsAsync();
        }

        /// <summary>
        /// Each lead below Progres 2 is stored once per id in Session.ListIds. A lead with no phone
        /// is counted as ignored when only leads with a phone are saved.
        /// </summary>
        private void timerSaveToDb_Tick(object sender, EventArgs e)
        {
            foreach (Lead lead in Result.Datas.Where(x => x.Progres < 2))
            {
                if (Session.Cfg.IsSaveOnlyHasPhone && string.IsNullOrEmpty(lead.Phone))
                {
                    Session.JmlIgnored++;
                }
                else
                {
                    foreach (string listId in Session.ListIds)
                    {
                        // True counts as an insert and false as an update, per list, so a lead
                        // stored new in two lists adds 2.
                        if (FrmMenu.SaveLead(Account, listId, lead))
                            Session.JmlInsert++;
                        else
                            Session.JmlUpdate++;
                    }
                }
                // Set for ignored leads too, so no lead is saved or counted twice.
                lead.Progres = 2;
            }
        }

        private sealed class TargetCounter
        {
            public FrmSynoLia Form;
            public int Total;

            public void ShowProgress()
            {
                Form.Progres.Maximum = Total;
                Form.Progres.Value = 0;
                Form.Progres.Visible = true;
            }
        }

        private sealed class TargetItem
        {
            public TargetCounter Counter;
            public Lead Dt;

            public bool HasSameExtId(Lead x) => x.ExtId == Dt.ExtId;

            public bool HasSameUrl(LeadTarget x) => x.Url == Dt.Url;
        }

        private sealed class AddedLead
        {
            public TargetItem Item;
            public TabResult tabRes;

            /// <summary>
            /// A name missing from the grid's columns gives null, and the assignment then throws.
            /// </summary>
            public void SetColumnWidths()
            {
                DataGridViewColumnCollection columns = Item.Counter.Form.Result.Columns;
                columns["Name"].Width = tabRes.Name;
                columns["Phone"].Width = tabRes.Phone;
                columns["City"].Width = tabRes.City;
                columns["State"].Width = tabRes.State;
                columns["Country"].Width = tabRes.Country;
            }
        }
    }
}
