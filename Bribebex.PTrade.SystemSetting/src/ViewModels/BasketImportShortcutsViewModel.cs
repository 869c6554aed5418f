/*
 * Edits the two basket auto-import hotkeys. While the page is open they are unregistered so
 * pressing them does not fire, and on close they are read again and registered. The reads happen
 * before both steps because registering and unregistering use each shortcut's Key and Value.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Helper;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    [Export("BasketImportShortcutsViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BasketImportShortcutsViewModel : ConfigPlugin
    {
        public IShortcut ImportShortcut
        {
            get { return GetValue(() => ImportShortcut); }
            set { SetValue(() => ImportShortcut, value); }
        }

        public IShortcut EntrustShortcut
        {
            get { return GetValue(() => EntrustShortcut); }
            set { SetValue(() => EntrustShortcut, value); }
        }


        public override void OnOpened()
        {
            // The values must be loaded before unregistering, since UnReqisterShortcut reads their
            // keys.
            getValue();
            UnReqisterShortcut();
        }

        public override void SaveConfig()
        {
            saveValue();
        }

        public override void OnClosed()
        {
            // Reading again on close means registration uses what is now stored, whether the page
            // was saved or not.
            getValue();
            ReqisterShortcut();
        }

        private void getValue()
        {
            ImportShortcut = ShortcutService.ShortcutRead("BasketAutoImportView_Upload");

            EntrustShortcut = ShortcutService.ShortcutRead("BasketAutoImportView_AutoRun");

        }

        private void saveValue()
        {
            // The save covers the whole "BasketAutoImportView" shortcut group rather than the two
            // properties separately.
            ShortcutService.ShortcutsSave("BasketAutoImportView", null);
        }

        private void ReqisterShortcut()
        {
            // Value is passed as the key string to bind, and Key is the identifier that Dispose
            // later uses to release it.
            HotKeyHelper.ReqisterHotKeyByKeyStr(ImportShortcut.Value, ImportShortcut.Key);

            HotKeyHelper.ReqisterHotKeyByKeyStr(EntrustShortcut.Value, EntrustShortcut.Key);
        }

        private void UnReqisterShortcut()
        {
            HotKeyHelper.Dispose(ImportShortcut.Key);

            HotKeyHelper.Dispose(EntrustShortcut.Key);
        }
    }
}
