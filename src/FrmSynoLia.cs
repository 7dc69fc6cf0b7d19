/*
 * Visits each queued lead target in the embedded WebView2 browser and reads the lead's name,
 * username, phone numbers, city and state through XPath queries. New leads are appended to the
 * results; leads whose ExtId is already present are skipped. Every XPath comes from App.ProsesCode
 * for ToolId, with a built-in default when that returns null or empty. Session.IsProcessing is
 * checked at several points, so a stop request ends the run between leads or between page loads.
 * After the loop the session is saved and the method waits briefly for pending leads to reach
 * Progres 2, then reports completion.
 */
using Mapster;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WebView2.DevTools.Dom;
namespace Obsalin
{
    public partial class FrmSynoLia : FrmWithCallBack
    {
        /// <summary>
        /// Dynamic call site, created on first use and reused for every later lead. It invokes a
        /// member on FrmMenu with Account and the current result count as a string. Being static,
        /// it is shared by all instances of the form.
        /// </summary>
        private static CallSite<Action<CallSite, object, Account, string>> menuCallSite;

        private async Task ScrapeDetailsAsync()
        {
            // Records the last stage reached. Only the catch block reads it, to say in the error
            // log where the failure happened.
            int step = 0;
            // Set when the run starts and replaced only after the loop completes normally, so an
            // exception or an early return leaves this value in place.
            Session.LastProcess = Module1.SERT("࣑ࣳ\u08E2࣒ࣳ\u08E2ࣺࣷࣿ", 1153435798);
            string lastUrl = "";
            try
            {
                // One counter is shared by every TargetItem through item.Counter. Its Total is
                // fixed from the queue size before the loop starts.
                TargetCounter counter = new TargetCounter();
                counter.Form = this;
                // In development mode, string pairs are registered under ToolId with code 201
                // before any of the ProsesCode lookups below run.
                if (IsDevelopment)
                {
                    App.IsiListKode(ToolId, 201, Module1.SERT("", 331272583), Module1.SERT("", 1220257894));
                    App.IsiListKode(ToolId, 201, Module1.SERT("", 755066647), Module1.SERT("", 793625344));
                    App.IsiListKode(ToolId, 201, Module1.SERT("", 244965718), Module1.SERT("", 1385266148));
                    App.IsiListKode(ToolId, 201, Module1.SERT("", 1917573534), Module1.SERT("", 1119520473));
                    App.IsiListKode(ToolId, 201, Module1.SERT("֫։֘֨։֘֍օրֳּքփւ։מ", 1020134892), Module1.SERT("ႦႦჭრჿგ\u10C9რჭႴႮჽწქწჯღყღჺႮეႦႦჹგ\u10C9ცქშჺჺႴႮჽწქწჯღყღჺႮეႦშგცღყჽშრყჺႡჽწჱჽႡႠႥႮ\u10CAწქჼქშ჻ႮႠე", 1184370825));
                    App.IsiListKode(ToolId, 201, Module1.SERT("\u18FFᣝᣌ\u18FCᣝᣌᣙᣑᣔᣧ\u18FAᣌᣖᣨᣐᣗᣖᣝ", 1550194872), Module1.SERT("ꯒꯓꯓꮝꮧꮟꮓꮒꮈꮝꮕꮒꮏꯔꮼꮓꮒꮟꮐꮕꮟꮗꯐꯛꮊꮕꮙꮋꮏꮬꮔꮓꮒꮙꯛꯕꮡ", 1460448252));
                    App.IsiListKode(ToolId, 201, Module1.SERT("", 465991335), Module1.SERT("", 303711848));
                    App.IsiListKode(ToolId, 201, Module1.SERT("", 1379539964), Module1.SERT("", 905338678));
                }
                step = 1;
                int index = 0;
                counter.Total = Session.Targets.Count;
                Invoke(new Action(counter.ShowProgress));
                step = 2;
                // The loop runs over a copy because Session.Targets is shrunk with RemoveAll
                // inside it. Enumerating the live list while removing items would throw
                // InvalidOperationException.
                List<LeadTarget> targets = Session.Targets.ToList();
                foreach (LeadTarget target in targets)
                {
                    TargetItem item = new TargetItem();
                    item.Counter = counter;
                    // Returning here, or at the later IsProcessing checks, skips StopScrape, the
                    // final save and the completion dialog. Those steps run only when the whole
                    // queue has been processed.
                    if (!Session.IsProcessing)
                    {
                        return;
                    }
                    step = 3;
                    // Mapster builds a fresh Lead from the target's matching properties. Fields
                    // not scraped below keep the target's values, for example Username when no
                    // username node is found.
                    item.Dt = target.Adapt<Lead>();
                    index = index + 1;
                    lastUrl = item.Dt.Url;
                    // index is incremented before logging, so it is 1-based. The third of ten
                    // targets logs index 3 with Total 10.
                    AddLog(string.Format(Module1.SERT("≤∯≢∿∷≤∮≢∰≤∭≢∶∿∥∿≤∬≢", 216408607), Sunny.UI.BaseConfig<CT>.Current.GetDetail, index, item.Counter.Total, item.Dt.Name), Module1.SERT("밟밸배밹", 1076608086), true);
                    await Browser.NavigateAndWaitAsync(item.Dt.Url, 30000);
                    if (!Session.IsProcessing)
                    {
                        return;
                    }
                    step = 5;
                    // Selectors are looked up again for every lead. A null or empty ProsesCode
                    // result falls back to the default on the next line, so the page structure can
                    // be overridden per tool without changing this method.
                    string containerPath = App.ProsesCode(ToolId, Module1.SERT("", 1794792414));
                    if (containerPath.IsNullOrEmpty())
                    {
                        containerPath = Module1.SERT("", 1736923368);
                    }
                    string usernamePath = App.ProsesCode(ToolId, Module1.SERT("⸉⸫⸺⸊⸫⸺ⸯ⸧⸢⸑⸛⸽⸫⸼⸀ⸯ⸣⸫", 1543056974));
                    if (usernamePath.IsNullOrEmpty())
                    {
                        usernamePath = Module1.SERT("", 658198347);
                    }
                    string namePath = App.ProsesCode(ToolId, Module1.SERT("", 1825630947));
                    if (namePath.IsNullOrEmpty())
                    {
                        namePath = Module1.SERT("╌╍╍┒┹┢━┎┃┑┑╟╅┌┍┏─┐┇┋┌┏┍─┋┎┋┃┐┋┃╅┿", 1851270498);
                    }
                    string phonePath = App.ProsesCode(ToolId, Module1.SERT("", 121685541));
                    if (phonePath.IsNullOrEmpty())
                    {
                        phonePath = Module1.SERT("", 1564579867);
                    }
                    string phone2Path = App.ProsesCode(ToolId, Module1.SERT("", 1260921964));
                    if (phone2Path.IsNullOrEmpty())
                    {
                        phone2Path = Module1.SERT("", 1296239442);
                    }
                    string showPhonePath = App.ProsesCode(ToolId, Module1.SERT("", 1908271667));
                    if (showPhonePath.IsNullOrEmpty())
                    {
                        showPhonePath = Module1.SERT("", 528729546);
                    }
                    string cityPath = App.ProsesCode(ToolId, Module1.SERT("", 2027608886));
                    if (cityPath.IsNullOrEmpty())
                    {
                        cityPath = Module1.SERT("", 1373009874);
                    }
                    string statePath = App.ProsesCode(ToolId, Module1.SERT("", 1168563674));
                    if (statePath.IsNullOrEmpty())
                    {
                        statePath = Module1.SERT("╳╳┯┨┮┳┲┻┇┨┹┤┨╴╵╡╻┌┮┳┪┵┲┿┵┽╦╻━╳╲╲", 938157404);
                    }
                    // Fixed 3-second pause after navigation, before any element is queried, so the
                    // page has time to render.
                    await Task.Delay(3000);
                    item.Dt.Category = Session.Category;
                    // Cleared so the fallback chain further down decides ExtId anew for each lead,
                    // rather than keeping a value copied from the target.
                    item.Dt.ExtId = null;
                    step = 6;
                    // Name, username and the phone-reveal element are searched inside this
                    // container. The phone, city and state paths are evaluated against the whole
                    // page through Driver.
                    HtmlElement container = await WebView2Helper.FindElementSafe(Driver, containerPath, true);
                    step = 7;
                    HtmlElement[] nameNodes = await container.XPathAsync(namePath);
                    // Only the first match is used. With no match, Name is set to a fixed
                    // placeholder instead of the target's value.
                    if (nameNodes.Length > 0)
                    {
                        item.Dt.Name = await nameNodes[0].EvaluateFunctionAsync<string>(Module1.SERT("悋惉惈您悰悗惝惙惞惔惒惜惂忿忺忹必忳惎惓惕惖惏惌惛惚惘忬恧必快恇怨惘惘情情惘忨怩恠悆情快恋怘情惘怹惤措忣怽忢忭怭忭忰忳忼必怈悆怨怹憀惤怘惕惖惏惌惛惚惘憠恡恠悢憀忬恧怩怮忻恱惊忷忷", 1231834601), nameNodes[0]);
                    }
                    else
                    {
                        item.Dt.Name = Module1.SERT("—※›※\u202C‸›†…", 1989222485);
                    }
                    step = 8;
                    HtmlElement[] usernameNodes = await container.XPathAsync(usernamePath);
                    if (usernameNodes.Length > 0)
                    {
                        item.Dt.Username = await usernameNodes[0].EvaluateFunctionAsync<string>(Module1.SERT("ᑭᐨᐵᐶᐨᑭᐦᑡᑦᑦᑭᑺᑜᑭᑰᑼ", 1887114248), usernameNodes[0]);
                    }
                    step = 9;
                    // Phone numbers are read only when the reveal element exists. A script runs on
                    // that element, then a 2-second wait lets the numbers appear before the phone
                    // XPaths are queried.
                    HtmlElement[] showPhoneNodes = await container.XPathAsync(showPhonePath);
                    if (showPhoneNodes.Length > 0)
                    {
                        await showPhoneNodes[0].EvaluateFunctionAsync(Module1.SERT("", 941509436));
                        await Task.Delay(2000);
                        Element[] phoneNodes = await Driver.XPathAsync(phonePath);
                        if (phoneNodes.Length > 0)
                        {
                            item.Dt.Phone = await phoneNodes[0].EvaluateFunctionAsync<string>(Module1.SERT("ͳӥГ", 1170377027), phoneNodes[0]);
                            // Keeps the text after the last separator; Split returns the whole
                            // string when the separator is absent. The regex then removes matching
                            // characters and one leading prefix character is dropped if present.
                            // FormatPhone applies the configured format and initial-digit filter.
                            item.Dt.Phone = item.Dt.Phone.Split(Module1.SERT("ǞǓǂǟǓǂǚǕǎǙǞdžǎǝǖǕǟǎǕǚǞǗdžǏǒǚǕǝǔǒdžȾ", 1394741434), StringSplitOptions.None).Last();
                            item.Dt.Phone = Regex.Replace(item.Dt.Phone, Module1.SERT("൲൵൚൵ം൵ഄ൵ഁ൵ഀ൴", 310185257), "");
                            if (item.Dt.Phone.StartsWith(Module1.SERT("经", 1956806398)))
                            {
                                item.Dt.Phone = item.Dt.Phone.Substring(1);
                            }
                            item.Dt.Phone = StringHelper.FormatPhone(item.Dt.Phone, Session.Cfg.PhoneFormat, Session.Cfg.FilterPhoneInitial);
                        }
                        Element[] phone2Nodes = await Driver.XPathAsync(phone2Path);
                        if (phone2Nodes.Length > 0)
                        {
                            item.Dt.Phone2 = await phone2Nodes[0].EvaluateFunctionAsync<string>(Module1.SERT("శమశళ", 1597561733), phone2Nodes[0]);
                            // Same cleanup as the first phone, using its own separator, pattern
                            // and prefix.
                            item.Dt.Phone2 = item.Dt.Phone2.Split(Module1.SERT("Ľ˷ĸ˺ĸ˻ĸ˹Ĺ", 1046443230), StringSplitOptions.None).Last();
                            item.Dt.Phone2 = Regex.Replace(item.Dt.Phone2, Module1.SERT("ⅩⅮ⅁ⅮℙⅮ℟ⅮℚⅮℛⅯ", 665264434), "");
                            if (item.Dt.Phone2.StartsWith(Module1.SERT("ϧ", 1886323670)))
                            {
                                item.Dt.Phone2 = item.Dt.Phone2.Substring(1);
                            }
                            item.Dt.Phone2 = StringHelper.FormatPhone(item.Dt.Phone2, Session.Cfg.PhoneFormat, Session.Cfg.FilterPhoneInitial);
                        }
                    }
                    // Normalises the pair. An identical second number is dropped, and an empty
                    // first number is replaced by the second. For example, Phone "" and Phone2
                    // "0812" become Phone "0812" and Phone2 null.
                    if (item.Dt.Phone == item.Dt.Phone2)
                    {
                        item.Dt.Phone2 = null;
                    }
                    if (string.IsNullOrEmpty(item.Dt.Phone))
                    {
                        item.Dt.Phone = item.Dt.Phone2;
                        item.Dt.Phone2 = null;
                    }
                    // ExtId takes the phone first, then the name, then a fixed fallback. A lead
                    // with no phone is therefore deduplicated by name.
                    if (string.IsNullOrEmpty(item.Dt.ExtId))
                    {
                        item.Dt.ExtId = item.Dt.Phone;
                        if (string.IsNullOrEmpty(item.Dt.ExtId))
                        {
                            item.Dt.ExtId = item.Dt.Name;
                            if (string.IsNullOrEmpty(item.Dt.ExtId))
                            {
                                item.Dt.ExtId = Module1.SERT("", 1421115551);
                            }
                        }
                    }
                    step = 10;
                    // Duplicates are detected against results already collected, comparing ExtId
                    // through HasSameExtId. A duplicate is logged and its URL is removed from the
                    // queue. It is never added, its city and state are not read, and the progress
                    // bar does not advance.
                    Lead duplicate = Result.Datas.FirstOrDefault(item.HasSameExtId);
                    if (duplicate != null)
                    {
                        AddLog(string.Format(Module1.SERT("ữọỜỬọỜỉềỄẈớỜọỘẈồẘổẈẒẈồẙổẈẅẈồẚổ", 595271336), step, item.Dt.Url, Sunny.UI.BaseConfig<CT>.Current.DuplicateData), Module1.SERT("쇷쇐쇘쇑", 1897513406), true);
                        // Removes the URL from the live session queue, not the loop's copy, so a
                        // saved session will not revisit it.
                        Session.Targets.RemoveAll(item.HasSameUrl);
                    }
                    else
                    {
                        step = 11;
                        Element[] cityNodes = await Driver.XPathAsync(cityPath);
                        if (cityNodes.Length > 0)
                        {
                            string city = await cityNodes[0].EvaluateFunctionAsync<string>(Module1.SERT("Ⳕⳓⳇ", 1074050077), cityNodes[0]);
                            // Keeps only the text after the last occurrence of the separator, or
                            // the whole string when the separator is absent.
                            item.Dt.City = city.Split(Module1.SERT("ｮｄｘｉｌｉ７", 536018733), StringSplitOptions.None).Last();
                        }
                        item.Dt.Country = Module1.SERT("", 1980351311);
                        step = 12;
                        Element[] stateNodes = await Driver.XPathAsync(statePath);
                        if (stateNodes.Length > 0)
                        {
                            string state = await stateNodes[0].EvaluateFunctionAsync<string>(Module1.SERT("Ⰻⰽⰿ", 343663371), stateNodes[0]);
                            // Same split rule as the city, using a different separator.
                            item.Dt.State = state.Split(Module1.SERT("ܴܛ", 950765954), StringSplitOptions.None).Last();
                        }
                        step = 16;
                        if (!string.IsNullOrEmpty(item.Dt.ExtId))
                        {
                            AddedLead added = new AddedLead();
                            added.Item = item;
                            step = 19;
                            // The URL leaves the queue and the lead joins the results before
                            // SaveSession runs. A run that is interrupted later therefore keeps
                            // this lead and resumes with only the remaining targets.
                            Session.Targets.RemoveAll(added.Item.HasSameUrl);
                            Result.AddData(added.Item.Dt);
                            // Column widths for the result grid are applied through Invoke so the
                            // control is changed on the UI thread.
                            added.tabRes = new TabResult();
                            added.tabRes.Name = 400;
                            added.tabRes.Phone = 300;
                            added.tabRes.City = 300;
                            added.tabRes.State = 300;
                            added.tabRes.Country = 300;
                            Invoke(new Action(added.SetColumnWidths));
                            Session.LastUpdate = DateTime.UtcNow;
                            SaveSession(false);
                            // The binder discards the result. The receiver is passed dynamically,
                            // while Account and the count string use their compile-time types.
                            if (menuCallSite == null)
                            {
                                menuCallSite = CallSite<Action<CallSite, object, Account, string>>.Create(Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded, Module1.SERT("휬퉊퉥퉸퉼퉛퉜퉙퉎퉜耈竳筽笉篨竳筻篎笡筿竳筟篕笏篗竳箘箄竳笅稅笏篗竳笙篗笏篒竳公笏篒", 1714503824), null, typeof(FrmSynoLia), new CSharpArgumentInfo[3]
                                {
                                    CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                                    CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null),
                                    CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null)
                                }));
                            }
                            menuCallSite.Target(menuCallSite, FrmMenu, Account, Result.Datas.Count.ToString());
                        }
                        step = 17;
                        // Runs through Invoke because the progress bar is a UI control. Duplicates
                        // skip this branch, so Progres counts only added leads.
                        Invoke(new Action(delegate
                        {
                            Progres.Value++;
                        }));
                        step = 18;
                        // In debug mode the whole scraped lead is logged as JSON.
                        if (Session.IsDebug)
                        {
                            AddLog(JsonConvert.SerializeObject(item.Dt), Module1.SERT("撇撠撨撡", 1098409166), true);
                        }
                        if (!Session.IsProcessing)
                        {
                            return;
                        }
                    }
                    step = 19;
                    // The random pause between IntervalDetailMin and IntervalDetailMax is in
                    // seconds and is converted to milliseconds for Task.Delay. It also applies
                    // after duplicates.
                    int interval = new RandomGenerator().RandomNumber(Session.Cfg.IntervalDetailMin, Session.Cfg.IntervalDetailMax);
                    ShowWaiting(interval);
                    await Task.Delay(interval * 1000);
                }
                step = 20;
                // Reached only when every target in the copy has been handled without a stop
                // request or an exception.
                StopScrape();
                timerSaveSetting.Enabled = false;
                Session.LastProcess = Module1.SERT("", 2058850166);
                Session.LastUpdate = DateTime.UtcNow;
                SaveSession(false);
                step = 21;
                // Polls every 100 ms for at most 10000 / 100 = 100 passes, about 10 seconds. It
                // exits early once no lead has Progres below 2. On timeout the method continues
                // anyway.
                int maxWait = 10000;
                int waitCount = 0;
                while (waitCount < maxWait / 100)
                {
                    if (Result.Datas.Count((Lead x) => x.Progres < 2) == 0)
                    {
                        break;
                    }
                    await Task.Delay(100);
                    waitCount++;
                }
                step = 22;
                // Returns the browser to the last lead URL that was visited.
                Browser.WebView.CoreWebView2.Navigate(lastUrl);
                string message = string.Format(Sunny.UI.BaseConfig<CT>.Current.Completed, ToolName);
                AddLog(message, Module1.SERT("坞坹坱坸", 211638039), true);
                ShowSuccessDialog(message, true);
            }
            catch (Exception ex)
            {
                // Logs the stage and the message, then stops scraping and the save timer. The
                // exception is not rethrown, and neither the session nor LastProcess is updated
                // here.
                AddLog(string.Format(Module1.SERT("ନଞନଞବଣହପଣବէؿ؋ܵ٧وܭٙث٧وےܭٛممٝܭژؼئؽؽإبيت", 1769657513), step, ex.Message), Module1.SERT("׈", 2134262426), true);
                StopScrape();
                timerSaveSetting.Enabled = false;
            }
        }
    }
}
