/*
 * Starts, stops and watches a server-side RSI stock-selection trade through the quantization API,
 * and shows its state and a rough progress value. A one-shot timer created in OnOpened calls
 * OnTime, which queries the template's trade status, updates IsRunning, MonitorPrompt and the two
 * child panels, and then re-arms itself: after 5 s while running, otherwise after 30 s. The Start
 * and Stop commands act only from a known stopped or running state. Each sets IsRunning to null,
 * makes its API calls on a worker task, then re-arms the timer at 0 so the next poll shows the
 * result at once. StartAction and the poll write _templateStrategyId, and StopAction reads it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using DevExpress.Xpf.Charts;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Newtonsoft.Json;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Quantization.ViewModels
{
	/// <summary>
	/// ViewModel for RSI选股系统面板，用于控制RSI量化交易程序
	/// </summary>
	[global::System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
	[global::System.ComponentModel.Composition.Export("RSIChooseStockViewModel", typeof(IPlugin))]
	public class RSIChooseStockViewModel : Plugin
	{
		/// <summary>
		/// One-shot timer with period -1, so polling continues only while each path re-arms it
		/// through StartTimer.
		/// </summary>
		private Timer _timer;
		/// <summary>
		/// Trade id of the running template, set by a running poll or a successful AddTrade. A
		/// non-null value on an idle poll marks the first poll after a run ended, and that poll
		/// clears it.
		/// </summary>
		private string _templateStrategyId;
		/// <summary>
		/// Progress ceiling in raw steps for AddPercent: 60 by default, or 20 plus 2 per listed
		/// stock when StartAction can read the list.
		/// </summary>
		private double _choosePercentMax;
		/// <summary>
		/// Raw progress counter, reset to -3 on start and raised by 5 on each running poll.
		/// </summary>
		private double _proCount;
		
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RSIChooseStockViewModel()
		{
			this._choosePercentMax = 60;
			// Each child panel is resolved from the container and given the same group number,
			// 168.
			this.StrategyStockPlugin = IoC.Get<IPlugin>(Local_0x06fc.Extension.ExtLocal_0xa40e("C8BCA8CD24F5260C8339D802E254AF9E"));
			this.StrategyStockPlugin.UpdateGroup(168);
			this.StockSettingPlugin = IoC.Get<RSIStockSettingViewModel>(Local_0x06fc.Extension.ExtLocal_0xa40e("85A98FE3E46B40098D1F6C65026E5FAD"));
			this.StockSettingPlugin.UpdateGroup(168);
			this.StockPoolPlugin = IoC.Get<IPlugin>(Local_0x06fc.Extension.ExtLocal_0xa40e("E1A044054AE51CAB603EC17A236501B1"));
			this.StockPoolPlugin.UpdateGroup(168);
		}

		/// <summary>
		/// 隔离面板事件（窗口被打开的事件）
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnOpened()
		{
			// Null means the state is unknown until the first poll, and both commands ignore a
			// null state.
			this.IsRunning = new bool?();
			this.MonitorPrompt = "";
			// The null check keeps a reopened panel from creating a second timer; due time 0 polls
			// at once.
			if(this._timer == null)
				this._timer = new Timer(this.OnMonitor,null, 0, -1);
		}

		/// <summary>
		/// 选股系统是否正在运行
		/// </summary>
		public bool? IsRunning
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetValue<bool?>(() => this.IsRunning); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetValue<bool?>(() => this.IsRunning, value, (Action)null); }
		}

		/// <summary>
		/// 选股加载进度
		/// </summary>
		public double ChoosePercent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (double)this.GetValue<double>(() => this.ChoosePercent); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetValue<double>(() => this.ChoosePercent, value, (Action)null); }
		}

		/// <summary>
		/// 监控消息
		/// </summary>
		public string MonitorPrompt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetValue<string>(() => this.MonitorPrompt); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetValue<string>(() => this.MonitorPrompt, value, (Action)null); }
		}
		
		/// <summary>
		/// 选股策略面板
		/// </summary>
		public IPlugin StrategyStockPlugin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetValue<IPlugin>(() => this.StrategyStockPlugin); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetValue<IPlugin>(() => this.StrategyStockPlugin, value, (Action)null); }
		}

		/// <summary>
		/// 选股池设置面板
		/// </summary>
		public RSIStockSettingViewModel StockSettingPlugin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetValue<RSIStockSettingViewModel>(() => this.StockSettingPlugin); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetValue<RSIStockSettingViewModel>(() => this.StockSettingPlugin, value, (Action)null); }
		}
		
		/// <summary>
		/// 当前选中的股票池面板
		/// </summary>
		public IPlugin StockPoolPlugin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetValue<IPlugin>(() => this.StockPoolPlugin); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetValue<IPlugin>(() => this.StockPoolPlugin, value, (Action)null); }
		}

		/// <summary>
		/// 启动选股系统命令
		/// </summary>
		public ICommand StartCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return new DelegateCommand(this.ExecuteStart); }
		}
		
		/// <summary>
		/// 停止选股系统命令
		/// </summary>
		public ICommand StopCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return new DelegateCommand(this.ExecuteStop); }
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExecuteStart()
		{
			// True only for an explicit false, so a start is ignored while the state is unknown or
			// a start or stop is still in progress.
			bool isStoop= (this.IsRunning.GetValueOrDefault() == false && this.IsRunning.HasValue);
			if(!isStoop)
				return;
			this.StartAction();
		}
		
		/// <summary>
		/// 停止选股系统命令
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExecuteStop()
		{
			
			// True only for an explicit true, for the same reason as in ExecuteStart.
			bool isStart= (this.IsRunning.GetValueOrDefault() == true && this.IsRunning.HasValue);
			if(!isStart)
				return;
			this.StopAction();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTime()
		{
			try
			{
				// A non-zero ErrorNo or a null Result leads to the unknown-state branch below.
				var ra = QuantizationStatic.GetApi().TradeTemplateStatusQuery(Local_0x06fc.Extension.ExtLocal_0xa40e("26ED5FF499BE957FE467F1C9636B5FCA"), null);
				if (ra.ErrorNo == 0 && ra.Result != null)
				{
					if (ra.Result.trade_status == Local_0x06fc.Extension.ExtLocal_0xa40e("300B330E65A8ECA50B4119B0D90951C2"))
					{
						this.IsRunning = true;
						this.StockSettingPlugin.UpdateParam(true);
						this.StockPoolPlugin.UpdateParam(true);
						_templateStrategyId = ra.Result.trade_id;
						this.MonitorPrompt ="运行中...";
						// Each running poll advances the progress by one step.
						this.AddPercent();
						// Polls every 5 s while running so progress keeps moving; idle and error
						// states poll every 30 s.
						this.StartTimer(5000);//启动定时线程
					}
					else
					{
						this.IsRunning = false;//未运行
						this.StockPoolPlugin.UpdateParam(false);
						this.StockSettingPlugin.UpdateParam(false);
						// A set id here means the trade was running at the last poll, so this is
						// the first idle poll after it stopped.
						if (this._templateStrategyId != null)//停止运行中
						{
							this.MonitorPrompt = "停止运行中...";
							this._templateStrategyId = null;
						}
						// On later idle polls any prompt, such as an earlier stopping notice or
						// error, is cleared.
						else
						{
							this.MonitorPrompt = "";
						}

						this.StartTimer(30000);//启动定时线程
					}
				}
				else
				{
					// A failed query sets the state to unknown, which disables both commands, and
					// shows the error text in the prompt until a later poll succeeds.
					this.StockSettingPlugin.UpdateParam(false);
					this.StockPoolPlugin.UpdateParam(false);
					this.IsRunning = new bool?();
					this.MonitorPrompt = Local_0x06fc.Extension.ExtLocal_0xa40e("C72F2CEABC0B3062AD006D85381F7A76") + ra.ErrorInfo;
					this.StartTimer(30000);//启动定时线程	
				}
			}
			catch (Exception ex)
			{
				// Exceptions are handled like an error result, so the timer is still re-armed and
				// polling keeps going.
				this.StockSettingPlugin.UpdateParam(false);
				this.StockPoolPlugin.UpdateParam(false);
				this.IsRunning = new bool?();
				this.MonitorPrompt = Local_0x06fc.Extension.ExtLocal_0xa40e("C72F2CEABC0B3062AD006D85381F7A76") + ex.Message;
				this.StartTimer(30000);//启动定时线程
			}
		}

		/// <summary>
		/// 停止选股系统
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StopAction()
		{
			// Null blocks both commands until a poll after the stop settles the state.
			this.IsRunning = new bool?();
			this.MonitorPrompt = "正在停止...";
			Task.Run(() =>
			{
				// The trade is deleted only when the stop status matches the success value;
				// otherwise an error box is shown. The timer is re-armed at 0 either way.
				var res = QuantizationStatic.GetApi().StopTrade(this._templateStrategyId);
				if (res.Status == Local_0x06fc.Extension.ExtLocal_0xa40e("571B8338BC592E4A2BAE3F43D43EE5AD"))
					QuantizationStatic.GetApi().DeleteTrade(this._templateStrategyId);
				else
					MessageBox.Error(Local_0x06fc.Extension.ExtLocal_0xa40e("C72F2CEABC0B3062AD006D85381F7A76") + res.Message, Local_0x06fc.Extension.ExtLocal_0xa40e("FE8B0DBC15198BCD79E7E9ECA7E53373"));
				//启动定时线程
				this.StartTimer(0);
        	});
        }

        /// <summary>
		/// 启动选股系统
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartAction()
		{
			// A false result from the settings panel cancels the start before any state or prompt
			// changes.
			if (!this.StockSettingPlugin.StartUp())
				return;
			this.IsRunning = new bool?();
			this.MonitorPrompt = "正在启动...";
			//开始运行
			Task.Run(() =>
			{
				//获取要选的股票数量
				var excludeStock= QuantizationStatic.GetApi().TradeTemplateParamsQuery(Local_0x06fc.Extension.ExtLocal_0xa40e("54C718166D97A3469E44634DEC0CFDA1"),
					Local_0x06fc.Extension.ExtLocal_0xa40e("227ED1F670571D6BB4F300F299F493D2"), null, null, null);
				// If the stock list can be read, the progress ceiling grows with its size;
				// otherwise the default of 60 is used.
				if (excludeStock.ErrorNo == 0 && excludeStock.Result.rsi_stock_list!=null)
				{
					int count=excludeStock.Result.rsi_stock_list.Count;
					// For example, 10 stocks give a ceiling of 20 + 10 × 2 = 40 raw steps.
					this._choosePercentMax = 20 + count * 2;
					// Starting at -3 makes the first AddPercent reach 2, shown as 3% when the
					// ceiling is 60.
					this._proCount = -3;
					this.ChoosePercent = 0;
				}
				else
				{
					this._choosePercentMax = 60;
					this._proCount = -3;
					this.ChoosePercent = 0;
				}
                
				//获取策略id
				var result = QuantizationStatic.GetApi().TradeTemplateStrategyAdd(Local_0x06fc.Extension.ExtLocal_0xa40e("E9CD5A425D02BD2D8E641FC10C9D1D7F"));
				if (result.ErrorNo == 0 && result.Result != null)
				{
					string strategyId = result.Result.strategy_id;
					// A null or empty id adds no trade and shows no message; only the timer is
					// re-armed.
					if (strategyId!=null && strategyId != "")
					{
						var attrAdd = QuantizationStatic.GetApi().AddTrade(Local_0x06fc.Extension.ExtLocal_0xa40e("BB8F21A7A8CCDCB56E206A29F5F6523C") + DateTime.Now.ToString(), Local_0x06fc.Extension.ExtLocal_0xa40e("9F7E816F031DD6B585EBBAC17489172D"), strategyId, Local_0x06fc.Extension.ExtLocal_0xa40e("B1D6F24BC2B66CE861A8A1A9E69C6CFB"), Local_0x06fc.Extension.ExtLocal_0xa40e("CF52CB73ED43D0926F886F63CF8CFF54"), null, null,
							Local_0x06fc.Extension.ExtLocal_0xa40e("B6D9D9D78EA655BB7C809A121E5645E9"), null, Local_0x06fc.Extension.ExtLocal_0xa40e("E969BAE550ED3B956A3F008A8F949099"), Local_0x06fc.Extension.ExtLocal_0xa40e("E969BAE550ED3B956A3F008A8F949099"), null);
						if (attrAdd.Status == Local_0x06fc.Extension.ExtLocal_0xa40e("571B8338BC592E4A2BAE3F43D43EE5AD"))
						{
							// On success the new trade's id comes back in Message, and StopAction
							// later passes it to StopTrade and DeleteTrade.
							this._templateStrategyId = attrAdd.Message;
						}
						else
						{
							this._templateStrategyId = null;
							MessageBox.Error(Local_0x06fc.Extension.ExtLocal_0xa40e("1F386E062CFDA761A5DEFD25D40C32B9") + attrAdd.Message, Local_0x06fc.Extension.ExtLocal_0xa40e("FE8B0DBC15198BCD79E7E9ECA7E53373"));
						}
					}
				}
				else
				{
					MessageBox.Error(Local_0x06fc.Extension.ExtLocal_0xa40e("C44B1294DE95372BFF2CE19EE10CEB8E") + result.ErrorInfo, Local_0x06fc.Extension.ExtLocal_0xa40e("FE8B0DBC15198BCD79E7E9ECA7E53373"));
				}
				//启动定时线程
				this.StartTimer(0);
            });
		}

		/// <summary>
		/// 启动update timer
		/// </summary>
		/// <param name="time">启动的时间</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartTimer(int time=30000)
		{
			// The null-conditional call does nothing before OnOpened has created the timer. Period
			// -1 keeps each arming single-shot.
			this._timer?.Change(time, -1);
		}

		/// <summary>
		/// 定时操作时间
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMonitor(object source)
        {
			// Runs on a thread-pool thread; the state argument is unused.
			this.OnTime();
		}
		
		/// <summary>
		/// 增加百分比
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddPercent()
		{
			// Trace with a ceiling of 60: -3 becomes 2, 7, … 57, which shows 95%. The next step
			// gives 62, which is at least 60, so 99% is shown.
			this._proCount = this._proCount + 5;//每次增加
			if (this._proCount >= this._choosePercentMax)
			{
				// Capped at 99 so that 100% never shows while the trade is still running.
				this.ChoosePercent = 99;
				return;
			}

			// The ratio is scaled to a percentage and truncated by the int cast, so 2/60 gives 3.
			this.ChoosePercent = (int)(this._proCount == 0 ? 0 : 
				(((this._proCount / this._choosePercentMax) * 100)));
		}
	}
}
