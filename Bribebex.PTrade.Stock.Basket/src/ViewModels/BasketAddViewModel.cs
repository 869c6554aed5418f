/*
 * Backs a dialog that collects a basket key, name and remark. Save refuses a missing name, and
 * otherwise sets DialogResult to true and closes. Cancel sets it to false and closes, so the
 * caller reads the entered values only after a true result.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public class BasketAddViewModel : Screen
    {
        /// <summary>
        /// IsRename is kept in this plain field rather than through GetValue/SetValue like the
        /// other properties.
        /// </summary>
        private bool isRename;

        /// <summary>
        /// 瀵硅瘽妗嗘搷浣滅粨鏋?
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// 閲嶅懡鍚峣ey
        /// </summary>
        public bool IsRename
        {
            get
            {
                return this.isRename;

            }
            set
            {
                this.isRename = value;
            }
        }

        public string BasketKey
        {
            get { return GetValue(() => BasketKey); }
            set { SetValue(() => BasketKey, value); }
        }

        public string BasketName
        {
            get { return GetValue(() => BasketName); }
            set { SetValue(() => BasketName, value); }
        }


        public string ReMark
        {
            get { return GetValue(() => ReMark); }
            set { SetValue(() => ReMark, value); }
        }

        /// <summary>
        /// 淇濆瓨鍛戒护
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get
            {
                return new DelegateCommand(OnSave);
            }
        }

        /// <summary>
        /// 鍙栨秷鍛戒护
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                return new DelegateCommand(OnCancel);
            }
        }

        /// <summary>
        /// 娣诲姞鍒版姇璧勭粍鍚堜俊鎭?
        /// </summary>
        public void OnSave()
        {
            // Both null and "" count as missing; a name of only spaces passes this check.
            if (BasketName == null || BasketName == "")
            {
                MessageBox.Error("璇疯緭鍏ョ粍鍚堝悕绉?", "鎻愮ず锛?");
                return;
            }

            //鍏抽棴绐椾綋骞惰繑鍥炴搷浣滅粨鏋?
            this.DialogResult = true;
            // DialogResult is set before TryClose so the result is in place when the window
            // closes.
            TryClose();
        }

        /// <summary>
        /// 鍙栨秷搴勫仠閰嶇疆
        /// </summary>
        public void OnCancel()
        {
            this.DialogResult = false;
            TryClose();
        }
    }
}
