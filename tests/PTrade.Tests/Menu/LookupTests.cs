using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PTrade.Tests.Menu
{
    // Screens asked for by name: the shell, the menu pages and the parent screens ask the container
    // for each plug-in by its contract name. Every name that the built code asks for has exactly
    // one export, or the README names it among the contracts that no part exports, with why.
    public class LookupTests
    {
        [Fact]
        public void EveryContractAskedForByNameHasOneExportOrIsNamedInTheReadme()
        {
            var unexported = ReadmeNames("Contracts asked for that no part exports");
            Assert.Contains("TradePluginV2", Exports.AskedFor.Keys);
            foreach (var asked in Exports.AskedFor)
            {
                var callers = asked.Key + " (asked by " + string.Join(", ", asked.Value) + ")";
                if (Exports.ByContract.TryGetValue(asked.Key, out var classes))
                {
                    Assert.True(classes.Count == 1, callers + " is exported by " + string.Join(", ", classes));
                }
                else
                {
                    Assert.True(unexported.Contains(asked.Key), callers + " is exported by no part and not named in the README");
                }
            }
            // The README's list stays true: each name it holds is asked for and exported by nothing.
            Assert.All(unexported, n => Assert.True(Exports.AskedFor.ContainsKey(n) && !Exports.Has(n), n + " is named in the README but is exported or asked for by nothing"));
        }

        // The names in backquotes under the README's heading that holds the title.
        private static string[] ReadmeNames(string title)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "PTrade.sln"))) dir = dir.Parent;
            var text = File.ReadAllText(Path.Combine(dir.FullName, "README.md"));
            var start = text.IndexOf("### " + title, StringComparison.Ordinal);
            Assert.True(start >= 0, title);
            var end = text.IndexOf("\n#", start + 4, StringComparison.Ordinal);
            var section = end < 0 ? text.Substring(start) : text.Substring(start, end - start);
            return Regex.Matches(section, "`([^`]+)`").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }
    }
}
