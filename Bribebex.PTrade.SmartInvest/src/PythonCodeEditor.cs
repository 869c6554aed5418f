/*
 * A templated control that exposes a SaveCommand. When its template is applied, it registers as a
 * publisher on the CustomStrategy panel and sets SaveCommand to publish an Add operation with a
 * fixed message there; the command carries none of the editor's content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using QUABERIX.Core;

namespace Bribebex.PTrade.SmartInvest
{
    public class PythonCodeEditor : ComponentBase
    {
        public static readonly DependencyProperty SaveCommandProperty = DependencyProperty.Register("SaveCommand", typeof(ICommand), typeof(PythonCodeEditor));

        static PythonCodeEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PythonCodeEditor),
                new FrameworkPropertyMetadata(typeof(PythonCodeEditor)));
        }

        [System.ComponentModel.Description("保存命令")]
        [System.ComponentModel.Browsable(true)]
        public ICommand SaveCommand
        {
            get { return (ICommand)this.GetValue(SaveCommandProperty); }
            set { this.SetValue(SaveCommandProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            AIRobotContext.RegisterPublish(AIRobotPanel.CustomStrategy);

            // Registration above happens before this command exists. Assigning it here replaces
            // any SaveCommand set before the template was applied.
            this.SaveCommand = new RelayCommand(() =>
            {
                AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Add, "指令表已保存");
            });
        }
    }
}
