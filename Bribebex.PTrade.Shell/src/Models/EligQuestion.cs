using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models
{
    /// <summary>
    /// A question of the investor suitability questionnaire, with its answer choices.
    /// </summary>
    public class EligQuestion : BindableBase
    {
        /// <summary>
        /// The number shown to the investor, counting only the questions on screen.
        /// </summary>
        public int SerialNo { get; set; }

        public int QuestionNo { get; set; }

        /// <summary>
        /// '1' true or false, '2' one choice, '3' several choices.
        /// </summary>
        public char QuestionKind { get; set; }

        public string QuestionContent { get; set; }

        public List<EligAnswer> Answers { get; set; }
    }

    /// <summary>
    /// An answer choice; IsChecked is the investor's choice.
    /// </summary>
    public class EligAnswer : BindableBase
    {
        public int AnswerNo { get; set; }

        public string AnswerContent { get; set; }

        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
    }
}
