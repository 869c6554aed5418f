using System.Text.RegularExpressions;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class PasswordForceUpdateInfo
    {
        public PasswordForceUpdateInfo()
        {
            // Shown to the user when IsValidAlphanumeric fails; it can be replaced through the
            // setter.
            AlphanumericErrorMessage = "密码只允许使用大小写字母、数字或特殊符号（汉字、空格除外）";
        }

        private bool _IsNeedPasswordForceUpdate;
        public bool IsNeedPasswordForceUpdate
        {
            get { return _IsNeedPasswordForceUpdate; }
            set { _IsNeedPasswordForceUpdate = value; }
        }

        private UserType _AccountType;
        public UserType AccountType
        {
            get { return _AccountType; }
            set { _AccountType = value; }
        }

        private string _Account;
        public string Account
        {
            get { return _Account; }
            set { _Account = value; }
        }

        public bool IsValidAlphanumeric(string password)
        {
            // Null and empty are rejected before the regex is run.
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            // Accepts 6 to 18 characters from ASCII letters, digits, underscore and the listed symbols; "abc123"
            // passes, "abc12" is too short. Only ASCII letters are listed, so Chinese
            // characters do not match.
            return Regex.IsMatch(password, @"^[~!@#$%^&*\-+=`\.(){}[\]:;""'<>,.?/a-zA-Z0-9_]{6,18}$");
        }

        private string _AlphanumericErrorMessage;
        public string AlphanumericErrorMessage
        {
            get { return _AlphanumericErrorMessage; }
            set { _AlphanumericErrorMessage = value; }
        }
    }
}
