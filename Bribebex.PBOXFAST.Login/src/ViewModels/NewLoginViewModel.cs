/*
 * Login screen exported as an IBoot named NewLoginViewModel, with a fresh instance per import; its
 * behaviour is inherited entirely from LoginPanel.
 */
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login.Models;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("NewLoginViewModel", typeof(IBoot))]
    public class NewLoginViewModel : LoginPanel
    {
        public NewLoginViewModel()
        {
        }
    }
}
