/*
 * When a column's filter popup opens, removes the entries whose display text is "空白" or "非空白" from
 * its combo box list. Only a List<object> source is edited, in place, and other item types in it
 * are kept. The source is then assigned back to the combo box.
 */
using DevExpress.Xpf.Grid;
using System.Collections.Generic;
using System.Windows.Interactivity;

namespace Bribebex.PBOXFAST.Infrastructure.Behaviors
{
    public class RemoveBlankFilterBehavior :  Behavior<TableView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.ShowFilterPopup += AssociatedObject_ShowFilterPopup;
        }

        private void AssociatedObject_ShowFilterPopup(object sender, FilterPopupEventArgs e)
        {
            var source = e.ComboBoxEdit.ItemsSource as List<object>;
            if (source != null)
            {
                source.RemoveAll(i => {
                    var j = i as CustomComboBoxItem;
                    if (j != null)
                    {
                        var s = j.DisplayValue.ToString();

                        return s == "空白" || s == "非空白";
                    }
                    return false;
                });
            }
            e.ComboBoxEdit.ItemsSource = source;
        }
    }
}
