/*
 * Drives the plug-in end to end through Program.Host, as the host would. Each test opens a fresh
 * host, writes small HTML pages to the temp folder and loads one into the form's browser. It then
 * ticks the first list, sets the limit and presses Process or Start. Finally it pumps Windows
 * messages until the expected results, saved leads, counters or dialogs appear.
 */
using Obsalin;
using Sunny.UI;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    [Fact]
    public void HostDrivesThePluginsLife()
    {
        AppPlugin plugin = Open(new AppSettings());
        Assert.StartsWith("DEMO", plugin.Name());
        Assert.EndsWith("1", plugin.Name());
        Assert.Same(plugin.PluginForm(), plugin.FrmPlugin.Parent);
        TreeView lists = (TreeView)Find(plugin, "SaveToList");
        Assert.Equal(new[] { "1:Customers", "2:Prospects" }, lists.Nodes.Cast<TreeNode>().Select(n => n.Name + ":" + n.Text));
        AppSession session = plugin.FrmPlugin.Session;
        session.JmlInsert = session.JmlUpdate = session.JmlIgnored = 3;
        plugin.ResetCount();
        Assert.Equal(new[] { 0, 0, 0 }, new[] { session.JmlInsert, session.JmlUpdate, session.JmlIgnored });
        session.IsProcessing = true;
        plugin.Stop();
        Assert.True(plugin.FrmPlugin.IsDisposed);
        Assert.False(session.IsProcessing);
    }

    [Fact]
    public void ARunCollectsEachLeadOnceIntoTheTickedList()
    {
        Page("d1", "<h1>Acme 5550101</h1>");
        Page("d2", "<h1>Bolt 5550202</h1>");
        Page("d3", "<h1>Acme 5550101</h1>");
        Page("other", "<h1>Other 5550303</h1>");
        // With the filter below, the targets are d1, d2 and d3: other.html fails the pattern and
        // the second d1 link is a repeat. d3 repeats d1's heading, so only two leads are expected.
        string list = Page("list", "<a href='d1.html'>A</a><a href='other.html'>O</a><a href='d1.html'>A</a><a href='d2.html'>B</a><a href='d3.html'>C</a>");
        AppPlugin plugin = Open(new AppSettings { FilterUrls = @"/d\d\.html$" });
        // The link cannot form a URI; the run only has to end with the button usable again.
        Run(plugin, Page("badlink", "<a href='http://[x'>X</a>"), "1", ((Button)Find(plugin, "BtnProses")).PerformClick);
        Until(() => Find(plugin, "BtnProses").Enabled && !plugin.FrmPlugin.Session.IsProcessing);
        // Stores an XPath that cannot be parsed, for the same check; the next call puts //h1 back.
        App.IsiListKode(plugin.FrmPlugin.ToolId, 201, "", "//h1[");
        Run(plugin, list, "1", ((Button)Find(plugin, "BtnProses")).PerformClick);
        Until(() => Find(plugin, "BtnProses").Enabled && !plugin.FrmPlugin.Session.IsProcessing);
        App.IsiListKode(plugin.FrmPlugin.ToolId, 201, "", "//h1");

        Run(plugin, list, BaseConfig<CT>.Current.WaitingValue, ((Button)Find(plugin, "BtnProses")).PerformClick);
        Until(() => Dialog("Success") != null);

        Assert.Equal(new[] { "Acme 5550101", "Bolt 5550202" }, plugin.FrmPlugin.Result.Datas.Select(x => x.Name));
        HostMenu menu = (HostMenu)plugin.FrmPlugin.FrmMenu;
        // List 1 holds the same leads in the same order and list 2 holds none, since only the
        // first node was ticked.
        Assert.Equal(plugin.FrmPlugin.Result.Datas.Select(x => x.ExtId), menu.Leads["1"].Select(x => x.ExtId));
        Assert.Empty(menu.Leads["2"]);
        Assert.Equal(2, plugin.FrmPlugin.Session.JmlInsert);
        Assert.EndsWith(": 2 results", plugin.PluginForm().Text);
        Assert.Contains(plugin.FrmPlugin.ToolName, Dialog("Success"));
        Assert.True(Find(plugin, "BtnProses").Enabled);
    }

    [Fact]
    public void ProcessWithNoListTickedOnlyWarns()
    {
        AppPlugin plugin = Open(new AppSettings());
        ((Button)Find(plugin, "BtnProses")).PerformClick();
        Assert.Equal(BaseConfig<CT>.Current.SelectListBeforeStart, Dialog("Warning"));
        Assert.False(plugin.FrmPlugin.Session.IsProcessing);
        Assert.True(Find(plugin, "BtnProses").Enabled);
    }

    [Fact]
    public void TheLimitEndsTheListAndALeadWithoutPhoneIsNotSavedWhenAsked()
    {
        Page("nophone", "<p>No phone here</p>");
        Page("d1", "<h1>Acme 5550101</h1>");
        string list = Page("list2", "<a href='nophone.html'>N</a><a href='d1.html'>A</a>");
        AppPlugin plugin = Open(new AppSettings { IsSaveOnlyHasPhone = true });

        // Limit 1 keeps only the first link, the page without a phone, so its lead is found but
        // counted as ignored instead of saved.
        Run(plugin, list, "1", () => plugin.Start());
        Until(() => Dialog("Success") != null);

        Assert.Single(plugin.FrmPlugin.Result.Datas);
        Assert.Empty(((HostMenu)plugin.FrmPlugin.FrmMenu).Leads["1"]);
        Assert.Equal(1, plugin.FrmPlugin.Session.JmlIgnored);
    }

    private static AppPlugin Open(AppSettings cfg)
    {
        // ToList copies the forms first, since closing a form removes it from OpenForms while the
        // loop runs.
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            form.Close();
        // Lets awaited continuations return to this thread, where Until runs them by pumping
        // messages.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        AppPlugin plugin = Program.Host(new string[0]);
        // Zero detail intervals remove the waits between pages; these settings replace whatever
        // the session file gave.
        cfg.IntervalDetailMin = cfg.IntervalDetailMax = 0;
        plugin.FrmPlugin.Session.Cfg = cfg;
        App.IsiListKode(plugin.FrmPlugin.ToolId, 201, "", "//h1");
        plugin.PluginForm().Show();
        return plugin;
    }

    private static void Run(AppPlugin plugin, string listUrl, string limit, Action start)
    {
        Task load = plugin.FrmPlugin.Browser.InitDriver(listUrl);
        Until(() => load.IsCompleted);
        ((TreeView)Find(plugin, "SaveToList")).Nodes[0].Checked = true;
        Find(plugin, "LimitResults").Text = limit;
        start();
    }

    private static string Page(string name, string body)
    {
        string path = Path.Combine(Path.GetTempPath(), name + ".html");
        File.WriteAllText(path, "<html><body>" + body + "</body></html>");
        return new Uri(path).AbsoluteUri;
    }

    private static Control Find(AppPlugin plugin, string name)
    {
        return plugin.FrmPlugin.Controls.Find(name, true)[0];
    }

    private static string Dialog(string kind)
    {
        // A dialog is a form titled with its kind, whose first control is the message label; the
        // result is null when none is open.
        return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == kind)?.Controls[0].Text;
    }

    private static void Until(Func<bool> done)
    {
        // Pumps messages every 20 ms for up to 60 s so that timers, key handlers and continuations
        // run; the final assert fails on timeout.
        for (DateTime end = DateTime.Now.AddSeconds(60); !done() && DateTime.Now < end; Thread.Sleep(20))
            Application.DoEvents();
        Assert.True(done());
    }
}
