/*
 * Entrust confirmation plugin that adds one bindable char, EntrustType, held through the base
 * GetValue/SetValue mechanism.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.Core;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
public class ETFTrendSingleEntrustConfirmViewModel : EntrustConfirmPlugin
{
public char EntrustType { get => GetValue(() => EntrustType); set => SetValue(() => EntrustType, value); }
}
}
