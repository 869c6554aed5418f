using System;
using System.IO;

namespace SELLAFEN.DataCenter
{
    /// <summary>The data center shared by all SELLAFEN modules: orders and positions, order withdrawal, timed actions and the settings folder.</summary>
    public static class SELLAFENContext
    {
        public static EntrustData EntrustData { get; } = new EntrustData();

        public static WithdrawManager WithdrawManager { get; } = new WithdrawManager(EntrustData);

        public static ActionTimer Timer { get; } = new ActionTimer();

        public static DataCenterConfig Config { get; } = new DataCenterConfig();
    }

    /// <summary>Where the data center keeps its files.</summary>
    public class DataCenterConfig
    {
        public DataCenterConfig()
        {
            InitialPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "SELLAFEN");
        }

        public string InitialPath { get; set; }
    }

    /// <summary>Who placed an order: the account and the module's model, strategy and trigger.</summary>
    public class TriggerInfos
    {
        public TriggerInfos()
        {
        }

        public TriggerInfos(Account account)
        {
            Account = account;
        }

        public Account Account { get; set; }

        public string ModelId { get; set; }

        public string StrategyID { get; set; }

        public string TriggerId { get; set; }

        public string TriggerInfo { get; set; }
    }
}
