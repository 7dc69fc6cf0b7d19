using Sunny.UI;
using System.Windows.Forms;

namespace Obsalin
{
    public partial class FrmSynoLia
    {
        private TextBox Category;
        private TextBox LimitResults;
        private UIComboTreeView SaveToList;
        private CheckBox IsDebug;
        private CheckBox IsLoadImages;
        private Button BtnAddList;
        private Button BtnRefreshList;
        private Button BtnOtherOptions;
        private Button BtnActions;
        private Button BtnExportToExcel;
        private Button BtnProses;
        private ProgressBar Progres;
        private Timer timerSaveSetting;
        private Timer timerSaveToDb;

        private void InitializeComponent()
        {
            Category = new TextBox { Name = "Category" };
            LimitResults = new TextBox { Name = "LimitResults", Text = "10" };
            SaveToList = new UIComboTreeView { Name = "SaveToList", Height = 60 };
            IsDebug = new CheckBox { Name = "IsDebug", Text = "Debug", AutoSize = true };
            IsLoadImages = new CheckBox { Name = "IsLoadImages", Text = "Load images", AutoSize = true };
            BtnAddList = new Button { Name = "BtnAddList", Text = "Add list", AutoSize = true };
            BtnRefreshList = new Button { Name = "BtnRefreshList", Text = "Refresh lists", AutoSize = true };
            BtnOtherOptions = new Button { Name = "BtnOtherOptions", Text = "Other options", AutoSize = true };
            BtnActions = new Button { Name = "BtnActions", Text = "Actions", AutoSize = true };
            BtnExportToExcel = new Button { Name = "BtnExportToExcel", Text = "Export to Excel", AutoSize = true };
            BtnProses = new Button { Name = "BtnProses", Text = BaseConfig<CT>.Current.Process, AutoSize = true };
            BtnProses.Click += BtnProses_Click;
            Progres = new ProgressBar { Name = "Progres" };
            timerSaveSetting = new Timer { Interval = 5000 };
            timerSaveSetting.Tick += (sender, e) => SaveSession(false);
            timerSaveToDb = new Timer { Interval = 1000 };
            timerSaveToDb.Tick += timerSaveToDb_Tick;
            FlowLayoutPanel options = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            options.Controls.AddRange(new Control[]
            {
                new Label { Text = "Category", AutoSize = true }, Category,
                new Label { Text = "Limit", AutoSize = true }, LimitResults,
                new Label { Text = "Save to", AutoSize = true }, SaveToList,
                IsDebug, IsLoadImages, BtnAddList, BtnRefreshList, BtnOtherOptions, BtnActions, BtnExportToExcel, BtnProses, Progres
            });
            Controls.Add(options);
            Name = "FrmSynoLia";
            Text = "Leads";
        }
    }
}
