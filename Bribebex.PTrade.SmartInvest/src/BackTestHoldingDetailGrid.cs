/*
 * Templated WPF control that shows back-test holding details in a DataGrid grouped by holding
 * date. When the template is applied, it finds the "Part_DataGrid" grid, gives it the
 * HoldingDetails collection, and adds a HoldingDate grouping to that collection's default view. It
 * also creates the expand-all and collapse-all commands at that point, so both commands stay null
 * until a template has been applied. Both commands work only by flipping the IsExpanded dependency
 * property.
 */
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using Bribebex.WPF.Core;
using System;
using Microsoft.Win32;
using Bribebex.Core;
using ExpandoObject = System.Dynamic.ExpandoObject;
using ExpandoDictionary = System.Collections.Generic.IDictionary<string, object>;

namespace Bribebex.PTrade.SmartInvest
{
    [TemplatePart(Name = "Part_DataGrid", Type = typeof(DataGrid))]
    public class BackTestHoldingDetailGrid : ComponentBase
    {
        #region Constructors

        static BackTestHoldingDetailGrid()
        {
            // Points the default style key at this type, so the control picks up the theme style
            // keyed by BackTestHoldingDetailGrid that supplies its template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BackTestHoldingDetailGrid),
                new FrameworkPropertyMetadata(typeof(BackTestHoldingDetailGrid)));
        }

        #endregion

        #region Template Parts

        private DataGrid partDataGrid;

        #endregion

        #region Template operations
        public override void OnApplyTemplate()
        {
            // Apply template children
            base.OnApplyTemplate();

            // Resolve template children
            partDataGrid = GetTemplateChild("Part_DataGrid") as DataGrid;
            // The grid takes whatever collection HoldingDetails holds at template time.
            partDataGrid.ItemsSource = HoldingDetails;

            // GetDefaultView returns one shared view per collection, so the grouping added here
            // also applies to any other control that shows the same collection through its default
            // view.
            var dv = (CollectionView)CollectionViewSource.GetDefaultView(partDataGrid.ItemsSource);
            var groupDescription = new PropertyGroupDescription("HoldingDate");
            // GetDefaultView returns null when ItemsSource is null, so an unset HoldingDetails
            // leaves the grid ungrouped.
            if (dv != null) dv.GroupDescriptions.Add(groupDescription);
            ExpandAllCommand = new RelayCommand(ExpandAll);
            CollapseAllCommand = new RelayCommand(CollapseAll);
        }
        #endregion

        #region Properties

        public ObservableCollection<HoldingDetailModel> HoldingDetails
        {
            // Stored in ItemsSourceProperty, which is registered under the name "HoldingDetails",
            // so bindings must use that name.
            get { return (ObservableCollection<HoldingDetailModel>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public ICommand ExpandAllCommand
        {
            get { return (ICommand)GetValue(ExpandAllCommandProperty); }
            set { SetValue(ExpandAllCommandProperty, value); }
        }

        public ICommand CollapseAllCommand
        {
            get { return (ICommand)GetValue(CollapseAllCommandProperty); }
            set { SetValue(CollapseAllCommandProperty, value); }
        }



        #endregion

        #region Private methods

        private void ExpandAll()
        {
            // A dependency property only raises a change when its value differs, so resetting to
            // false first makes sure setting true notifies listeners even if IsExpanded was
            // already true.
            IsExpanded = false;
            IsExpanded = true;
        }

        private void CollapseAll()
        {
            // Same reasoning in reverse: forcing true first makes setting false always count as a
            // change.
            IsExpanded = true;
            IsExpanded = false;

        }

        #endregion

        #region Dependency properties
        public static DependencyProperty ItemsSourceProperty
            = DependencyProperty.Register("HoldingDetails", typeof(ObservableCollection<HoldingDetailModel>), typeof(BackTestHoldingDetailGrid));

        public static DependencyProperty IsExpandedProperty
            = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(BackTestHoldingDetailGrid));

        public static DependencyProperty ExpandAllCommandProperty
            = DependencyProperty.Register("ExpandAllCommand", typeof(ICommand), typeof(BackTestHoldingDetailGrid));
        public static DependencyProperty CollapseAllCommandProperty
            = DependencyProperty.Register("CollapseAllCommand", typeof(ICommand), typeof(BackTestHoldingDetailGrid));

        #endregion
    }
}
