using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Common.Controls
{
    /// <summary>组件里用的单选按钮。</summary>
    public class QuaberixRadioButton : RadioButton
    {
    }

    /// <summary>
    /// 图标按钮：Source 是图标名（如 edit、save），没有给内容时把图标名显示为按钮内容。
    /// </summary>
    public class QuaberixSvgButton : Button
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(QuaberixSvgButton),
            new PropertyMetadata(null, (d, e) =>
            {
                var button = (QuaberixSvgButton)d;
                if (button.Content == null || Equals(button.Content, e.OldValue)) button.Content = e.NewValue;
            }));

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}
