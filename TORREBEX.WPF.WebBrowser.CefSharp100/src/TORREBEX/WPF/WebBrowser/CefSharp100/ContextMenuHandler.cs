/*
 * Replaces Chromium's own context menu with a WPF ContextMenu on the browser control.
 * OnBeforeContextMenu prunes the CEF menu model to its non-command entries and the two developer
 * tools commands, or empties it when the manager forbids menus. RunContextMenu then turns what is
 * left into WPF items on the application's UI thread and attaches the menu to the control, and
 * OnContextMenuDismissed detaches it again. Clicking an item calls the browser directly from the
 * item's command, and the CEF callback is only ever cancelled.
 */
using CefSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using TORREBEX.WPF.WebBrowser;
using Commands;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class ContextMenuHandler : IContextMenuHandler
    {
        /// <summary>
        /// Custom ids sit just above CefMenuCommand.UserFirst, so they stay clear of the built-in
        /// ids handled in RunContextMenu's switch.
        /// </summary>
        private const CefMenuCommand ShowDevToolsCommand = CefMenuCommand.UserFirst + 1;
        private const CefMenuCommand CloseDevToolsCommand = CefMenuCommand.UserFirst + 2;
        private const CefMenuCommand ReShowDevToolsCommand = CefMenuCommand.UserFirst + 3;

        /// <summary>
        /// Command ids that survive the pruning in OnBeforeContextMenu. ReShowDevToolsCommand is
        /// not listed, so an entry with that id is removed there like any other command.
        /// </summary>
        private static readonly CefMenuCommand[] AdditionalMenuIdList = new CefMenuCommand[] {
            ShowDevToolsCommand,
            CloseDevToolsCommand,
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IContextMenuHandler.OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            //To avoid blank context menu, remove all the items
            if (!TORREBEX.WPF.WebBrowser.WebBrowserManager.Manager.IsCanUseMenus)
            {
                model.Clear();
            }

            // Ids are collected first and removed in a second loop. Removing inside the index loop
            // would shift later entries down while model.Count shrinks, and some of them would be
            // skipped.
            List<CefMenuCommand> IdListWillNotUse = new List<CefMenuCommand>();
            for (int i = 0; i < model.Count; i++)
            {
                var commandType = model.GetTypeAt(i);
                // Entries of any other type, such as separators or submenus, are never added to
                // the removal list. The model that reaches RunContextMenu therefore holds those,
                // plus the show and close developer tools commands if they were present.
                if (commandType == MenuItemType.Command)
                {
                    var menuId = model.GetCommandIdAt(i);
                    if (!AdditionalMenuIdList.Contains(menuId))
                    {
                        IdListWillNotUse.Add(menuId);
                    }
                }
            }
            foreach (var id in IdListWillNotUse)
            {
                model.Remove(id);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IContextMenuHandler.OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            // Returning true marks the command as handled here. Any other id returns false, so CEF
            // runs its own action for it.
            if (commandId == ShowDevToolsCommand)
            {
                //ShowDevTools
                browser.GetHost().ShowDevTools();
                return true;
            }
            else if (commandId == CloseDevToolsCommand)
            {
                //CloseDevTools
                browser.GetHost().CloseDevTools();
                return true;
            }
            else if (commandId == ReShowDevToolsCommand)
            {
                //ReShowDevTools
                browser.Reload();
                return true;
            }
            else
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IContextMenuHandler.OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
            //Fixed lost ContextMenu while right click again
            Application.Current.Dispatcher.Invoke(() =>
            {
                // This undoes the assignment made at the end of RunContextMenu. The work runs
                // through the dispatcher because WPF properties must be set on the UI thread, and
                // the cast is checked because an IWebBrowser need not be a WPF element.
                if (chromiumWebBrowser as FrameworkElement != null)
                {
                    (chromiumWebBrowser as FrameworkElement).ContextMenu = null;
                }
            });

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IContextMenuHandler.RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            //Neither selection nor editable: no menu.
            if (!parameters.TypeFlags.HasFlag(ContextMenuType.Selection) 
                && !parameters.TypeFlags.HasFlag(ContextMenuType.Editable))
            {
                // Clearing the model, cancelling the callback and returning true means neither
                // this handler's menu nor CEF's is shown. For example, a right click on page
                // background with no selected text and no input field ends here.
                model.Clear();
                callback.Cancel();
                return true;
            }

            // GetMenuItems is lazy, so ToList forces every read of the model to happen here on the
            // calling thread. The UI-thread lambda below then works only on plain tuples.
            var menuItems = GetMenuItems(model).ToList();

            Application.Current.Dispatcher.Invoke(() =>
            {
                // The menu is opened as it is built, and all of its items are added within this
                // same dispatcher call.
                var menu = new ContextMenu
                {
                    IsOpen = true,
                };

                // Closing the menu, by choosing an item or clicking away, cancels the CEF
                // callback. The handler detaches itself first so it runs once per menu, and the
                // IsDisposed check skips a callback that has already been released.
                menu.Closed += handler;

                void handler(object s, RoutedEventArgs e)
                {
                    menu.Closed -= handler;

                    if (!callback.IsDisposed)
                    {
                        callback.Cancel();
                    }
                }

                foreach (var item in menuItems)
                {
                    // An entry with no command id and a blank label becomes a separator. A
                    // labelled entry whose id is NotFound still becomes a MenuItem.
                    if (item.Item2 == CefMenuCommand.NotFound && string.IsNullOrWhiteSpace(item.Item1))
                    {
                        menu.Items.Add(new Separator());
                    }
                    else
                    {
                        // '&' becomes '_' because WPF marks access keys with an underscore, so
                        // "&Copy" becomes "_Copy" and C is underlined. Ids missing from the switch
                        // below, including NotFound, give an item that does nothing when clicked,
                        // because the switch has no default.
                        menu.Items.Add(new MenuItem()
                        {
                            Header = item.Item1.Replace("&", "_"),
                            IsEnabled = item.Item3,
                            Command = new RelayCommand(() =>
                            {
                                //Handle all the ID your want to process:                              
                                switch (item.Item2)
                                {
                                    case CefMenuCommand.Delete:
                                        browser.FocusedFrame.Delete();
                                        break;
                                    case CefMenuCommand.Back:
                                        browser.GoBack();
                                        break;
                                    case CefMenuCommand.Forward:
                                        browser.GoForward();
                                        break;
                                 
                                    case CefMenuCommand.Cut:
                                        browser.FocusedFrame.Cut();
                                        break;
                                    case CefMenuCommand.Copy:
                                        browser.FocusedFrame.Copy();
                                        break;
                                    case CefMenuCommand.Paste:
                                        browser.FocusedFrame.Paste();
                                        break;
                                    case CefMenuCommand.Print:
                                        browser.GetHost().Print();
                                        break;
                                    case CefMenuCommand.ViewSource:
                                        browser.FocusedFrame.ViewSource();
                                        break;
                                    case CefMenuCommand.Undo:
                                        browser.FocusedFrame.Undo();
                                        break;
                                    case CefMenuCommand.StopLoad:
                                        browser.StopLoad();
                                        break;
                                    case CefMenuCommand.SelectAll:
                                        browser.FocusedFrame.SelectAll();
                                        break;
                                    case CefMenuCommand.Redo:
                                        browser.FocusedFrame.Redo();
                                        break;
                                    // Searches for the text that was selected when the menu
                                    // opened: forward, case-insensitive, and as a new search
                                    // rather than a find-next.
                                    case CefMenuCommand.Find:
                                        browser.GetHost().Find(parameters.SelectionText, true, false, false);
                                        break;
                                    case CefMenuCommand.AddToDictionary:
                                        // Adds the misspelled word CEF reported for the clicked
                                        // position.
                                        browser.GetHost().AddWordToDictionary(parameters.MisspelledWord);
                                        break;
                                    case CefMenuCommand.Reload:
                                        browser.Reload();
                                        break;
                                    case CefMenuCommand.ReloadNoCache:
                                        browser.Reload(true);
                                        break;
                                    // The three custom ids repeat OnContextMenuCommand's actions
                                    // because items chosen from this WPF menu never reach that
                                    // method; the callback is never continued.
                                    case ShowDevToolsCommand:
                                        //ShowDevTools
                                        browser.GetHost().ShowDevTools();
                                        break;
                                    case CloseDevToolsCommand:
                                        //CloseDevTools
                                        browser.GetHost().CloseDevTools();
                                        break;
                                    case ReShowDevToolsCommand:
                                        //ReShowDevTools
                                        browser.Reload();
                                        break;

                                }
                            }),
                        });
                    }
                }

                // The menu stays as the element's ContextMenu until OnContextMenuDismissed sets it
                // back to null.
                if (chromiumWebBrowser as FrameworkElement != null)
                {
                    (chromiumWebBrowser as FrameworkElement).ContextMenu = menu;
                }
            });

            // Returning true tells CEF that the menu was handled here, so it shows none of its
            // own.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<Tuple<string, CefMenuCommand, bool>> GetMenuItems(IMenuModel model)
        {
            for (var i = 0; i < model.Count; i++)
            {
                var name = model.GetLabelAt(i);
                var id = model.GetCommandIdAt(i);
                var isEnable = model.IsEnabledAt(i);
                // Yields one tuple per model entry (label, command id and enabled flag) in model
                // order. Nothing is read until the sequence is enumerated, and an emptied model
                // yields nothing, which leaves the WPF menu without items.
                yield return new Tuple<string, CefMenuCommand, bool>(name, id, isEnable);
            }
        }
    }
}
