using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PTrade.Tests.Menu
{
    // Screens asked for by name: the shell, the menu pages and the parent screens ask the container
    // for each plug-in by its contract name. Every name that the built code asks for has exactly
    // one export, which the container can make and hand on as the caller takes it, or the README
    // names it among the contracts that no part exports, with why.
    public class LookupTests
    {
        [Fact]
        public void EveryContractAskedForByNameHasOneExportOrIsNamedInTheReadme()
        {
            var unexported = ReadmeNames("Contracts asked for that no part exports");
            Assert.Contains("TradePluginV2", Exports.AskedFor.Keys);
            // The grab-trade screen's query tabs and groups are asked for by name.
            Assert.Contains("Bribebex.PTrade.Stock.Advance.ViewModels.GrabTradeViewModel", Exports.AskedFor["QueryMarginCapitalViewModel"]);
            foreach (var asked in Exports.AskedFor)
            {
                var callers = asked.Key + " (asked by " + string.Join(", ", asked.Value) + ")";
                if (Exports.ByContract.TryGetValue(asked.Key, out var classes))
                {
                    Assert.True(classes.Count == 1, callers + " is exported by " + string.Join(", ", classes));
                    Exports.TakenAs.TryGetValue(asked.Key, out var types);
                    Assert.All(types ?? new HashSet<string>(), t => Assert.True(Exports.MakesAs(classes[0], t), callers + ": the container cannot make " + classes[0] + " as " + t));
                }
                else
                {
                    Assert.True(unexported.Contains(asked.Key), callers + " is exported by no part and not named in the README");
                }
            }
            // The README's list stays true: each name it holds is asked for and exported by nothing.
            Assert.All(unexported, n => Assert.True(Exports.AskedFor.ContainsKey(n) && !Exports.Has(n), n + " is named in the README but is exported or asked for by nothing"));
        }

        // The new strategy mall asks the container for each of its tabs under one name, and for its
        // query group: each lookup makes a new panel (a shared one would hold the last tab's title and
        // flag, and a shared group would gather the tabs of every mall opened).
        [Fact]
        public void TheNewStrategyMallsTabsAndQueryGroupAreMadeAtEachLookup()
        {
            foreach (var contract in new[] { "queryPanel", "queryGroupPanel" })
            {
                Assert.Contains("Bribebex.PTrade.Quantization.ViewModels.NewStrategyMallMainViewModel", Exports.AskedFor[contract]);
                Assert.Contains(Assert.Single(Exports.ByContract[contract]), Exports.NonShared);
            }
        }

        // Asked for with no name, the bootstrapper takes the type's own contract, and failing an
        // export creates the type itself: each such type is exported as itself, or is a class that
        // can be made. The event aggregator is composed at start, and the login view is the one that
        // the Boot setting names.
        [Fact]
        public void EveryTypeAskedForWithoutANameIsMade()
        {
            Assert.Contains("Bribebex.TradeApi.IGlobal", Exports.AskedByType.Keys);
            foreach (var asked in Exports.AskedByType.Where(a => a.Key != "Bribebex.WPF.Core.IEventAggregator" && a.Key != "Bribebex.WPF.Core.IBoot"))
            {
                var made = Exports.ByContract.TryGetValue(asked.Key, out var classes) ? classes.All(c => Exports.MakesAs(c, asked.Key)) : Exports.MakesAs(asked.Key, asked.Key);
                Assert.True(made, asked.Key + " (asked by " + string.Join(", ", asked.Value) + ") is neither exported nor a class the container can make");
            }
        }

        // The names in backquotes under the README's heading that holds the title.
        private static string[] ReadmeNames(string title)
        {
            var text = File.ReadAllText(Path.Combine(Root(), "README.md"));
            var start = text.IndexOf("### " + title, StringComparison.Ordinal);
            Assert.True(start >= 0, title);
            var end = text.IndexOf("\n#", start + 4, StringComparison.Ordinal);
            var section = end < 0 ? text.Substring(start) : text.Substring(start, end - start);
            return Regex.Matches(section, "`([^`]+)`").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        // The checkout's root, above the test's folder.
        private static string Root()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "PTrade.sln"))) dir = dir.Parent;
            return dir.FullName;
        }
    }
}
