/*
 * A plain, non-bindable carrier for one order message. It holds account, stock and market codes,
 * the price, direction, order type and property, a repo direction and a send id, with no logic or
 * validation.
 */
using System;

// 委托下单返回信息: Bribebex.WindowMessage[WM_RECEIVE_ORDERS_MESSAGE]
namespace Bribebex.PTrade.Shell.Models
{
    public class OplusWindowMessageInfo
    {
        public string Fund_Account { get; set; } // 股东代码
        public string Account_Code { get; set; } // 交易账户代码
        public string Stock_Code { get; set; }   // 股票代码

        public double Entrust_Price { get; set; } // 委托价格

        public Char EntrustBs { get; set; } // 委托方向: EntrustBsType

        public string Exchange_Type { get; set; } // 交易市场: ExchangeType

        public char CashGroup_Prop { get; set; }  // 成交属性:CashGroupPropType

        public char Entrust_Type { get; set; } // 委托类别
        /// <summary>
        /// Unlike the neighbouring single-char flags, this is a string.
        /// </summary>
        public string Entrust_Prop { get; set; }    // 委托属性

        public string C_Entrust_Direction { get; set; } // 国债回购(occ)类型
        public int Send_ID { get; set; }
    }
}
