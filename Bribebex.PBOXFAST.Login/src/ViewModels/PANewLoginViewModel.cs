/*
 * Login screen exported as an IBoot named PANewLoginViewModel, with a fresh instance per import;
 * all of its behaviour comes from LoginPanel.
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
    [Export("PANewLoginViewModel", typeof(IBoot))]
    public class PANewLoginViewModel : LoginPanel
    {
        public PANewLoginViewModel()
        {
        }
    }
}
