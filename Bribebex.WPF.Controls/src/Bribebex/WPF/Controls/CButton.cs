/*
 * A WPF Button subclass that adds corner radius, orientation, an icon string with its own font
 * family and size, and a content margin as dependency properties that a control template can bind
 * to. The static constructor changes the default style key to CButton, so WPF looks up a theme
 * style keyed by this type instead of reusing Button's. Each CLR property only wraps GetValue and
 * SetValue, so styles, bindings and animations all go through the property system.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bribebex.WPF.Controls
{
    public class CButton : Button
    {
        #region fields & properties
        /// <summary>
        /// Registered with square corners (all radii zero) as the default, so no rounding appears
        /// unless a style or caller sets one.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CButton), new FrameworkPropertyMetadata(new CornerRadius(0)));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(CButton), new FrameworkPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Icon, IconFontFamily, IconFontSize and ContentMargin are registered without metadata, so
        /// they start at their type's default: null, null, 0.0 and a zero Thickness.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(string), typeof(CButton));

        public static readonly DependencyProperty IconFontFamilyProperty =
            DependencyProperty.Register("IconFontFamily", typeof(FontFamily), typeof(CButton));

        public static readonly DependencyProperty IconFontSizeProperty =
            DependencyProperty.Register("IconFontSize", typeof(double), typeof(CButton));

        public static readonly DependencyProperty ContentMarginProperty =
            DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(CButton));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)this.GetValue(CornerRadiusProperty);
            set => this.SetValue(CornerRadiusProperty, value);
        }

        public Orientation Orientation
        {
            get => (Orientation)this.GetValue(OrientationProperty);
            set => this.SetValue(OrientationProperty, value);
        }

        public string Icon
        {
            get => (string)this.GetValue(IconProperty);
            set => this.SetValue(IconProperty, value);
        }

        public FontFamily IconFontFamily
        {
            get => (FontFamily)this.GetValue(IconFontFamilyProperty);
            set => this.SetValue(IconFontFamilyProperty, value);
        }

        public double IconFontSize
        {
            get => (double)this.GetValue(IconFontSizeProperty);
            set => this.SetValue(IconFontSizeProperty, value);
        }

        public Thickness ContentMargin
        {
            get => (Thickness)this.GetValue(ContentMarginProperty);
            set => this.SetValue(ContentMarginProperty, value);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Runs once before the type is first used; without this override a CButton would fall back
        /// to the plain Button style.
        /// </summary>
        static CButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CButton), new FrameworkPropertyMetadata(typeof(CButton)));
        }
        #endregion
    }
}
