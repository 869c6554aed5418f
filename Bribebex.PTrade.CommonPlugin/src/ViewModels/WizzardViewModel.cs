/*
 * Runs a multi-step dialog whose steps are registered through AddStep, which links each step back
 * to this wizard, and OnOpened selects and shows the first one. The Prev and Next commands move
 * Current along the Steps list by index, and every move ends with Show on the newly selected step.
 * Moving back calls Cancel on the step being left, while moving forward first requires Valid and
 * then calls Submit. Finish only sets DialogResult to true. Current and DialogResult are stored
 * through the base class's GetValue and SetValue.
 */
using System;
using System.Collections.Generic;

namespace Bribebex.PTrade.CommonPlugin.ViewModels
{
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Input;
    using Bribebex.PTrade.Core;
    using Bribebex.WPF.Core;

    [Export("WizzardViewModel", typeof(IWizzard))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WizzardViewModel : Plugin, IWizzard
    {
        /// <summary>
        /// 向导 - 的Xamlwindow - 的每console - 的DataContext
        /// </summary>
        public object DataContext { get; set;}

        /// <summary>
        /// 向导步骤
        /// </summary>
        public IList<IStep> Steps { get; private set; }


        public IStep Current
        {
            get { return GetValue(() => Current); }
            set { SetValue(() => Current, value); }
        }


        public ICommand PrevCommand
        {
            get
            {
                // Each read of the property builds a new command whose lambdas read Current and
                // Steps only when they run.
                return new DelegateCommand(
                    // Action
                    () =>
                    {
                        int index = Steps.IndexOf(Current);
                        // Pre-decrement gives the previous position, for example index 2 becomes
                        // 1; from index 0 it becomes -1 and nothing happens.
                        if (--index >= 0)
                        {
                            // Cancel runs on the step being left, before Current is replaced.
                            Current.Cancel();
                            Current = Steps[index];
                            Current.Show();
                        }
                    },
                    // CanExecute
                    () =>
                    {

                        return Steps.IndexOf(Current) > 0;
                    }
                    );
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return new DelegateCommand(
                    // Action
                    () =>
                    {
                        // An invalid step stops both Submit and the move.
                        if (!Current.Valid())
                        {
                            return;
                        }
                        // On the last step Submit still runs, but index + 1 equals Count, so
                        // Current stays put.
                        Current.Submit();

                        int index = Steps.IndexOf(Current);
                        if (++index < Steps.Count)
                        {
                            Current = Steps[index];
                            Current.Show();
                        }
                    }, 
                    // CanExecute
                    () =>
                    {
                        // With three steps this is true at indexes 0 and 1 only.
                        return Steps.IndexOf(Current) < Steps.Count-1;
                    });
            }
        }

        public ICommand FinishCommand
        {
            get
            {
                return new DelegateCommand(
                    // Action
                    () =>
                    {
                        DialogResult = true; 
                    }, 
                    // CanExecute
                    () =>
                    {
                        // With three steps only index 2 qualifies; with no steps IndexOf gives -1
                        // and Count - 1 is -1, so it is enabled.
                        return Steps.IndexOf(Current) >= Steps.Count - 1;
                    });
            }
        }

        /// <summary>
        /// CTOR
        /// </summary>
        public WizzardViewModel()
        {
            Steps = new List<IStep>();
        }

        /// <summary>
        /// DialogResult
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }



        /// <summary>
        /// 重写OnOpened (Plugin)
        /// </summary>
        public override void OnOpened()
        {
            // 打开时，自动显示第一个步骤
            var firstStep = Steps.FirstOrDefault();
            if (firstStep != null)
            {
                Current = firstStep;
                Current.Show();
            }
        }


        /// <summary>
        /// 添加step (IWizzard)
        /// </summary>
        /// <param name="step">step</param>
        public void AddStep(IStep step)
        {
            // The back-reference is set before the step joins the list.
            step.Wizzard = this;
            Steps.Add(step);
        }

        /// <summary>
        /// 添加step (IWizzard)
        /// </summary>
        /// <param name="name">step 名称</param>
        /// <param name="step">step</param>
        public void AddStep(string name, IStep step)
        {
            // The name is assigned, then registration goes through the single-argument overload.
            step.StepName = name;
            AddStep(step);
        }
    }
}
