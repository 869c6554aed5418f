/*
 * Keeps an account's capital information current by calling QueryCapitalInfo from three triggers:
 * once when the plugin opens, on each InitDataMessage event, and on a 3-second timer during
 * trading hours. All three share the canClick flag through TryBeginQuery, so a new query starts
 * only after the previous one has finished. OnOpened subscribes and refreshes before it starts the
 * timer.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.PTrade.Quantization.Properties;

namespace Bribebex.PTrade.Quantization.ViewModels;
[Export("RSIStockCapitalViewModel", typeof(IPlugin))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class RSIStockCapitalViewModel : QueryPlugin, IQueryCapitalPlugin
{
    public override async void OnOpened()
    {
        SubscribeConnectMessage();
        await Refresh();
        //每3秒刷新一次资金信息
        timer1.Interval = 3000;//设置Timer实例的事件间隔（Timer类的属性Interval）
        timer1.Elapsed += timer1_Elapsed; //指定timer1_Elapsed方法在到达时间间隔时发生（Timer类的事件Elapsed）         
        timer1.Start();
    }
    #region 行情
    private async void timer1_Elapsed(object sender, ElapsedEventArgs e)
    {
        //时间类型需转换为数字类型后比较
        int currentTimeInt = int.Parse(DateTime.Now.ToString("HHmmss"));
        // The time becomes an HHmmss number, so 10:05:30 gives 100530, which falls in the
        // 91500–113010 morning window.
        if ((currentTimeInt >= 91500 && currentTimeInt <= 113010) || (currentTimeInt >= 130000 && currentTimeInt <= 150010))//判断是否在股市开市时间内
        {
            if (TryBeginQuery())//判断是否允许刷新，在开市时间内固定时刻刷新一次周期 3s
            {
                //模拟交易中"QueryCapitalInfo"是查询资金信息，会影响到市值等数据变化，
                //我们不希望这个资金数据要不停的变化，多次访问柜台，因此仅在循环之周期内之进行一次查询
                await SecuUser.TradeData.QueryCapitalInfo();
                // Re-arms the flag once this query has finished, so a later tick or event can
                // query again.
                canClick = true;
            }
        }
    }


    #endregion
    System.Timers.Timer timer1;
    bool canClick;
    private readonly object clickLock = new object();
    /// <summary>
    /// Tests and clears canClick under the lock, so only one caller gets true; that caller must set
    /// canClick back to true when its query completes.
    /// </summary>
    private bool TryBeginQuery()
    {
        lock (clickLock)
        {
            if (!canClick)
                return false;
            canClick = false;
            return true;
        }
    }
    public RSIStockCapitalViewModel()
    {
        // The timer is only configured and started in OnOpened.
        timer1 = new Timer();
        canClick = true;
    }
    protected override async Task Refresh()
    {
        if (TryBeginQuery())
        {
            // Only this path checks the reply and shows an error.
            Bribebex.TradeApi.Reply result = await SecuUser.TradeData.QueryCapitalInfo();
            canClick = true;
            if (result.HasError)
            {
                MessageBox.Error(result.ErrorInfo, Resources.刷新失败);
            }
        }
    }
    private void SubscribeConnectMessage()
    {
        // The handler runs on a background thread, so it relies on the same locked flag check.
        EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(
            OnDataChanged, null, ThreadOption.BackgroundThread);
    }
    private async void OnDataChanged(InitDataMessage message)
    {
        if (TryBeginQuery())
        {
            await SecuUser.TradeData.QueryCapitalInfo();
            canClick = true;
        }
    }

}
