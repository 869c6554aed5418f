/*
 * Maps a quote code's market identifier to a user type and a trade client name.
 */
using System;
using System.Linq;
using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class QuoteTypeHelper
    {
        ///为了是所有事情都在配置文件里面配置好，目前这个类中的方法已废除，做到装配，而且这个方法可能根本用不到
        public static object[] GetTransferPramByQuoteCode(QuoteCode quoteCode)
        {
            string[] ssmics = new string[] { "XSHG", "XSHE", "HK" };
            string[] zzmics = new string[] { "XDCE", "XSGE", "XZCE", "CCFX" };
            UserType userType = UserType.None;
            string pcClientName = string.Format("{0}.{1}", Constant.PC_SECU_TRADE, Constant.CAOCANG);
            // Matching is exact and case-sensitive against the two lists; a Mic in neither, null
            // included, keeps UserType.None and the PC_SECU_TRADE client name.
            if (ssmics.Contains(quoteCode.Mic))
            {
                userType = UserType.Futu;
                pcClientName = string.Format("{0}.{1}", Constant.PC_FUTU_TRADE, Constant.DUIJUE);
            }else if (zzmics.Contains(quoteCode.Mic))
            {
                userType = UserType.Option;
                pcClientName = string.Format("{0}.{1}", Constant.PC_OPTION_TRADE, Constant.CAOCANG);
            }
            // Callers read the result by position: index 0 is the UserType and index 1 the client
            // name string.
            return new object[] { userType, pcClientName };
        }
    }
}
