/*
 * A content control that carries a string Header and a CornerRadius as dependency properties, so
 * both can be bound and styled, while its look comes from a style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.WPF.Controls
{
    public class CGroupZone : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(CGroupZone), new PropertyMetadata(""));

        /// <summary>
        /// Defaults to a uniform radius of 3 on all four corners.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CGroupZone), new PropertyMetadata( new CornerRadius(3)));

        static CGroupZone()
        {
            // Without this override the control would pick up the plain ContentControl style
            // instead of one keyed to CGroupZone.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CGroupZone), new FrameworkPropertyMetadata(typeof(CGroupZone)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
