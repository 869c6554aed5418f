/*
 * Bindable description of one link in a notice: its name, address, display mode, and an optional
 * check item with a remark and a checked state. ShowMode starts as Url; every other property
 * starts at its type's default, so EnableCheck and IsChecked are false and the strings are null.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class UrlNoticeInfo : BindableBase
    {
        public UrlNoticeInfo()
        {
            ShowMode = UrlShowMode.Url;
        }

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        public string Url
        {
            get { return GetValue(() =>Url); }
            set { SetValue(() => Url, value); }
        }
        public UrlShowMode ShowMode
        {
            get { return GetValue(() => ShowMode); }
            set { SetValue(() => ShowMode, value); }
        }
        public bool EnableCheck
        {
            get { return GetValue(() => EnableCheck); }
            set { SetValue(() => EnableCheck, value); }
        }
        public string CheckRemark
        {
            get { return GetValue(() => CheckRemark); }
            set { SetValue(() => CheckRemark, value); }
        }
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
    }
}
