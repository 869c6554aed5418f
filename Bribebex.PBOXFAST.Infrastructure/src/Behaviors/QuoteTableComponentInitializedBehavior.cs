/*
 * Runs a bound command once, when the attached quote board reports that its component content has
 * initialized, and passes the bool CommandParameter to it wrapped in an ExCommandParameter.
 * Attaching subscribes to ComponentContentInitialized. The handler executes the command if one is
 * bound and then unsubscribes itself, and detaching unsubscribes as well.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using QUABERIX.Component.Quote;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Infrastructure.Behaviors
{
    public class QuoteTableComponentInitializedBehavior : Behavior<QuaberixQuoteBoard>
    {
        public static readonly DependencyProperty ComponentInitializedCommandProperty =
            DependencyProperty.Register(nameof(ComponentInitializedCommand), typeof(ICommand), typeof(QuoteTableComponentInitializedBehavior));


        /// <summary>
        /// Registered as bool, so an unset value reads as false and that is what the command
        /// receives.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(bool), typeof(QuoteTableComponentInitializedBehavior));




        /// <summary>
        /// 组件初始化成功后执行的命令
        /// </summary>
        public ICommand ComponentInitializedCommand
        {
            get { return (ICommand)GetValue(ComponentInitializedCommandProperty); }
            set { SetValue(ComponentInitializedCommandProperty, value); }
        }

        public Boolean CommandParameter
        {
            get { return (Boolean)GetValue(CommandParameterProperty); }
            set
            {
                SetValue(CommandParameterProperty, value);

            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.ComponentContentInitialized += AssociatedObject_ComponentContentInitialized;
            
            
        }

        /// <summary>
        /// The command is optional: with none bound, the event is still consumed and the handler is
        /// removed.
        /// </summary>
        private void AssociatedObject_ComponentContentInitialized(object sender, RoutedEventArgs e)
        {
            if (ComponentInitializedCommand != null)
            {
              ComponentInitializedCommand.Execute(new ExCommandParameter() { Parameter=CommandParameter});
            }
            // Unsubscribing here makes the command fire at most once per attachment, even if the
            // board raises the event again.
            AssociatedObject.ComponentContentInitialized -= AssociatedObject_ComponentContentInitialized;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.ComponentContentInitialized -= AssociatedObject_ComponentContentInitialized;
            base.OnDetaching();
        }


    }
}
