/*
 * Publishes ETFArbitrageViewModel to MEF as an IPlugin under a contract of the same name. The
 * NonShared policy gives each import its own instance, and the empty constructor leaves all logic
 * to ArbitrageTool.
 */
using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PBOXFAST.Infrastructure;
using SELLAFEN;
using SELLAFEN.DataCenter.ServiceModel;
using System.ComponentModel.Composition;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Windows.Threading;


namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    [Export("ETFArbitrageViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ETFArbitrageViewModel : ArbitrageTool
    {
        public  ETFArbitrageViewModel()
        {
        }
    }
}
