using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.Models
{
    /// <summary>
    /// 站点
    /// </summary>
    public class Station : BindableBase
    {
        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        public string Address
        {
            get { return GetValue(() => Address); }
            set { SetValue(() => Address, value); }
        }

        public ushort Port
        {
            get { return GetValue(() => Port); }
            set { SetValue(() => Port, value); }
        }

        /// <summary>
        /// 默认站点
        /// </summary>
        public bool IsDefault
        {
            get { return GetValue(() => IsDefault); }
            set { SetValue(() => IsDefault, value); }
        }

        /// <summary>
        /// 系统站点，不可修改
        /// </summary>
        public bool IsSystem
        {
            get { return GetValue(() => IsSystem); }
            set { SetValue(() => IsSystem, value); }
        }

        /// <summary>
        /// 测速状态
        /// </summary>
        public StationStatus Status
        {
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }

        /// <summary>
        /// 延时
        /// </summary>
        public string Delay
        {
            get { return GetValue(() => Delay); }
            set { SetValue(() => Delay, value); }
        }
    }
}
