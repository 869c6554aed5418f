/*
 * Backs a dialog that edits a chase-limit-up parameter template. The constructor works on a new
 * template instance built from the one passed in, and sets one of three mode flags plus a title
 * from the edit mode. Entering a stock code of six or more characters starts a background lookup
 * through the company service. On success the lookup fills the name and exchange; on error it
 * clears the entry. Confirm checks the flag number and the time range, and in add mode also the
 * stock, before setting DialogResult to true; Cancel sets it to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class ChaseLimitUpParaTemplateViewModel : Plugin
    {
        /// <summary>
        /// Codes already being monitored. In add mode, Confirm rejects a StockCode found here, and
        /// it also rejects every code while this is null, because the null-conditional result then
        /// compares unequal to false.
        /// </summary>
        public IEnumerable<string> ExistMonitors;

        /// <summary>
        /// Built from DateTime.Today on every read, so it is 15:00 of the current day.
        /// </summary>
        public DateTime MaxTime
        {
            get
            {
                DateTime dateTime = DateTime.Today;
                dateTime = dateTime.AddHours(15);
                return dateTime.AddMinutes(0);
            }
        }

        /// <summary>
        /// Built from DateTime.Today on every read, so it is 09:00 of the current day.
        /// </summary>
        public DateTime MinTime
        {
            get
            {
                DateTime dateTime = DateTime.Today;
                dateTime = dateTime.AddHours(9);
                return dateTime.AddMinutes(0);
            }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get => GetValue(() => StockCode);
            // OnStockConfirm is handed to SetValue as the callback, so typing a code triggers the
            // lookup that fills StockName and ExchangType.
            set => SetValue(() => StockCode, value, OnStockConfirm);
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get => GetValue(() => StockName);
            set => SetValue(() => StockName, value);
        }

        /// <summary>
        /// 证券市场
        /// </summary>
        public string ExchangType
        {
            get => GetValue(() => ExchangType);
            set => SetValue(() => ExchangType, value);
        }

        /// <summary>
        /// 输入证券响应
        /// </summary>
        public InputConfirmResponse InputConfirmResponse
        {
            get => GetValue(() => InputConfirmResponse);
            set => SetValue(() => InputConfirmResponse, value);
        }

        /// <summary>
        /// 当前模式
        /// </summary>
        public TemplateEditMode Mode
        {
            get => GetValue(() => Mode);
            set => SetValue(() => Mode, value);
        }
        
        /// <summary>
        /// 是否是更新
        /// </summary>
        public bool IsUpdate
        {
            get => GetValue(() => IsUpdate);
            set => SetValue(() => IsUpdate, value);
        }

        /// <summary>
        /// 是否是增加
        /// </summary>
        public bool IsAddition 
        {
            get => GetValue(() => IsAddition);
            set => SetValue(() => IsAddition, value);
        }

        /// <summary>
        /// 是否是修改
        /// </summary>
        public bool IsModify 
        {
            get => GetValue(() => IsModify);
            set => SetValue(() => IsModify, value);
        }
        
        /// <summary>
        /// 参数模板
        /// </summary>
        public ChaseLimitUpParaTemplateInfo ParaTemplate
        {
            get => GetValue(() => ParaTemplate);
            set => SetValue(() => ParaTemplate, value);
        }
        
        public bool? DialogResult
        {
            get => GetValue(() => DialogResult);
            set => SetValue(() => DialogResult, value);
        }

        public string TitleContent
        {
            get => GetValue(() => TitleContent);
            set => SetValue(() => TitleContent, value);
        }

        public ChaseLimitUpParaTemplateViewModel(ChaseLimitUpParaTemplateInfo template, TemplateEditMode mode)
        {
            // Edits go to a new instance built from the passed template, not to the passed object
            // itself.
            ParaTemplate = new ChaseLimitUpParaTemplateInfo(template);
            Mode = mode;

            // Only the flag matching the mode is set and the others stay false; an unlisted mode
            // leaves TitleContent unset.
            switch (this.Mode)
            {
                case TemplateEditMode.Add:
                { 
                    IsAddition = true;
                    TitleContent = "新增参数模板";
                    break;
                }
                case TemplateEditMode.Modify:
                {
                    IsModify = true;
                    TitleContent = "编辑参数模板";
                    break;
                }
                case TemplateEditMode.Update:
                {
                    IsUpdate = true;
                    TitleContent = "更新参数模板";
                    break;
                }
                default:
                    break;
            }
        }

        public void OnStockConfirm()
        {
            // Codes shorter than six characters skip the lookup, which includes the empty code
            // written back after a failed lookup.
            if (StockCode.Length < 6)
            {
                return;
            }
            // The lookup runs on a thread-pool thread, so the blocking .Result waits there rather
            // than on the caller.
            Task.Run(() => 
            { 
                var result = CheckStockCode(StockCode).Result;
                if (result.HasError)
                {
                    // Clearing StockCode goes back through its setter and calls this method again,
                    // which returns at the length check.
                    MessageBox.Error(result.ErrorInfo, "来表示");
                    StockCode = string.Empty;
                    StockName = string.Empty;
                    InputConfirmResponse = null;
                    return;
                }

                InputConfirmResponse = result.Response;
                StockName = InputConfirmResponse.StockName;
                ExchangType = InputConfirmResponse.ExchangeType;
            });
        }

        /// <summary>
        /// 验证证券代码
        /// </summary>
        public async Task<Reply<InputConfirmResponse>> CheckStockCode(string stockCode)
        {
            // Builds the lookup request for the current SecuUser, inherited from Plugin.
            InputConfirmRequest req = new InputConfirmRequest(SecuUser)
            {
                EntrustProp = "0",
                StockCode = stockCode,
            };
            // Resolves the company service for SecuUser and asks it for stock info. The Reply's
            // HasError, ErrorInfo and Response drive OnStockConfirm.
            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(req);
        }

        /// <summary>
        /// A new command instance is created on each read of this property.
        /// </summary>
        public System.Windows.Input.ICommand Confirm => new DelegateCommand(() => 
        {
            // Pads in place on the template: "7" becomes "007" and "99" becomes "099". PadLeft
            // never truncates, so "1234" stays "1234", parses to 1234 and then fails the range
            // check. The padded value is kept even if a later check fails.
            ParaTemplate.NumberFlag = ParaTemplate.NumberFlag.PadLeft(3, '0');
            bool isNumber = int.TryParse(ParaTemplate.NumberFlag, out int numberFlag);
            if (ParaTemplate.NumberFlag == "000")
            {
                MessageBox.Warn("标志号不能为000, 请重新输入", "提示");
                return;
            }

            if (!isNumber || numberFlag > 99)
            {
                MessageBox.Warn("标志号必须3位数字且范围为000~099,请重新输入", "提示");
                return;
            }

            // Equal begin and end times are also rejected.
            if (ParaTemplate.BeginTime >= ParaTemplate.EndTime)
            {
                MessageBox.Warn("开始时间大于结束时间请从新修改", "提示");
                return; 
            }

            switch (Mode)
            {
                case TemplateEditMode.Add:
                { 
                    // StockName is filled only by a successful lookup, so this requires a code
                    // that has been confirmed.
                    if (StockName == null || StockName == string.Empty)
                    {
                        MessageBox.Warn("请输入有效股票", "提示");
                        return;
                    }
                    if (ExistMonitors?.Contains(StockCode) != false)
                    {
                        MessageBox.Warn("监控列表中已增加该股票，请修改股票代码", "提示");
                        return;
                    }
                    break;
                }
                case TemplateEditMode.Modify:
                {
                    break;
                }
                case TemplateEditMode.Update:
                {
                    break;
                }
                default:
                    break;
            }

            // Reached only when every check passes; Modify and Update add no checks of their own.
            DialogResult = true;

        });

        public System.Windows.Input.ICommand Cancel => new DelegateCommand(() => 
        {
            DialogResult = false;
        });

    }
}
