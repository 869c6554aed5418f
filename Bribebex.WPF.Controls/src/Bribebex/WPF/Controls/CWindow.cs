/*
 * Extends Window with dependency properties that a control template can bind to for the caption
 * area, the caption-button icons and styles, the corner radius, a warning flag and a scale factor.
 * When the template is applied, OnApplyTemplate looks up named parts and hooks the three caption
 * buttons to SystemCommands for minimize, maximize or restore, and close. It also caches the "bg"
 * Border. The Scale property's change callback and OnApplyTemplate both go through OnScaleChanged,
 * which does nothing until that Border has been found. The static constructor sets the default
 * window style and style key before any instance is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bribebex.WPF.Controls
{
    /// <summary>
    /// These attributes declare the named elements a template is expected to provide.
    /// OnApplyTemplate requires the three buttons to be CButton, but lets "bg" be missing.
    /// </summary>
    [TemplatePart(Name = "PART_Min", Type = typeof(CButton))]
    [TemplatePart(Name = "bg", Type = typeof(Border))]
    [TemplatePart(Name = "PART_MaxOrRestore", Type = typeof(CButton))]
    [TemplatePart(Name = "PART_Close", Type = typeof(CButton))]
	public class CWindow : Window
    {
        /// <summary>
        /// Set from the template in OnApplyTemplate. It stays null before that, or when the
        /// template has no Border named "bg", so OnScaleChanged checks it before use.
        /// </summary>
        private Border bg;
        /// <summary>
        /// Defaults to a zero radius, meaning square corners. It is only stored here, so any
        /// rounding comes from the template binding to it.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
           DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CWindow), new FrameworkPropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// True by default. Like most properties here, it only holds a value for the template to
        /// bind to, and nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty ShowWindowButtonProperty =
         DependencyProperty.Register("ShowWindowButton", typeof(bool), typeof(CWindow), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// The default is read from SystemParameters.CaptionHeight once, when the static fields
        /// initialize. Later changes to the system value do not update this default.
        /// </summary>
        public static readonly DependencyProperty CaptionHeightProperty =
         DependencyProperty.Register("CaptionHeight", typeof(double), typeof(CWindow), new FrameworkPropertyMetadata(SystemParameters.CaptionHeight));

        /// <summary>
        /// Typed as object so the caption can be text or any other content. No default is given, so
        /// it starts as null.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
         DependencyProperty.Register("Caption", typeof(object), typeof(CWindow), new FrameworkPropertyMetadata());

        /// <summary>
        /// No default is given, so this starts as null and shows no caption icon unless set.
        /// </summary>
        public static readonly DependencyProperty CaptionIconProperty =
         DependencyProperty.Register("CaptionIcon", typeof(string), typeof(CWindow), new FrameworkPropertyMetadata());

        /// <summary>
        /// Neither button style has a default, so both start as null until a style or the template
        /// supplies one.
        /// </summary>
        public static readonly DependencyProperty WindowCommandButtonStyleProperty =
         DependencyProperty.Register("WindowCommandButtonStyle", typeof(Style), typeof(CWindow), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty CloseCommandButtonStyleProperty =
         DependencyProperty.Register("CloseCommandButtonStyle", typeof(Style), typeof(CWindow), new FrameworkPropertyMetadata());

        /// <summary>
        /// Each icon defaults to a string constant from Bribebex.WPF.Core.FontAwesome and can be
        /// replaced on a given window with another string.
        /// </summary>
        public static readonly DependencyProperty MinIconProperty =
         DependencyProperty.Register("MinIcon", typeof(string), typeof(CWindow), new FrameworkPropertyMetadata(Bribebex.WPF.Core.FontAwesome.FaMinus));

        public static readonly DependencyProperty MaxIconProperty =
         DependencyProperty.Register("MaxIcon", typeof(string), typeof(CWindow), new FrameworkPropertyMetadata(Bribebex.WPF.Core.FontAwesome.FaExpand));

        public static readonly DependencyProperty RestoreIconProperty =
         DependencyProperty.Register("RestoreIcon", typeof(string), typeof(CWindow), new FrameworkPropertyMetadata(Bribebex.WPF.Core.FontAwesome.FaCompress));

        public static readonly DependencyProperty CloseIconProperty =
         DependencyProperty.Register("CloseIcon", typeof(string), typeof(CWindow), new FrameworkPropertyMetadata(Bribebex.WPF.Core.FontAwesome.FaClose));

        /// <summary>
        /// False by default. The class only stores it for the template, and nothing here changes
        /// it.
        /// </summary>
        public static readonly DependencyProperty WarningProperty =
           DependencyProperty.Register("Warning", typeof(bool), typeof(CWindow), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Registered without metadata, so its default value is null.
        /// </summary>
        public static readonly DependencyProperty WindowSignProperty =
           DependencyProperty.Register("WindowSign", typeof(string), typeof(CWindow));
		
        /// <summary>
        /// Changes take effect only once the template supplies "bg"; before that OnApplyTemplate
        /// applies the current value.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
           DependencyProperty.Register("Scale", typeof(double), typeof(CWindow), new FrameworkPropertyMetadata(1.0d, new PropertyChangedCallback((sender,e)=> { 
			   // The callback is static, so it casts the sender back to CWindow and forwards the
			   // new value to that instance. The pattern check ignores any other sender.
			   if(sender is CWindow win) win.OnScaleChanged((double)e.NewValue); })));

        /// <summary>
        /// Direct routing raises the event only on the CWindow itself, with no bubbling or
        /// tunnelling.
        /// </summary>
        public static readonly RoutedEvent BlinkRoutedEvent = EventManager.RegisterRoutedEvent(
            "Blink", RoutingStrategy.Direct, typeof(EventHandler<RoutedEventArgs>), typeof(CWindow));

        /// <summary>
        /// Runs once for the type before the first instance is created, so both metadata overrides
        /// apply to every CWindow and to its subclasses unless they override again.
        /// </summary>
        static CWindow()
        {
            // Keeps the standard system border by default, so the template supplies the content
            // and buttons within it.
            WindowStyleProperty.OverrideMetadata(typeof(CWindow), new FrameworkPropertyMetadata(WindowStyle.SingleBorderWindow));
            // Points the default style lookup at this type so its own theme style, not the plain
            // Window style, is applied.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CWindow), new FrameworkPropertyMetadata(typeof(CWindow)));
        }

        /// <summary>
        /// Each CLR property below is a plain wrapper over GetValue and SetValue. Setting a value
        /// through XAML, bindings or styles skips the wrapper, so no logic belongs in these
        /// accessors.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        public bool ShowWindowButton
        {
            get
            {
                return (bool)GetValue(ShowWindowButtonProperty);
            }
            set
            {
                SetValue(ShowWindowButtonProperty, value);
            }
        }

        public double CaptionHeight
        {
            get
            {
                return (double)GetValue(CaptionHeightProperty);
            }
            set
            {
                SetValue(CaptionHeightProperty, value);
            }
        }

        public object Caption
        {
            get
            {
                return GetValue(CaptionProperty);
            }
            set
            {
                SetValue(CaptionProperty, value);
            }
        }

        public string CaptionIcon
        {
            get
            {
                return (string)GetValue(CaptionIconProperty);
            }
            set
            {
                SetValue(CaptionIconProperty, value);
            }
        }

        public Style WindowCommandButtonStyle
        {
            get
            {
                return (Style)GetValue(WindowCommandButtonStyleProperty);
            }
            set
            {
                SetValue(WindowCommandButtonStyleProperty, value);
            }
        }

        public Style CloseCommandButtonStyle
        {
            get
            {
                return (Style)GetValue(CloseCommandButtonStyleProperty);
            }
            set
            {
                SetValue(CloseCommandButtonStyleProperty, value);
            }
        }

        public string MinIcon
        {
            get
            {
                return (string)GetValue(MinIconProperty);
            }
            set
            {
                SetValue(MinIconProperty, value);
            }
        }

        public string MaxIcon
        {
            get
            {
                return (string)GetValue(MaxIconProperty);
            }
            set
            {
                SetValue(MaxIconProperty, value);
            }
        }

        public string RestoreIcon
        {
            get
            {
                return (string)GetValue(RestoreIconProperty);
            }
            set
            {
                SetValue(RestoreIconProperty, value);
            }
        }

        public string CloseIcon
        {
            get
            {
                return (string)GetValue(CloseIconProperty);
            }
            set
            {
                SetValue(CloseIconProperty, value);
            }
        }

        public bool Warning
        {
            get
            {
                return (bool)GetValue(WarningProperty);
            }
            set
            {
                SetValue(WarningProperty, value);
            }
        }

        public string WindowSign
        {
            get
            {
                return (string)GetValue(WindowSignProperty);
            }
            set
            {
                SetValue(WindowSignProperty, value);
            }
        }

        /// <summary>
        /// Setting this fires the change callback registered with ScaleProperty, and that callback
        /// applies the new value through OnScaleChanged.
        /// </summary>
        public double Scale
        {
            get
            {
                return (double)GetValue(ScaleProperty);
            }
            set
            {
                SetValue(ScaleProperty, value);
            }
        }
		
        /// <summary>
        /// Wraps the routed event in a CLR event so handlers can be attached with += or in XAML.
        /// The accessors pass the handlers to AddHandler and RemoveHandler, and nothing in this
        /// class raises the event.
        /// </summary>
        public event RoutedEventHandler Blink
        {
            add { AddHandler(BlinkRoutedEvent, value); }
            remove { RemoveHandler(BlinkRoutedEvent, value); }
        }

        /// <summary>
        /// Wires the caption buttons to system commands and applies the current scale. The template
        /// must contain PART_Min, PART_MaxOrRestore and PART_Close as CButton, otherwise the cast
        /// gives null and subscribing throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Template.FindName searches the element tree built from this window's template, with
            // this window as the templated parent.
            base.OnApplyTemplate();
            (Template.FindName("PART_Min", this) as CButton).Click += (_, __) => { SystemCommands.MinimizeWindow(this); };
            (Template.FindName("PART_MaxOrRestore", this) as CButton).Click += (_, __) =>
            {
                // A single button toggles state, so it restores when maximized and maximizes from
                // either normal or minimized.
                if (WindowState == WindowState.Maximized)
                {
                    // RestoreWindow returns the window to its normal bounds from the maximized
                    // state.
                    SystemCommands.RestoreWindow(this);
                }
                else
                {
                    // Also reached when the window is minimized, so a click from that state
                    // maximizes the window instead of restoring it.
                    SystemCommands.MaximizeWindow(this);
                }
            };
            (Template.FindName("PART_Close", this) as CButton).Click += (_, __) => SystemCommands.CloseWindow(this);

            // Unlike the buttons, a missing or differently typed "bg" element leaves bg null
            // without throwing, and scaling then has no visible effect.
            bg = Template.FindName("bg", this) as Border;
			// Scale may have been set before the template existed, when bg was still null, so it
			// is applied here.
			OnScaleChanged(Scale);
        }

        /// <summary>
        /// Each call replaces the transform with a new ScaleTransform that uses the same factor on
        /// both axes, so the aspect ratio is kept. A Scale of 1.0 leaves the size unchanged.
        /// </summary>
        private void OnScaleChanged(double value) {
			// LayoutTransform rather than RenderTransform, so layout accounts for the scaled size,
			// e.g. Scale 1.5 makes content 150 pixels wide take up 225.
			if(bg != null) bg.LayoutTransform = new ScaleTransform(value, value);
        }
    }
}
