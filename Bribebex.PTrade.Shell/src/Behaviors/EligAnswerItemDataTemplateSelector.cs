/*
 * Picks the answer-item template for a question list. It climbs from the item container to the
 * nearest ListBox and reads that ListBox's DataContext as an EligQuestion, then chooses "Judge"
 * for kind '1' and "Select" for every other kind.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Shell.Models;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Shell.Behaviors
{
    public class EligAnswerItemDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate ret = null;

            FrameworkElement element = container as FrameworkElement;

            var listBox = element.FindVisualParent<ListBox>();

            // Null is returned when no ListBox encloses the container or when its DataContext is
            // not an EligQuestion.
            if (listBox != null)
            {
                EligQuestion eligQuestion = listBox.DataContext as EligQuestion;

                if (eligQuestion != null)
                {
                    //QuestionKind: 
                    //判断    1
                    //单选    2
                    //多选    3

                    if (eligQuestion.QuestionKind == '1')
                    {
                        ret = element.FindResource("Judge") as DataTemplate;
                    }
                    else
                    {
                        ret = element.FindResource("Select") as DataTemplate;
                    }
                }
            }

            return ret;
        }
    }
}
