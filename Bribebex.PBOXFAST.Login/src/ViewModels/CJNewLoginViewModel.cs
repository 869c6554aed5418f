/*
 * Exported as a non-shared IBoot part named CJNewLoginViewModel. All of its login behaviour comes
 * from LoginPanel.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Login.Models;
using Bribebex.WPF.Core;
namespace Bribebex.PBOXFAST.Login.ViewModels
{
    /// <summary>
    /// CJ登录界面
    /// </summary>
    [Export("CJNewLoginViewModel", typeof(IBoot))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CJNewLoginViewModel : LoginPanel
    {
        public CJNewLoginViewModel() { }
    }
}
