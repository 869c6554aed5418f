// Stand-in for the trading counter (see T2Counter.cs): the functions that the settings window's pages
// send. The capital-ratio page (017 CapitalRatioSettingViewModel) reads the shares of an account's funds
// that its Shanghai and Shenzhen nodes hold (362707) and checks and keeps the two rates it saves (362708),
// through PTradeApi, to which UFTApi hands both. The rates are percents, kept per fund account (half and
// half until one is saved); the names of the two nodes are those the page looks for.
using System.Collections.Generic;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The two nodes of an account's capital ratio, in the order of the save's node_id1 and node_id2.</summary>
        private static readonly (int Id, string Name)[] CapitalNodes = { (1, "沪市账户"), (2, "深市账户") };

        /// <summary>The rates of the two capital nodes, by fund account.</summary>
        private readonly Dictionary<string, double[]> capitalRatios = new Dictionary<string, double[]>();

        private void AddSettingsFunctions()
        {
            functions[362707] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var rates = CapitalRatio(account);
                var rows = new List<T2Row>();
                for (int i = 0; i < CapitalNodes.Length; i++)
                {
                    rows.Add(new T2Row { { "fund_account", account.FundAccount }, { "exchange_type", CapitalNodes[i].Name }, { "node_id", CapitalNodes[i].Id }, { "rate", rates[i] } });
                }
                return rows;
            };
            // The save names both nodes and their rates: each a percent, the two making the whole funds.
            functions[362708] = r =>
            {
                var account = Account(r.Str("fund_account"));
                if (r.Int("node_id1") != CapitalNodes[0].Id || r.Int("node_id2") != CapitalNodes[1].Id)
                    throw new T2Refusal(ErrorNoAccount, $"The capital nodes {r.Str("node_id1")} and {r.Str("node_id2")} are not those of account {account.FundAccount}.");
                double first = r.Number("rate1"), second = r.Number("rate2");
                if (first < 0 || second < 0 || first > 100 || second > 100 || System.Math.Abs(first + second - 100) > 1e-6)
                    throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"The rates {first} and {second} are no percents of the whole funds.");
                capitalRatios[account.FundAccount] = new[] { first, second };
                return new[] { new T2Row { { "fund_account", account.FundAccount } } };
            };
        }

        private double[] CapitalRatio(T2Account account) =>
            capitalRatios.TryGetValue(account.FundAccount, out var rates) ? rates : new[] { 50d, 50d };
    }
}
