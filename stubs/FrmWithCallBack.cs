// Stand-in for the host kit's plug-in form: the result and log grids, and the browser: an address box
// (Enter loads it) over a plain page loader (WebClient and HtmlAgilityPack) that shows the page's text.
using HtmlAgilityPack;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;

namespace Obsalin
{
    public class FrmWithCallBack : UIForm
    {
        public readonly Account Account;
        public readonly dynamic FrmMenu;
        public readonly BrowserView Browser = new BrowserView { Dock = DockStyle.Fill };
        public readonly GridList<Lead> Result = new GridList<Lead> { Dock = DockStyle.Bottom, Height = 170 };
        public readonly GridList<Log> Log = new GridList<Log> { Dock = DockStyle.Bottom, Height = 120 };

        public FrmWithCallBack(Account account, dynamic frmMenu)
        {
            Account = account;
            FrmMenu = frmMenu;
            Controls.Add(Browser);
            Controls.Add(Log);
            Controls.Add(Result);
        }

        public string ToolId => GetType().Name;

        public string ToolName => Text;

        public bool IsDevelopment => Debugger.IsAttached;

        /// <summary>
        /// The document of the page the browser shows.
        /// </summary>
        public HtmlElement Driver => new HtmlElement(Browser.Document.DocumentNode);

        public void AddLog(string message, string type, bool show)
        {
            Log.AddData(new Log { Time = DateTime.Now, Type = type, Message = message });
        }

        public void ShowWaiting(int seconds)
        {
            AddLog(seconds + " s", "WAIT", true);
        }

        public string GETGENERATE()
        {
            return Guid.NewGuid().ToString("N");
        }
    }

    public class GridList<T> : DataGridView
    {
        public readonly List<T> Datas = new List<T>();
        private readonly BindingSource source;

        public GridList()
        {
            ReadOnly = true;
            AllowUserToAddRows = false;
            source = new BindingSource { DataSource = Datas };
            DataSource = source;
        }

        public void AddData(T data)
        {
            Datas.Add(data);
            source.ResetBindings(false);
        }

        public void ClearData()
        {
            Datas.Clear();
            source.ResetBindings(false);
        }
    }

    public class BrowserView : Panel
    {
        public readonly TextBox Address = new TextBox { Name = "Address", Dock = DockStyle.Top };
        private readonly TextBox page = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        public HtmlAgilityPack.HtmlDocument Document = new HtmlAgilityPack.HtmlDocument();
        public Uri Source;

        public BrowserView()
        {
            Controls.Add(page);
            Controls.Add(Address);
            Address.KeyDown += async (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    await NavigateAndWaitAsync(Address.Text, 30000);
            };
        }

        public BrowserView WebView => this;

        public BrowserView CoreWebView2 => this;

        public Task InitDriver(string url)
        {
            return url == "" ? Task.CompletedTask : NavigateAndWaitAsync(url, 30000);
        }

        public async void Navigate(string url)
        {
            await NavigateAndWaitAsync(url, 30000);
        }

        /// <summary>
        /// Loads an http(s) or file address; a page that cannot be had shows its error, as a browser's error page.
        /// </summary>
        public async Task NavigateAndWaitAsync(string url, int timeoutMs)
        {
            Address.Text = url;
            string html;
            try
            {
                Source = new Uri(url);
                Task<string> download = new WebClient().DownloadStringTaskAsync(Source);
                html = await Task.WhenAny(download, Task.Delay(timeoutMs)) == download ? await download : "The page took too long to answer.";
            }
            catch (Exception ex)
            {
                html = ex.Message;
            }
            Document = new HtmlAgilityPack.HtmlDocument();
            Document.LoadHtml(html);
            page.Text = HtmlEntity.DeEntitize(Document.DocumentNode.InnerText).Trim();
        }
    }
}
