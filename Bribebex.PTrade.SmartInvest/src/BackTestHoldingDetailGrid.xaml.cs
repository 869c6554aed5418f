/*
 * Templated WPF control that exposes a DataSource collection of holding models for its style's
 * template to bind to. The static constructor links it to a theme style by its own type, and
 * OnApplyTemplate adds nothing to the base behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using QUABERIX.Core;
using TORREBEX.WPF.Core;
using System.Dynamic;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ExpandoObject = System.Dynamic.ExpandoObject;
using ExpandoDictionary = System.Collections.Generic.IDictionary<string, object>;
using TORREBEX.WPF.Controls;
using System.ComponentModel;
using Bribebex.WPF.Controls;


namespace Bribebex.PTrade.SmartInvest
{
    public class BackTestHoldingDetailGridEx : ComponentBase
    {
        #region Constructors

        static BackTestHoldingDetailGridEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BackTestHoldingDetailGridEx),
                new FrameworkPropertyMetadata(typeof(BackTestHoldingDetailGridEx)));
        }
        #endregion


        #region Properties

        /// <summary>
        /// The default collection in the metadata is created once, so every instance that never
        /// sets DataSource shares that same ObservableCollection.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<HoldingDetailModel>), typeof(BackTestHoldingDetailGridEx), new PropertyMetadata(new ObservableCollection<HoldingDetailModel>()));


        [Browsable(true),
        Description("DataSource")]
        public ObservableCollection<HoldingDetailModel> DataSource
        {
            get { return (ObservableCollection<HoldingDetailModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        #endregion

        public override void OnApplyTemplate()
        {
            // Apply template children
            base.OnApplyTemplate();

        }
    }
}
