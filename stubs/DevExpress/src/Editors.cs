// Stand-in for DevExpress WPF (DevExpress.Xpf.Editors): editors built on WPF's TextBox, ComboBox and CheckBox.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>A text box whose EditValue follows its text, and the text its EditValue.</summary>
    public class TextEdit : TextBox
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(TextEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextEdit)d).OnEditValueChanged()));

        bool syncing;

        public TextEdit()
        {
            TextChanged += (s, e) => { if (!syncing) SetCurrentValue(EditValueProperty, Text); };
        }

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }

        void OnEditValueChanged()
        {
            syncing = true;
            Text = Convert.ToString(EditValue);
            syncing = false;
        }
    }

    public class ComboBoxEdit : ComboBox { }

    public class CheckEdit : CheckBox { }

    /// <summary>Replaces the editors' built-in texts with those that PopulateStringTable adds; the stand-in's editors show none.</summary>
    public abstract class EditorLocalizer
    {
        protected EditorLocalizer() { PopulateStringTable(); }
        protected virtual void PopulateStringTable() { }
    }
}

namespace DevExpress.Xpf.Editors.Helpers
{
    public static class CollectionHelper
    {
        /// <summary>Runs the action on each item, in order.</summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>How a grid column edits its values.</summary>
    public abstract class BaseEditSettings { }

    public class SpinEditSettings : BaseEditSettings
    {
        public bool IsFloatValue { get; set; } = true;
        public decimal MinValue { get; set; } = decimal.MinValue;
        public decimal Increment { get; set; } = 1;
    }
}
