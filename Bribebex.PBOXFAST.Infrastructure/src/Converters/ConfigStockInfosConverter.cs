/*
 * Builds the contract list for a binding from the stocks section of a configuration file and
 * ignores the bound value. The file is opened once per converter instance, but every Convert call
 * rebuilds a fresh list. Each item gets its market code from MarketExchangeTypeHelper and its
 * market name from the system configuration, and the rebuild time is logged.
 */
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls.Models;
using Bribebex.WPF.Core;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    /// <summary>
        /// 合约转换器
        /// </summary>
    public class ConfigStockInfosConverter : InstanceMarkupExtension<ConfigStockInfosConverter>, IValueConverter
    {

        Config config;
        /// <summary>
        /// Resolved from the IoC container by the field initializer, which runs before the
        /// constructor body, so an IGlobal must already be registered when the converter is
        /// created.
        /// </summary>
        Global globalContext = (Global)IoC.Get<IGlobal>();

        public ConfigStockInfosConverter()
        {
            
            config = Config.Open("StockInfo\\stockinfo.xml");

        }
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value">绑定值</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)

        {

            DateTime starttime = DateTime.Now;
            List<StockInfo> list = new List<StockInfo>();
            foreach (ConfigItem item in config["stocks"].Items)
            {
                StockInfo stockInfo = new StockInfo();
                stockInfo.StockCode = item.GetAttribute("StockCode");

                stockInfo.ExchangeType = item.GetAttribute("ExchangeType");
                // Both the market code and the market name derive from the exchange type read just
                // above, so that attribute has to be set first.
                stockInfo.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(stockInfo.ExchangeType);

                stockInfo.MarketName = GetMarketName(stockInfo.ExchangeType);
                list.Add(stockInfo);
            }
            DateTime endtime = DateTime.Now;
            TimeSpan ts = endtime.Subtract(starttime);
            UcfContext.LogDebug("ConfigStockInfosConverter.Convert-->13xml合约耗时：" + ts.TotalMilliseconds);
            // A new list is returned on each call, so separate conversions never share items.
            return list;

        }

        /// <summary>
        /// 逆转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获取交易市场名称
        /// </summary>
        /// <param name="dictKey"></param>
        /// <returns></returns>
        private string GetMarketName(string dictKey)
        {

            // The exchange type is matched against item keys in the StockInfo/ExchangeType
            // dictionary, and the first match's name is used.
            ConfigItem myconfigitem = globalContext.SystemConfig["StockInfo"]["ExchangeType"]
                .Items
                .FirstOrDefault(i => i.Key == dictKey);

            if (myconfigitem != null)
            {
                return myconfigitem.Name;
            }
            else
            {
                // An exchange type with no dictionary entry falls back to its raw key as the
                // market name.
                return dictKey;
            }

        }

    }
}
