using System.ComponentModel.Composition;
using Bribebex.WPF.Core;


namespace Bribebex.PBOXFAST.Login.ViewModels
{
    /// <summary>
    /// Exported as a screen with no logic of its own; NonShared gives each import a fresh instance.
    /// It is the notify window that MarketProcess opens under the name "PBOXFAST".
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("PBOXFAST", typeof(IScreen))]
    public class NotifyViewModel : Screen
    {
    }
}
