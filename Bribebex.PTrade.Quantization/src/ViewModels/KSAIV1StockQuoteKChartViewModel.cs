/*
 * Defines an empty plugin view model for a stock K-chart view. It is exported under a string
 * contract so the host can create it by name, and it adds no state or behaviour beyond its base
 * class.
 */
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.HttpRequest;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using Newtonsoft.Json;
using System.Timers;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared gives every import or lookup of this contract its own new instance.
    /// </summary>
    [Export("KSAIV1StockQuoteKChartViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1StockQuoteKChartViewModel : Plugin
    {
        public KSAIV1StockQuoteKChartViewModel()
        {

        }

    }
}
