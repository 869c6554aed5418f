/*
 * Describes a hedge as a buy leg and a sell leg, each with a contract code, handicap, price
 * offset, withdraw time, futures direction and exposure. The constructor opens the buy leg and
 * closes the sell leg, with a withdraw time of 3000 on each. Clone copies all twelve leg
 * properties into a fresh instance. Validate casts the container to QCControl to show a message
 * for the first rule broken: both contract codes must be non-empty and the two directions must
 * differ.
 */
using System;
using System.Windows;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioHedgingSetting : Setting, ICloneable
    {
        /// <summary>
        /// The default directions differ (Open against Close), so a new setting fails Validate only
        /// for missing contract codes.
        /// </summary>
        public ATPortfolioHedgingSetting()
        {
            this.BuyWithdrawTime = 3000;
            this.BuyDirection = FuturesDirection.Open;
            this.SellWithdrawTime = 3000;
            this.SellDirection = FuturesDirection.Close;
        }

        #region Properties

        public string BuyContractCode
        {
            get { return GetValue(() => this.BuyContractCode); }
            set { SetValue(() => this.BuyContractCode, value); }
        }

        public FutureHandicap BuyHandicap
        {
            get { return GetValue(() => this.BuyHandicap); }
            set { SetValue(() => this.BuyHandicap, value); }
        }

        public int BuyPriceOffset
        {
            get { return GetValue(() => this.BuyPriceOffset); }
            set { SetValue(() => this.BuyPriceOffset, value); }
        }

        /// <summary>
        /// The withdraw time is nullable; null passes Validate and is copied unchanged by Clone.
        /// </summary>
        public int? BuyWithdrawTime
        {
            get { return GetValue(() => this.BuyWithdrawTime); }
            set { SetValue(() => this.BuyWithdrawTime, value); }
        }

        public FuturesDirection BuyDirection
        {
            get { return GetValue(() => this.BuyDirection); }
            set { SetValue(() => this.BuyDirection, value); }
        }

        public int BuyExposure
        {
            get { return GetValue(() => this.BuyExposure); }
            set { SetValue(() => this.BuyExposure, value); }
        }

        public string SellContractCode
        {
            get { return GetValue(() => this.SellContractCode); }
            set { SetValue(() => this.SellContractCode, value); }
        }

        public FutureHandicap SellHandicap
        {
            get { return GetValue(() => this.SellHandicap); }
            set { SetValue(() => this.SellHandicap, value); }
        }

        public int SellPriceOffset
        {
            get { return GetValue(() => this.SellPriceOffset); }
            set { SetValue(() => this.SellPriceOffset, value); }
        }

        public int? SellWithdrawTime
        {
            get { return GetValue(() => this.SellWithdrawTime); }
            set { SetValue(() => this.SellWithdrawTime, value); }
        }

        public FuturesDirection SellDirection
        {
            get { return GetValue(() => this.SellDirection); }
            set { SetValue(() => this.SellDirection, value); }
        }

        public int SellExposure
        {
            get { return GetValue(() => this.SellExposure); }
            set { SetValue(() => this.SellExposure, value); }
        }

        #endregion

        /// <summary>
        /// The constructor runs first, and then every one of the twelve properties overwrites its
        /// default. Only these properties are copied; any state held by the Setting base, such as
        /// Container, is not. FutureHandicap values are assigned as they are, so if that type is a
        /// reference type the copy shares the same object.
        /// </summary>
        public object Clone()
        {
            var result = new ATPortfolioHedgingSetting();

            result.BuyContractCode = this.BuyContractCode;
            result.BuyHandicap = this.BuyHandicap;
            result.BuyPriceOffset = this.BuyPriceOffset;
            result.BuyWithdrawTime = this.BuyWithdrawTime;
            result.BuyDirection = this.BuyDirection;
            result.BuyExposure = this.BuyExposure;

            result.SellContractCode = this.SellContractCode;
            result.SellHandicap = this.SellHandicap;
            result.SellPriceOffset = this.SellPriceOffset;
            result.SellWithdrawTime = this.SellWithdrawTime;
            result.SellDirection = this.SellDirection;
            result.SellExposure = this.SellExposure;

            return result;
        }

        /// <summary>
        /// The order is buy code, sell code, then direction. Empty codes on both legs report only
        /// the buy code.
        /// </summary>
        public override bool Validate()
        {
            var control = (QCControl)this.Container;

            if (String.IsNullOrEmpty(this.BuyContractCode))
            {
                control.MessageBox.Show(Constants.msg_CenterPortfolioBuyContractCodeRequired, Constants.hint_Title,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return false;
            }

            if (String.IsNullOrEmpty(this.SellContractCode))
            {
                control.MessageBox.Show(Constants.msg_CenterPortfolioSellContractCodeRequired, Constants.hint_Title,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return false;
            }

            // Only equality is tested. Open against Open fails, Close against Close also fails,
            // and any two different directions pass.
            if (this.BuyDirection == this.SellDirection)
            {
                control.MessageBox.Show(Constants.msg_CenterPortfolioContractDirectionNotSame, Constants.hint_Title,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return false;
            }

            return true;
        }
    }
}
