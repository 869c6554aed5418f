/*
 * Drives an investor-suitability questionnaire for one chosen account out of the combined
 * securities and credit account lists. Opening the view or switching accounts runs RefreshAsync,
 * which fetches the questions and then the answer options, pairs them by question number, and
 * fills EligQuestions for binding. CommitAsync reads the checked options back, encodes them into a
 * single answer string, submits it, and stores the returned risk level on the user. The three
 * private request helpers pick the credit or securities API by the user's AssetProp. The busy
 * flags CanRefresh and IsIdle, plus Message, are the state shared with the view.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Shell.ViewModels
{
    public class ApproprateCheckViewModel : Plugin
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApproprateCheckViewModel(IUser user)
        {

            // Securities users come first, then credit users. At least one account must exist,
            // because Users[0] below throws on an empty list.
            List<IUser> secus = new List<IUser>();
            secus.AddRange(MultiAccountService.Instance.MultiSecuUsers);
            secus.AddRange(MultiAccountService.Instance.MultiCreUsers);

            Users = new ObservableCollection<IUser>(secus);
            // Matching uses == on the interface type, which compares references. If the passed
            // user is not in either service list, the first account is selected instead.
            CurrUser = Users.FirstOrDefault(i => i == user) ?? Users[0];
            EligQuestions = new ObservableCollection<EligQuestion>();
        }

        /// <summary>
        /// This and the other bindable properties below are stored through the base class's
        /// GetValue/SetValue, keyed by the property expression.
        /// </summary>
        public ObservableCollection<IUser> Users
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Users); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Users, value); }
        }

        public IUser CurrUser
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => CurrUser); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CurrUser, value); }
        }

        public string Message
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Message); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Message, value); }
        }

        public bool CanRefresh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => CanRefresh); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CanRefresh, value); }
        }

        public bool IsReady
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IsReady); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IsReady, value); }
        }

        public ObservableCollection<EligQuestion> EligQuestions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EligQuestions); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EligQuestions, value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            base.OnOpened();
            // Each time the view opens, the questionnaire is loaded fresh for the current account.
            RefreshAsync();
        }

        public ICommand CurrUserChangedCommand
        {
            // A new DelegateCommand is built on every read. The view binds it to account selection
            // changes so the questionnaire reloads for the new account.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(RefreshAsync); }
        }

        public ICommand CommitCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(CommitAsync); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void RefreshAsync()
        {
            IUser user = CurrUser;
            if (user != null)
            {
                CanRefresh = false;
                // The old list is cleared first so a failed reload does not leave the previous
                // account's questions on screen.
                EligQuestions.Clear();

                Message = "获取投资者适当性评估问卷...";
                var question = await QueryEligQuestion(user);
                if (question.HasError)
                {
                    Message = string.Format("获取投资者适当性评估问卷失败:{0}", question.ErrorInfo);
                    CanRefresh = true;

                    return;
                }

                Message = "获取投资者适当性评估问卷答案...";
                var answer = await QueryEligAnswer(user);
                if (answer.HasError)
                {
                    Message = string.Format("获取投资者适当性评估问卷答案失败:{0}", answer.ErrorInfo);
                    CanRefresh = true;

                    return;
                }

                Message = "整理投资者适当性评估问卷...";
                int serialNo = 0;
                foreach (var ques in question.Result)
                {
                    // Answer options are linked to questions only by QuestionNo; question.Result
                    // and answer.Result are treated as flat lists.
                    IEnumerable<EligAnswerQryResponse> answers = answer.Result.Where(a => a.QuestionNo == ques.QuestionNo);
                    // Only questions with more than one answer option are shown. SerialNo counts
                    // only kept questions, so it stays contiguous: if questions A, B and C have 3,
                    // 1 and 2 options, A becomes 1, B is dropped, and C becomes 2.
                    if (answers.Count() > 1)
                    {
                        ++serialNo;
                        var eligQuestion = new EligQuestion
                        {
                            SerialNo = serialNo,
                            QuestionNo = ques.QuestionNo,
                            QuestionKind = ques.QuestionKind,
                            QuestionContent = ques.QuestionContent,
                            Answers = answers.Select(a => new EligAnswer() { AnswerContent = a.AnswerContent, AnswerNo = a.AnswerNo }).ToList()
                        };

                        EligQuestions.Add(eligQuestion);
                    }
                }

                IsReady = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void CommitAsync()
        {
            // IsIdle blocks a second submission while one is in progress. It is restored on every
            // exit path below.
            if (IsIdle)
            {
                User user = (User)CurrUser;
                if (user != null)
                {
                    IsIdle = false;

                    StringBuilder builder = new StringBuilder();
                    foreach (EligQuestion question in EligQuestions)
                    {
                        // Every shown question needs at least one checked option. Checking stops
                        // at the first unanswered question and reports its SerialNo, the number
                        // the user sees.
                        IEnumerable<EligAnswer> answers = question.Answers.Where(a => a.IsChecked);
                        if (answers.Count() == 0)
                        {
                            MessageBox.Info(string.Format("未填写适当性评估问卷第{0}题", question.SerialNo), "提示");
                            IsIdle = true;

                            return;
                        }

                        // Each question is encoded as QuestionNo@options joined by commas, and
                        // questions are separated by '|'. For example, question 5 with options 1
                        // and 3 plus question 6 with option 2 gives "5@1,3|6@2" once the trailing
                        // '|' is trimmed.
                        string answer = string.Join(",", answers.Select(a => a.AnswerNo).ToArray());
                        builder.Append(string.Format("{0}@{1}|", question.QuestionNo, answer));
                    }
                    string paperAnswer = builder.ToString().TrimEnd('|');

                    var result = await SetEligSurvey(user, paperAnswer);
                    if (result.HasError)
                    {
                        MessageBox.Error(string.Format("设置投资者适当性调查信息失败:{0}", result.ErrorInfo), "交易错误");
                        IsIdle = true;

                        return;
                    }

                    // The risk level from the response is written onto the user object before any
                    // message is shown.
                    user.CorpRiskLevel = result.Response.CorpRiskLevel;
                    // Looks up the RiskLevels system config for an entry whose Key equals the
                    // level's string form. If a match is found, its Name is shown; if not, a
                    // generic pass message is shown.
                    var matchingLevel = Global.SystemConfig["RiskLevels"]["RiskLevels"].Items.FirstOrDefault(i => i.Key == user.CorpRiskLevel.ToString());
                    if (matchingLevel == null)
                    {
                        MessageBox.Info("顺利通过了投资者适当性匹配度审查.", "提示");
                    }
                    else
                    {
                        MessageBox.Info(string.Format("定制风险收益特征评估结果:{0}", matchingLevel.Name), "提示");
                    }
                    IsIdle = true;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<EligQuestionQryResponse>> QueryEligQuestion(IUser user)
        {
            var qryRequest = new EligQuestionQryRequest(user);
            qryRequest.OrganFlag = user.OrganFlag;

            Reply<EligQuestionQryResponse> qryResponse;
            if (user.AssetProp == '7')
            {
                qryResponse = await ((CreUser)user).Api.QueryEligQuestion(qryRequest);
            }
            else
            {
                qryResponse = await ((SecuUser)user).Api.QueryEligQuestion(qryRequest);
            }
            return qryResponse;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<EligAnswerQryResponse>> QueryEligAnswer(IUser user)
        {
            var qryRequest = new EligAnswerQryRequest(user);
            qryRequest.OrganFlag = user.OrganFlag;

            Reply<EligAnswerQryResponse> qryResponse;
            if (user.AssetProp == '7')
            {
                qryResponse = await ((CreUser)user).Api.QueryEligAnswer(qryRequest);
            }
            else
            {
                qryResponse = await ((SecuUser)user).Api.QueryEligAnswer(qryRequest);
            }
            return qryResponse;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<EligSurveySetResponse>> SetEligSurvey(IUser user, string paperAnswer)
        {
            var request = new EligSurveySetRequest(user);
            request.PaperAnswer = paperAnswer;

            Reply<EligSurveySetResponse> response;
            if (user.AssetProp == '7')
            {
                response = await ((CreUser)user).Api.SetEligSurvey(request);
            }
            else
            {
                response = await ((SecuUser)user).Api.SetEligSurvey(request);
            }
            return response;
        }
    }
}
