/*
 * Handles the start button: when a list is selected, it copies the form options into Session,
 * clears the previous log, results and targets, locks the input controls and resets the page,
 * scroll and insert/update/ignore counters. It then enables both timers, saves the session,
 * initializes the browser driver and awaits the list scrape. The checkpoint variable records the
 * last step reached, so a failure is logged with that step before StopScrape runs and the settings
 * timer is switched off.
 */
using Sunny.UI;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Obsalin
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public partial class FrmSynoLia : FrmWithCallBack
    {
        private async void BtnProses_Click(object sender, EventArgs e)
        {
            int checkpoint = 0;
            try
            {
                checkpoint = 1;
                // With no list text the method only shows a warning and leaves every control and
                // Session value as it was.
                if (string.IsNullOrEmpty(SaveToList.Text))
                    ShowWarningDialog(BaseConfig<CT>.Current.SelectListBeforeStart);
                else
                {
                    checkpoint = 2;
                    BtnProses.Enabled = false;
                    checkpoint = 3;
                    Session.Category = Category.Text;
                    Session.IsDebug = IsDebug.Checked;
                    Session.IsLoadImage = IsLoadImages.Checked;
                    checkpoint = 4;
                    Session.LastProcess = "";
                    AddLog(BaseConfig<CT>.Current.Starting, GETGENERATE(), true);

                    FrmMenu.SetUserActivity(Account, "1");

                    Log.ClearData();
                    Result.ClearData();
                    Session.Targets.Clear();
                    // The waiting placeholder is not numeric, so it is swapped for "-1" before the
                    // conversion below; any other non-numeric text makes Convert.ToInt32 throw and
                    // is logged as checkpoint 4.
                    if (LimitResults.Text == BaseConfig<CT>.Current.WaitingValue) LimitResults.Text = "-1";
                    Session.SearchKeyword = "";
                    Session.Category = Category.Text;
                    Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
                    // Both queries apply the same Checked filter, so the node Name values and the
                    // node Text values pair up by position as long as the tree does not change
                    // between them.
                    Session.ListIds = SaveToList.Nodes.Descendants().Where(n => n.Checked)
                                                  .Select(n => n.Name)
                                                  .ToList();
                    Session.ListIdsStr = SaveToList.Nodes.Descendants().Where(n => n.Checked)
                                                  .Select(n => n.Text)
                                                  .ToList();
                    Session.IsDebug = IsDebug.Checked;
                    {
                        Category.Enabled = false;
                        LimitResults.Enabled = false;
                        SaveToList.Enabled = false;
                        BtnAddList.Enabled = false;
                        BtnRefreshList.Enabled = false;
                        BtnOtherOptions.Enabled = false;
                        BtnActions.Enabled = false;
                        Progres.Visible = false;
                        BtnExportToExcel.Visible = Result.Datas.Count > 0;
                    }
                    {
                        Session.Page = 1;
                        Session.ScrollKe = 1;
                        Session.IsProcessing = true;
                        Session.IsStopScroll = false;
                        BtnProses.Text = BaseConfig<CT>.Current.Stop;

                        Session.JmlInsert = 0;
                        Session.JmlUpdate = 0;
                        Session.JmlIgnored = 0;
                    }
                    checkpoint = 5;
                    timerSaveSetting.Enabled = true;
                    timerSaveToDb.Enabled = true;
                    Session.LastUpdate = DateTime.UtcNow;

                    SaveSession(false);
                    checkpoint = 6;
                    // Both calls are awaited inside the try, so a failure in driver setup or in
                    // scraping reaches the catch below instead of escaping the async void handler.
                    await Browser.InitDriver("");
                    await ScrapeListAsync();
                }
            }
            catch (Exception ex)
            {
                // The checkpoint value tells which block failed; for example, 4 covers everything
                // from clearing the session's last process through the counter resets.
                AddLog(string.Format("Error Checkpoint {0} , !!! {1}", checkpoint, ex.Message), "PROSES", true);
                StopScrape();
                // Only the settings timer is switched off here; timerSaveToDb is not touched in
                // this handler.
                timerSaveSetting.Enabled = false;
            }
        }
    }
}
