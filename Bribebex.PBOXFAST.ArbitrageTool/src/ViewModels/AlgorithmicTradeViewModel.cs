/*
 * Exports this view model to MEF as an IPlugin under the contract name
 * "AlgorithmicTradeViewModel". The NonShared policy gives every import a new instance, and all
 * behaviour is inherited from ArbitrageTool.
 */
using Bribebex.PBOXFAST.ArbitrageTool.Models;
using Bribebex.PBOXFAST.Infrastructure;
using SELLAFEN;
using SELLAFEN.DataCenter.ServiceModel;
using System.ComponentModel.Composition;
using System.Runtime.ExceptionServices;

namespace Bribebex.PBOXFAST.ArbitrageTool.ViewModels
{
    [Export("AlgorithmicTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgorithmicTradeViewModel : ArbitrageTool
    {
        public  AlgorithmicTradeViewModel()
        {
        }
    }
}
