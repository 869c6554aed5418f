/*
 * WPF converters that let portfolio and trade-monitor views bind to monitoring state held on the
 * owning AlphaTrade object. The portfolio converters walk from the portfolio to its
 * ATPortfolioManager owner, then to that manager's AlphaTrade container and the MonitorItems of
 * its monitor region, and match entries by portfolio Id. ATTradeMonitorSelectStatusConverter folds
 * the EnableTrade flags of a collection into a three-state result. All ConvertBack methods throw
 * NotSupportedException, so these bindings only work one way. SaveStatus just holds a first-open
 * flag and a close date.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using SELLAFEN.AlgoTrade;
using SELLAFEN.DataCenter;
using QUABERIX.Component.Quote;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SELLAFEN.AlphaTrade
{
    public class SaveStatus
    {
        public bool isFirstOpen { get; set; }
        public DateTime closeDate { get; set; }
    }

    /// <summary>
    /// Yields true when the portfolio has an entry in the monitor list, and false otherwise.
    /// </summary>
    public class ATPortfolioMonitorConverter : IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var portfolio = value as ATPortfolio;
            var manager= portfolio.Owner as ATPortfolioManager;

            var alphaTrade = manager.Container as AlphaTrade;

            ObservableCollection<ATPortfolioMonitorItem> items = alphaTrade.PortfolioMonitorRegion.MonitorItems;

            if (items != null && portfolio != null)
            {
                return (items.Any(i => i.Id == portfolio.Id));
            }

            return false;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The multi-binding form reads the portfolio from the second bound value, at index 1;
            // the first value is ignored, and a non-portfolio value yields false.
            var portfolio = values[1] as ATPortfolio;
            if (portfolio == null)
            {
                return false;
            }
            var manager = portfolio.Owner as ATPortfolioManager;

            var alphaTrade = manager.Container as AlphaTrade;

            ObservableCollection<ATPortfolioMonitorItem> items = alphaTrade.PortfolioMonitorRegion.MonitorItems;

            if (items != null && portfolio != null)
            {
                return (items.Any(i => i.Id == portfolio.Id));
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ATPortfolioMonitorListConverter : IValueConverter
    {
        /// <summary>
        /// Yields true when the portfolio has no monitor entry or its entry still has Default trade
        /// status, and false once it is in any other trade status.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var portfolio = value as ATPortfolio;

                var manager = portfolio.Owner as ATPortfolioManager;

                var alphaTrade = manager.Container as AlphaTrade;

                ObservableCollection<ATPortfolioMonitorItem> items = alphaTrade.PortfolioMonitorRegion.MonitorItems;

                if (items != null && portfolio != null)
                {
                    ATPortfolioMonitorItem item = items.FirstOrDefault(e => e.Id == portfolio.Id);
                    if (item == null || item.TradeStatus == ATPortfolioTradeStatus.Default)
                        return true;
                    else
                        return false;
                }

                // A null MonitorItems collection is also treated as "not monitored" and yields
                // true.
                return true;
            }
            catch
            {
                // Any exception while walking the owner chain, for example a null Owner or
                // Container, yields false instead of breaking the binding.
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ATTradeMonitorSelectStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ICollection<ATTradeMonitorItem> items = value as ICollection<ATTradeMonitorItem>;
            if (items != null)
            {
                // All returns true on an empty collection, so an empty list gives true. Mixed
                // flags, or a value that is not an ICollection of ATTradeMonitorItem, fall through
                // to null.
                if (items.All(i => i.EnableTrade == true))
                {
                    return true;
                }
                else if (items.All(i => i.EnableTrade == false))
                {
                    return false;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
