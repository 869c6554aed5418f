/*
 * Holds the old and new password for a password-change request, built on the Request base with the
 * user passed in. Both values are stored exactly as given, with no check.
 */
namespace Bribebex.TradeApi
{
    public class SwapPwdModRequest : Request
    {
        public SwapPwdModRequest(IUser user)
            : base(user)
        {
        }

        // 旧密码
        private string _oldPassword;
        public string OldPassword
        {
            get { return _oldPassword; }
            set { _oldPassword = value; }
        }

        // 新密码
        private string _newPassword;
        public string NewPassword
        {
            get { return _newPassword; }
            set { _newPassword = value; }
        }
    }
}
