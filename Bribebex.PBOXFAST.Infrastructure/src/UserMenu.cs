/*
 * A menu node with an id, a display name and child menus stored in a string-keyed dictionary, so
 * nodes nest into a tree.
 */
using System.Collections.Generic;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class UserMenu
    {
        private string _menuId;
        private string _menuName;
        private IDictionary<string, UserMenu> _subMenus;

        /// <summary>
        /// SubMenus starts as an empty dictionary. Its setter is private, so callers can add or
        /// remove children but cannot replace or null the dictionary.
        /// </summary>
        public UserMenu()
        {
            SubMenus = new Dictionary<string, UserMenu>();
        }

        public string MenuId
        {
            get
            {
                return _menuId;
            }

            set
            {
                _menuId = value;
            }
        }

        public string MenuName
        {
            get
            {
                return _menuName;
            }

            set
            {
                _menuName = value;
            }
        }

        public IDictionary<string, UserMenu> SubMenus
        {
            get
            {
                return _subMenus;
            }

            private set
            {
                _subMenus = value;
            }
        }
    }
}
