/*
 * Represents one motion of a shareholder meeting and the choice made on it. Identity and
 * descriptive properties are stored values, while IsAddMode and IsCanVote are computed from
 * VoteType and VoteNumcontrol on each read. IsAgree, IsAgainst and IsDrop form a three-way choice:
 * setting one true clears the other two, records a matching code in EntrustAmount and sets
 * IsChecked. Setting one false resets EntrustAmount to 0 and clears IsChecked. PositionStr is kept
 * in a plain field, outside the GetValue/SetValue pattern that the other stored properties use.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///  股東會議案
    /// </summary>
    public class SecuVoteListResponse : BindableBase, IResponse
    {
        ///<summary>會議起始日
        /// 
        /// </summary>
        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        ///<summary>議案編號
        /// 
        /// </summary>
        public double VoteMotion
        {
            get { return GetValue(() => VoteMotion); }
            set { SetValue(() => VoteMotion, value); }
        }

        ///<summary>議案編號(顯示小數點)
        /// 
        /// </summary>
        public string VoteMotionStr
        {
            // Stored apart from VoteMotion; nothing in this class formats one from the other, so
            // both must be filled.
            get { return GetValue(() => VoteMotionStr); }
            set { SetValue(() => VoteMotionStr, value); }
        }

        ///<summary>議案內容
        /// 
        /// </summary>
        public string VoteInfo
        {
            get { return GetValue(() => VoteInfo); }
            set { SetValue(() => VoteInfo, value); }
        }

        ///<summary>議案類別
        ///A1 一般議案
        ///A3 公司法第172-1條之1
        ///B1 董監提名
        ///B5 董監提名
        /// </summary>
        public char VoteType
        {
            get { return GetValue(() => VoteType); }
            set { SetValue(() => VoteType, value); }
        }

        /// <summary>
        /// 新增股東會議案 可輸入贊成 
        /// </summary>
        public bool IsAddMode
        {
            // VoteType is a char, so this compares against the digit '1'.
            get { return VoteType == '1'; }
        }

        ///<summary>是否可投(股東會)
        /// 
        /// </summary>
        public bool IsCanVote
        {
            get
            {
                // Computed on each read rather than stored. It is true if VoteType is '1', or
                // otherwise if VoteNumcontrol is 0 or negative. For example, VoteType 'A' with
                // VoteNumcontrol 0 gives true, and VoteType 'A' with VoteNumcontrol 2 gives false.
                return VoteType == '1' || VoteNumcontrol < 1;
            }
        }

        ///<summary>議案用途
        /// A1 贊成、A2 反對、A3 棄權、B1 選任席次、B9 候選人名單
        /// </summary>
        public int VoteNumcontrol
        {
            get { return GetValue(() => VoteNumcontrol); }
            set { SetValue(() => VoteNumcontrol, value); }
        }

        ///<summary>排除 董/監
        /// 1: OK 2 :WK 3(排除之) *為排除符號 
        /// </summary>
        public string EnRefcode
        {
            get { return GetValue(() => EnRefcode); }
            set { SetValue(() => EnRefcode, value); }
        }

        ///<summary>記票：
        /// 是否回復時提到關係。Y：Yes；N：No；A：Always（一定要）。
        /// </summary>
        public string VoteRelation
        {
            get { return GetValue(() => VoteRelation); }
            set { SetValue(() => VoteRelation, value); }
        }

        ///<summary>會議次數
        /// 
        /// </summary>
        public string MeetingSeq
        {
            get { return GetValue(() => MeetingSeq); }
            set { SetValue(() => MeetingSeq, value); }
        }

        ///<summary>交易所類別
        /// 
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// Backing field for PositionStr; assignments skip SetValue, so whatever SetValue does on a
        /// change does not happen for this value.
        /// </summary>
        private string _positionStr;
        /// <summary>
        /// 投票權數
        /// </summary>
        public string PositionStr
        {
            get { return _positionStr; }
            set { _positionStr = value; }
        }

        public bool IsMainVotew
        {
            get { return GetValue(() => IsMainVotew); }
            set { SetValue(() => IsMainVotew, value); }
        }

        public int EntrustAmount
        {
            // The IsAgree, IsAgainst and IsDrop setters write 1, 2 or 3 here respectively, and
            // write 0 when any of them is set false.
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public bool IsChecked
        {
            get
            {
                return GetValue(() => IsChecked);
            }
            set
            {
                SetValue(() => IsChecked, value);
            }
        }

        public bool IsAgree
        {
            get
            {
                return GetValue(() => IsAgree);
            }
            set
            {
                // The callback given to SetValue clears the other two choices first and only then
                // writes EntrustAmount and IsChecked. If the cleared choices' callbacks run and
                // reset EntrustAmount to 0 and IsChecked to false, the later assignments here
                // overwrite that, leaving 1 and true.
                SetValue(() => IsAgree, value, () =>
                {
                    if (value)
                    {
                        IsAgainst = false;
                        IsDrop = false;
                        EntrustAmount = 1;
                        IsChecked = true;
                    }
                    else
                    {
                        EntrustAmount = 0;
                        IsChecked = false;
                    }
                });
            }
        }

        public bool IsAgainst
        {
            get
            {
                return GetValue(() => IsAgainst);

            }
            set
            {
                SetValue(() => IsAgainst, value, () =>
                {
                    if (value)
                    {
                        IsDrop = false;
                        IsAgree = false;
                        // This follows the same order as IsAgree: the other choices are cleared
                        // before 2 is written into EntrustAmount, so that value survives any reset
                        // the clearing triggers.
                        EntrustAmount = 2;
                        IsChecked = true;
                    }
                    else
                    {
                        EntrustAmount = 0;
                        IsChecked = false;
                    }
                });
            }
        }

        public bool IsDrop
        {
            get { return GetValue(() => IsDrop); }
            set
            {
                SetValue(() => IsDrop, value, () =>
                {
                    if (value)
                    {
                        IsAgainst = false;
                        IsAgree = false;
                        // The same pattern applies with code 3. The three setters must stay
                        // consistent with one another, so adding a fourth choice means clearing it
                        // in each of them and giving it its own EntrustAmount code.
                        EntrustAmount = 3;
                        IsChecked = true;
                    }
                    else
                    {
                        EntrustAmount = 0;
                        IsChecked = false;
                    }
                });
            }
        }
    }
}
