/*
 * Supplies the Rqalpha engine's strategy handling: a default Python strategy template, plus
 * create, read, update and delete operations. Every one of those operations sends its work to the
 * BacktestPersistService returned for StrategyPersistKey. Each method looks the service up again
 * by that key instead of holding it in a field. Save is the only operation that assigns IDs;
 * Update and Delete pass the caller's values straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUABERIX.Engine.BackTesting.Rqalpha
{
    public class RqalphaStrategyManager : DefaultStrategyManager
    {
        /// <summary>
        /// Every persistence method below passes this key to BacktestPersistService.GetService, so
        /// changing it changes which service all five operations use.
        /// </summary>
        public override string StrategyPersistKey => "DebugStrategy";
        public override StrategyInfo CreateDefaultStrategy(string businessType)
        {
            // Builds a new strategy that is not saved. Each call draws a new GUID, so two
            // templates never share a StrategyId. The 2017-01-01 to 2017-12-31 dates and the
            // 100000000 balance repeat the start_date, end_date and STOCK amount in the script's
            // __config__. RqalphaRunner sets __name__ to "__main__", so that block runs when the
            // script executes.
            return new StrategyInfo()
            {
                StrategyEngine = "Rqalpha",
                StrategyContent = @"
from ctp_api import APIService
from common import config
config.overwrite('QUOTE_SERVICE',APIService.QUOTE_SERVICE)
from rqalpha.utils.i18n import gettext as _
from rqalpha import main
from quoteinterface import QuoteInterface
from rqalpha.api import *
import rqdatac
rqdatac.init('ricequant','8ricequant8',('10.10.143.44', 16010))
import rqalpha.api.export

# ----------------- part 1/3.1 自定义API函数 -------------------
# 获取期货合约的分时数据
# start \ end PythonDateTime
# return list 
@export_as_api
def get_min_bars(order_book_id,start,end,frequency):
    api_service = QuoteInterface()
    result = api_service.get_min_bars(order_book_id,start,end,frequency)
    print(result)
    return result
#-----------------part 1/3.2 自定义API函数 -------------------

# ----------------- part 2 调用 rqalpha 日志接口 -------------------
@export_as_api
def get_logger():
    return Environment.get_instance().config.base.user_system_log


# ----------------- part 3 定义策略 -------------------
# 定义策略时只需调用 api 中的方法和类。
# 策略代码和引擎代码是相互独立的，可以直接分发给第三方使用。

# 在这个方法中编写任何的初始化逻辑。order_book_id 参数为当前合约名，在当前这个策略中我们使用的是同一份策略实例交易多只合约，
# 因此会有该参数来确定交易事件发生所对应的标的。context 对象为上下文，是 API 与 策略实例 交互的桥梁，
# 其中包含了当前的账户，策略实例目前持有的仓位信息，以及当前的交易日期等内容。
def init(context):
    context.is_bar_close = False
    context.is_tick_recv  =True
    context.enable_subscribe_event = True
    context.is_out_quote = True
    pass

# 在 main 函数中我们将编写策略实际的运行逻辑，其中典型的就是交易策略的构建。可以简略的理解为，当策略每次接受到实时数据或历史数据的推送的时候，
# 将会来执行 handle_bar 函数中的具体内容。dt 为当下的实时时间，其中的 .minutes .hours .days 分别为计量，
# 例如当前为 2014 年 12 月 10 日 9:23，调用 context.now.minute 则会返回 23。

# 往往在一个策略框架的构架上，我们会将信号 signal 是须区分开的。在实际的回测和交易中，信号触发后的操作应当可以是多样化的，
# 可以被用户在各ti种场景下进行设定来实现不同的交易方式。所以，我们加入了 order，使其担任发送指令的角色。在这个策略中，
# 我们每次取前 20 bar 来进行均线的计算，取得最近的一次成交价作为本次均线计算中的最后一个数值。

@export_as_api
def handle_bar(context):
    if not context.is_bar_close:
        return
    print(context.now)
    context.is_bar_close = False
    from rqalpha.api.export import get_price
    from rqalpha.api import history, order, get_position
    from rqalpha.const import ORDER_STATUS

    if context.status == ORDER_STATUS.REJECTED or context.order.filled_quantity > 0:
        return

    if not context.order or context.order.status in [ORDER_STATUS.CANCELLED]:
        position = get_position(context.s1)
        # print 'position:', position.quantity, position.sellable

        bars = history(20, '1d', 'close')

        bars[-1] = get_price(context.s1, frequency='1m')
        if abs(bars[-1] - bars[-2]) > 1:
            order(context.s1, -1, style=LimitOrder(bars[-1] + 1))
        else:
            order(context.s1, -1, style=LimitOrder(bars[-1]))
    pass

@export_as_api
def set_run_params(context,isBarClose,isTickRecv,enable):
    context.is_bar_close = isBarClose
    context.is_tick_recv = isTickRecv
    #context.enable_subscribe_event = enable
pass

@export_as_api
def handle_tick(context, tick):
    ##测试tick 行情
    print('tick')
    print(tick.open,tick.last)
    pass

#-----------------part 3 定义策略 -------------------

# 启动回测
if __name__ == '__main__':
    __config__ = {
      'base': {'start_date' : '2017-01-01','end_date': '2017-12-31',
            'accounts' : {
              'STOCK': 100000000
            },
            'frequency': ""1d"",
            'run_type':'b'
            },
        'extra':{
            'log_level':'debug',
            },
        'mod' : {
            'sys_analyser': {
                'enabled': True,
                'plot_save_file': False,
                'plot': False
            }
        }
    }
    api_service = APIService()
    quote_service = api_service.get_quote_service()
    qoute = QuoteInterface(quote_service,api_service)

        ",
                StrategyId = Guid.NewGuid().ToString(),
                StartDate = new DateTime(2017, 1, 1),
                EndDate = new DateTime(2017, 12, 31),
                StartBalance = "100000000"
            };
        }

        public override void Delete(string strategyId)
        {
            // The strategy ID goes straight to the service, with no existence check in this class.
            BacktestPersistService.GetService(this.StrategyPersistKey).DeleteStrategy(strategyId);
        }

        public override IEnumerable<StrategyInfo> GetStrategies()
        {
            // Unwraps each persisted record to its StrategyInfo. The Select is deferred, so the
            // projection runs only when the caller enumerates the result.
            return BacktestPersistService.GetService(this.StrategyPersistKey).GetStrategies().Select(o => o.StrategyInfo);
        }

        public override StrategyInfo GetStrategy(string strategyId)
        {
            // If the service returns null for this ID, the ?. operator yields null instead of
            // throwing.
            return BacktestPersistService.GetService(this.StrategyPersistKey).GetStrategy(strategyId)?.StrategyInfo;
        }

        public override string Save(StrategyInfo strategy)
        {
            // A null or empty ID marks a new strategy. For example, an object with StrategyId
            // unset gets a fresh GUID here, while a template from CreateDefaultStrategy keeps the
            // GUID it already has. The caller's object is changed in place, so it carries the ID
            // after the call as well as through the return value.
            if (string.IsNullOrEmpty(strategy.StrategyId))
            {
                strategy.StrategyId = Guid.NewGuid().ToString();
            }
            BacktestPersistService.GetService(this.StrategyPersistKey).AddStrategy(strategy);
            return strategy.StrategyId;
        }

        public override void Update(StrategyInfo strategy)
        {
            // Unlike Save, this assigns no ID, so the object's StrategyId, even if empty, goes to
            // the service unchanged.
            BacktestPersistService.GetService(this.StrategyPersistKey).UpdateStrategy(strategy);
        }
    }
}
