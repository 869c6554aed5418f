/*
 * Holds what a risk prompt shows and offers two commands that close the view with true or false.
 * It carries a caption, whether the investor counts as appropriate, the investor's assessed risk
 * level and the fund's risk level. The two levels are plain strings stored as given. Nothing here
 * compares them or derives IsAppropriate from them, so whoever fills the model must set that flag.
 */
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// 风险提示
    /// </summary>
    public class RiskNoticeViewModel : Plugin
    {
        /// <summary>
        /// 风险窗口标题
        /// </summary>
        public string Caption
        {
            get { return GetValue(() => Caption); }
            set { SetValue(() => Caption, value); }
        }

        /// <summary>
        /// 是否为适当投资者
        /// </summary>
        public bool IsAppropriate
        {
            get { return GetValue(() => IsAppropriate); }
            set { SetValue(() => IsAppropriate, value); }
        }

        /// <summary>
        /// 风险评估级别
        /// </summary>
        public string CorpRiskLevel
        {
            get { return GetValue(() => CorpRiskLevel); }
            set { SetValue(() => CorpRiskLevel, value); }
        }

        /// <summary>
        /// 基金风险等级
        /// </summary>
        public string ProdriskLevel
        {
            get { return GetValue(() => ProdriskLevel); }
            set { SetValue(() => ProdriskLevel, value); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RiskNoticeViewModel()
        {
        }

        /// <summary>
        /// 是
        /// </summary>
        public DelegateCommand YesCommand
        {
            get
            {
                // Like NoCommand, the getter returns a new command on each read; confirming closes
                // with true whatever IsAppropriate holds.
                return new DelegateCommand(() =>
                {
                    TryClose(true);
                });
            }
        }

        /// <summary>
        /// 否
        /// </summary>
        public DelegateCommand NoCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Declining passes false to TryClose; the caption and the risk fields play no
                    // part in either command.
                    TryClose(false);
                });
            }
        }
    }
}
