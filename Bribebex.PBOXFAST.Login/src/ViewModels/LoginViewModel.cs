/*
 * Login screen exported to MEF as an IBoot named LoginViewModel, with a new instance per import;
 * all its behaviour comes from LoginPanel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login.Models;
using Bribebex.WPF.Core;
using Bribebex.Core;
using Bribebex.WPF.Controls;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    [Export("LoginViewModel", typeof(IBoot))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LoginViewModel : LoginPanel
    {
        public LoginViewModel()
        {
        }
    }
}
