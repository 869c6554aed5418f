/*
 * Handles the component grid's select-all and delete actions and the dialog's cancel and save,
 * setting DialogResult before closing. Saving first copies the edited grid back into
 * BasketDictionary for the current basket.
 */
namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using QUABERIX.Common.Models;
    using Newtonsoft.Json;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.WPF.Core;

    public partial class BasketSettingViewModel
    {
        #region 命令
        /// <summary>
        /// 全选
        /// </summary>
        public void OnAllSelectBasketItem()
        {
            // Every row takes the header checkbox's state, so unticking it clears all rows as
            // well.
            foreach (var componentInfo in this.BasketComponentInfos)
            {
                componentInfo.IsChecked = this.IsAllSelect;
            }
        }

        /// <summary>
        /// 删除组合蓝子
        /// </summary>
        public void OnDeleteBasketItem()
        {
            for (var i = 0; i < this.BasketComponentInfos.Count; i++)
            {
                if (this.BasketComponentInfos[i].IsChecked)
                {
                    this.BasketComponentInfos.Remove(this.BasketComponentInfos[i]);
                    // Removal shifts the next item into slot i, so the index steps back; without
                    // this the row right after a removed one would be skipped.
                    i--;
                }
            }

            this.IsAllSelect = false;

            // The remaining rows are reweighted over their new relative-weight total.
            this.RelativeWeightChanged();
        }

        /// <summary>
        /// 取消
        /// </summary>
        public void OnCancel()
        {
            this.DialogResult = false;
            this.TryClose();
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void OnSave()
        {
            // Saving is refused while any basket in the list has the reserved name CROSS_OVER.
            foreach (var item in this.BasketInfos)
            {
                if (item.BasketName == "CROSS_OVER")
                {
                    MessageBox.Error(Strings.BasketAlreadyExist, Strings.MessageBoxTitle);
                    return;
                }
            }

            if (this.BasketInfo != null)
            {
                // The grid is a separate collection, so edits made since the last basket switch
                // exist only there until this line.
                this.BasketDictionary[this.BasketInfo] = this.BasketComponentInfos.ToList();
            }

            this.DialogResult = true;
            this.TryClose();
        }
        #endregion
    }
}
