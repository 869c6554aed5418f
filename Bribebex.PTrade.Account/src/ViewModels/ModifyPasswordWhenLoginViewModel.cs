/*
 * Shows a password change dialog during login for a futures user. UpdateParam must run before
 * OnOpened, since OnOpened hands the stored user to a PasswordModViewModel resolved from IoC. When
 * that view model reports success, this plugin closes with true.
 */
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Account.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ModifyPasswordWhenLoginViewModel", typeof(Plugin))]
    public class ModifyPasswordWhenLoginViewModel : Plugin
    {
        #region Property

        /// <summary>
        /// 用户
        /// </summary>
        private FutuUser user { get; set; }
        /// <summary>
        /// 修改密码对象
        /// </summary>
        public PasswordModViewModel ModifyPasswordPlugin
        {
            get { return GetValue(()=>ModifyPasswordPlugin); }
            set { SetValue(()=>ModifyPasswordPlugin,value); }
        }
        #endregion

        #region Override
        public override void OnOpened()
        {
            var vm = (PasswordModViewModel)IoC.Get<IPlugin>("PasswordModViewModel");
            vm.InitFutuUser(user);
            vm.SuccessAction = () =>
            {
                // Closing with true lets login go on once the password is changed.
                this.TryClose(true);//登录过去
            };
            this.ModifyPasswordPlugin = vm;
        }

        public override void UpdateParam(object param)
        {
            // A param that is not a FutuUser makes this cast throw InvalidCastException.
            this.user = (FutuUser)param;
        }
        #endregion
    }
}
