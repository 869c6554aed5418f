/*
 * A WPF user control wraps a numeric input element, WarnPriceNumericUpDown, and switches it
 * between read-only and editable as the user interacts with it. A mouse press sets Editable to
 * true, and the Editable change callback makes the inner box writable. Pressing Return, or focus
 * leaving an HsTextBox, sets Editable back to false and raises InputCompleted. The clear button
 * sets Value to null and raises ClearInput. All configurable state lives in dependency properties
 * registered once in the static constructor, so the values can be bound and styled from XAML.
 */
namespace Bribebex.PTrade.DayTrade.Controls
{
	public partial class EditableNumericTextBox : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Handlers receive the original routed event arguments from the button click.
		/// </summary>
		public delegate void ClearInputDelegate(object sender, System.Windows.RoutedEventArgs e);

		/// <summary>
		/// Handlers receive the KeyEventArgs or KeyboardFocusChangedEventArgs that completed the
		/// edit, typed here as their RoutedEventArgs base.
		/// </summary>
		public delegate void InputCompletedDelegate(object sender, System.Windows.RoutedEventArgs e);

		/// <summary>
		/// This field is separate from Control.BorderBrushProperty. Setting it does not change the
		/// border brush inherited from Control.
		/// </summary>
		public static readonly System.Windows.DependencyProperty BorderBrushProperty;

		/// <summary>
		/// Nullable so that null can mean "no value". The clear button writes null here.
		/// </summary>
		public static readonly System.Windows.DependencyProperty ValueProperty;

		public static readonly System.Windows.DependencyProperty MaximumProperty;

		public static readonly System.Windows.DependencyProperty MinimumProperty;

		/// <summary>
		/// Its change callback, OnEditableChanged, keeps the inner box's IsReadOnly equal to
		/// !Editable.
		/// </summary>
		public static readonly System.Windows.DependencyProperty EditableProperty;

		public static readonly System.Windows.DependencyProperty InputAreaBackgroundProperty;

		public static readonly System.Windows.DependencyProperty CornerRadiusProperty;

		public static readonly System.Windows.DependencyProperty InnerTextProperty;

		/// <summary>
		/// The default is 1.0 and is set in the static constructor. Every other property falls back
		/// to its type's default, such as 0, null or false.
		/// </summary>
		public static readonly System.Windows.DependencyProperty IntervalProperty;

		public static readonly System.Windows.DependencyProperty DecimalCountProperty;

		/// <summary>
		/// This is the backing delegate for the InputCompleted event. The key and focus handlers
		/// call it directly with ?.Invoke, so nothing happens when no handler is attached.
		/// </summary>
		private InputCompletedDelegate inputCompleted;

		private ClearInputDelegate clearInput;

		public System.Nullable<decimal> Maximum
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (System.Nullable<decimal>)GetValue(MaximumProperty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetValue(MaximumProperty, value);
			}
		}

		public System.Nullable<decimal> Value
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (System.Nullable<decimal>)GetValue(ValueProperty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetValue(ValueProperty, value);
			}
		}

		public double CornerRadius
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (double)GetValue(CornerRadiusProperty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetValue(CornerRadiusProperty, value);
			}
		}

		public bool Editable
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (bool)GetValue(EditableProperty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetValue(EditableProperty, value);
			}
		}

		public System.Nullable<decimal> Minimum
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (System.Nullable<decimal>)GetValue(MinimumProperty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetValue(MinimumProperty, value);
			}
		}

		public System.Windows.Media.SolidColorBrush InputAreaBackground
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (System.Windows.Media.SolidColorBrush)GetValue(InputAreaBackgroundProperty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetValue(InputAreaBackgroundProperty, value);
			}
		}

		/// <summary>
		/// The `new` modifier hides Control.BorderBrush. Code that holds the control as a Control
		/// still reaches the inherited property, not this one.
		/// </summary>
		public new System.Windows.Media.SolidColorBrush BorderBrush
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (System.Windows.Media.SolidColorBrush)GetValue(BorderBrushProperty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetValue(BorderBrushProperty, value);
			}
		}

		public string InnerText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)GetValue(InnerTextProperty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetValue(InnerTextProperty, value);
			}
		}

		public double Interval
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (double)GetValue(IntervalProperty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetValue(IntervalProperty, value);
			}
		}

		public int DecimalCount
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (int)GetValue(DecimalCountProperty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetValue(DecimalCountProperty, value);
			}
		}

		/// <summary>
		/// Both accessors use a lock-free retry loop, so concurrent subscribe and unsubscribe calls
		/// cannot lose each other's changes.
		/// </summary>
		public event InputCompletedDelegate InputCompleted
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			add
			{
				InputCompletedDelegate current = inputCompleted;
				InputCompletedDelegate expected;
				do
				{
					expected = current;
					// CompareExchange stores the combined delegate only if the field still holds
					// `expected`. If another thread changed the field in between, the returned
					// value differs and the loop retries with that newer value.
					current = System.Threading.Interlocked.CompareExchange(ref inputCompleted, (InputCompletedDelegate)System.Delegate.Combine(expected, value), expected);
				}
				while (current != expected);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			remove
			{
				InputCompletedDelegate current = inputCompleted;
				InputCompletedDelegate expected;
				do
				{
					expected = current;
					// Removing a handler that was never added leaves the delegate list as it was.
					// The exchange then succeeds on the first pass.
					current = System.Threading.Interlocked.CompareExchange(ref inputCompleted, (InputCompletedDelegate)System.Delegate.Remove(expected, value), expected);
				}
				while (current != expected);
			}
		}

		/// <summary>
		/// ClearInput uses the same compare-and-swap pattern as InputCompleted, here on the
		/// clearInput field.
		/// </summary>
		public event ClearInputDelegate ClearInput
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			add
			{
				ClearInputDelegate current = clearInput;
				ClearInputDelegate expected;
				do
				{
					expected = current;
					current = System.Threading.Interlocked.CompareExchange(ref clearInput, (ClearInputDelegate)System.Delegate.Combine(expected, value), expected);
				}
				while (current != expected);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			remove
			{
				ClearInputDelegate current = clearInput;
				ClearInputDelegate expected;
				do
				{
					expected = current;
					current = System.Threading.Interlocked.CompareExchange(ref clearInput, (ClearInputDelegate)System.Delegate.Remove(expected, value), expected);
				}
				while (current != expected);
			}
		}

		/// <summary>
		/// The Preview (tunnelling) key event reaches this control before the inner box handles the
		/// key. The check looks only at Return, so every other key passes through untouched.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void WarnPriceNumericUpDown_PreviewKeyDown(object d, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				// Editable is cleared before the event is raised. Handlers therefore already see
				// the box as read-only.
				Editable = false;
				inputCompleted?.Invoke(d, e);
			}
		}

		/// <summary>
		/// The edit also ends when keyboard focus moves on to some element (NewFocus is not null)
		/// from an element whose exact runtime type is HsTextBox. Subclasses of HsTextBox do not
		/// match, because the comparison uses GetType().
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void WarnPriceNumericUpDown_LostKeyboardFocus(object d, System.Windows.Input.KeyboardFocusChangedEventArgs e)
		{
			if (e.NewFocus != null && e.OldFocus.GetType() == typeof(TORREBEX.WPF.Controls.HsTextBox))
			{
				Editable = false;
				inputCompleted?.Invoke(d, e);
			}
		}

		/// <summary>
		/// This clears the value rather than restoring an earlier one. Listeners get ClearInput,
		/// not InputCompleted.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void IconButton_Click(object d, System.Windows.RoutedEventArgs e)
		{
			Value = null;
			clearInput?.Invoke(d, e);
		}

		/// <summary>
		/// Any mouse button press on the inner box switches it to editable. Nothing here sets
		/// e.Handled, so the press still reaches the box.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void WarnPriceNumericUpDown_PreviewMouseDown(object d, System.Windows.Input.MouseButtonEventArgs e)
		{
			Editable = true;
		}

		/// <summary>
		/// WPF runs this callback only when the value actually changes. Writing true to a control
		/// that is already editable does nothing, and the default false never triggers it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void OnEditableChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// The property is registered only on this type, so `d` is expected to be an
			// EditableNumericTextBox here.
			EditableNumericTextBox editableNumericTextBox = d as EditableNumericTextBox;
			if ((bool)e.NewValue)
			{
				editableNumericTextBox.WarnPriceNumericUpDown.IsReadOnly = false;
			}
			else
			{
				editableNumericTextBox.WarnPriceNumericUpDown.IsReadOnly = true;
			}
		}

		/// <summary>
		/// InitializeComponent loads the XAML that creates WarnPriceNumericUpDown. Until it has
		/// run, the event handlers and OnEditableChanged have no inner box to act on.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public EditableNumericTextBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The static constructor runs before any instance is created, so every dependency property
		/// field is assigned before the first GetValue or SetValue call.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static EditableNumericTextBox()
		{
			BorderBrushProperty = System.Windows.DependencyProperty.Register(nameof(BorderBrush), typeof(System.Windows.Media.SolidColorBrush), typeof(EditableNumericTextBox), new System.Windows.PropertyMetadata());
			ValueProperty = System.Windows.DependencyProperty.Register(nameof(Value), typeof(System.Nullable<decimal>), typeof(EditableNumericTextBox), new System.Windows.PropertyMetadata());
			MaximumProperty = System.Windows.DependencyProperty.Register(nameof(Maximum), typeof(System.Nullable<decimal>), typeof(EditableNumericTextBox), new System.Windows.PropertyMetadata());
			MinimumProperty = System.Windows.DependencyProperty.Register(nameof(Minimum), typeof(System.Nullable<decimal>), typeof(EditableNumericTextBox), new System.Windows.PropertyMetadata());
			// The default is false, and OnEditableChanged is attached as the change callback. This
			// is the only property here with a callback. The others are stored without side
			// effects.
			EditableProperty = System.Windows.DependencyProperty.Register(nameof(Editable), typeof(bool), typeof(EditableNumericTextBox), new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(OnEditableChanged)));
			InputAreaBackgroundProperty = System.Windows.DependencyProperty.Register(nameof(InputAreaBackground), typeof(System.Windows.Media.SolidColorBrush), typeof(EditableNumericTextBox), new System.Windows.PropertyMetadata());
			CornerRadiusProperty = System.Windows.DependencyProperty.Register(nameof(CornerRadius), typeof(double), typeof(EditableNumericTextBox), new System.Windows.PropertyMetadata());
			InnerTextProperty = System.Windows.DependencyProperty.Register(nameof(InnerText), typeof(string), typeof(EditableNumericTextBox), new System.Windows.PropertyMetadata());
			IntervalProperty = System.Windows.DependencyProperty.Register(nameof(Interval), typeof(double), typeof(EditableNumericTextBox), new System.Windows.PropertyMetadata(1.0));
			// With empty metadata DecimalCount starts at 0, and the Nullable<decimal> properties
			// start as null.
			DecimalCountProperty = System.Windows.DependencyProperty.Register(nameof(DecimalCount), typeof(int), typeof(EditableNumericTextBox), new System.Windows.PropertyMetadata());
		}
	}
}
