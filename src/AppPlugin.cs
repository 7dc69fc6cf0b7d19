using System.Threading.Tasks;

namespace Obsalin
{
    public class AppPlugin : IPlugin2
    {
        public readonly Account Account;

        public readonly FrmSynoLia FrmPlugin;
        public readonly FrmTemplate FrmTemplate;

        public AppPlugin(Account account, dynamic frmMenu)
        {
            this.Account = account;
            // FrmTemplate is given this same FrmPlugin instance, so both forms drive one
            // automation.
            FrmPlugin = new FrmSynoLia(account, frmMenu);
            this.FrmTemplate = new FrmTemplate(account, frmMenu, FrmPlugin);
        }

        public string Name()
        {
            // Built from Account.Code and Account.Id, so it changes only when the account's code
            // or id changes.
            return Account.Code + Module1.SERT("툿", 1626722834) + Account.Id;
        }

        /// <summary>
        /// Retorna el formulario del plugin
        /// </summary>
        /// <returns>Formulario del plugin</returns>
        public FrmTemplate PluginForm()
        {
            return this.FrmTemplate;
        }

        /// <summary>
        /// Iniciar operaciones del plugin
        /// </summary>
        public async Task Start()
        {
            // There is no await, so this runs synchronously and returns a completed task.
            FrmPlugin.Start();
        }

        /// <summary>
        /// Detener todas las operaciones del plugin
        /// </summary>
        public void Stop()
        {
            FrmPlugin.Close();
        }

        public void ResetCount()
        {
            FrmPlugin.ResetCount();
        }
    }
}
