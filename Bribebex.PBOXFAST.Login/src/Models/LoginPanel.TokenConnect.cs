/*
 * Looks up the login token for the selected operator, records which section number belongs to each
 * account, and opens the T2 trade connection. Token and section data sit in dictionaries shared
 * across the partial class, and CreateConnect reports connection failures as a Reply instead of
 * throwing.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.Communication;
using TORREBEX.Tools;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Controls;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login.Views;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.Models
{
    public partial class LoginPanel : Plugin, IBoot
    {
        #region 欲链风控改造代码
        private void InitailizeTokenAndOperator()
        {
            // Outside swap mode, or when no token is needed, TokenStr keeps whatever value it
            // already had.
            if (IsSwapMode && IsNeedToken)
            {
                string token;
                var isExisted = tokenByAccount.TryGetValue(OperatorNo, out token);
                if (isExisted)
                {
                    TokenStr = token;
                }
                else
                {
                     // Clearing TokenStr stops an earlier operator's token from staying in place
                     // when this operator has none stored.
                     TokenStr = "";
                }

            }
        }
        #endregion 

        /// <summary>
        /// The node holds an 8-character section number followed by the account, so "12345678A01"
        /// maps account "A01" to section "12345678". The first entry for an account is kept, and a
        /// node shorter than 8 characters makes Substring throw.
        /// </summary>
        private void InitailizeOperatorAndTokenInfo(string node)
        {
            if (!sectionNoByAccount.ContainsKey(node.Substring(8)))
            {
                sectionNoByAccount.Add(node.Substring(8), node.Substring(0, 8));
            }
        }


        /* 判断当前配置项的节点是否是替代交易的交易员 */
        /// <summary>
        /// 创建连接。如果T2未连接，则读取交易配置信息文件并创建连接。
        /// 如果已经连接，就什么也不做。
        /// </summary>
        private Reply CreateConnect()
        {
            var t2 = UcfContext.T2;

            if (!t2.Connected || IsContained(t2)) /* 如果未连接或者连接组已经改变了 */
                try
                {
                    /* 创建连接 */
                    var tradeGroup = SettingService.ReadCurrentTradeGroup();
                    LoginHelper.CreateConnect(tradeGroup, t2, false);
                    // This is set only after a successful connect, so a failed attempt leaves the
                    // previous group recorded.
                    this.lastTradeGroup = tradeGroup;
                }
                catch (T2CommunicationException ex)
                {
                    UcfContext.LogException(ex);
                    return new Reply(ex.ErrorNo, ex.ErrorInfo);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    // General exceptions carry no error number, so -1 stands in as the code.
                    return new Reply(-1, ex.Message);
                }

            // An empty Reply signals success, whether a new connection was made or the existing
            // one was kept.
            return new Reply();
        }

        private bool IsSelected(ConfigItem item)
        {
            return item.Value == OperatorNo;
        }

        private bool IsSelected2(ConfigItem item)
        {
            return item.Value == OperatorNo;
        }

    }
}
