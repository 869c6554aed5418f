using System.ComponentModel.Composition;
using Bribebex.WPF.Core;


namespace Bribebex.PBOXFAST.Login.ViewModels
{
    /// <summary>
    /// Exported as a screen with no logic of its own; NonShared gives each import a fresh instance.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("NotifyViewModel", typeof(IScreen))]
    public class NotifyViewModel : Screen
    {
    }
}
