/*
 * Exports LoginViewModel unchanged as an IBoot under the contract name XCLoginViewModel, with a
 * new instance for every import.
 */
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login.Models;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    [Export("XCLoginViewModel", typeof(IBoot))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class XCLoginViewModel : LoginViewModel, IBoot
    {
    }
}
