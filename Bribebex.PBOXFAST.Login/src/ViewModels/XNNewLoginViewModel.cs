/*
 * Exports LoginPanel unchanged under the IBoot contract named XNNewLoginViewModel, with a new
 * instance for every import.
 */
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Login.Models;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    [Export("XNNewLoginViewModel", typeof(IBoot))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class XNNewLoginViewModel : LoginPanel
    {
    }
}
