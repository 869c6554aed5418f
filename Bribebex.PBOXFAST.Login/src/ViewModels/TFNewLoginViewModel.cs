/*
 * Exports a login panel through MEF as IBoot under contract name "TFNewLoginViewModel", creating a
 * new instance per import; all behavior comes from LoginPanel.
 */
using System.ComponentModel.Composition;

using Bribebex.PBOXFAST.Login.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    [Export("TFNewLoginViewModel", typeof(IBoot))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class TFNewLoginViewModel : LoginPanel
    {
        public TFNewLoginViewModel()
        {
        }
    }

}
