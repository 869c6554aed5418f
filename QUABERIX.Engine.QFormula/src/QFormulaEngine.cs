using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace QUABERIX.Engine.QFormula
{
    /// <summary>公式用到的行情数据。</summary>
    [Flags]
    public enum QuoteDataType
    {
        None = 0,
        Date = 1,
        Time = 2,
        Open = 4,
        High = 8,
        Low = 16,
        Close = 32,
        Amount = 64,
        Volumn = 128
    }

    /// <summary>一个公式函数的说明。</summary>
    public class FormulaFunctionItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class FormulaFunction
    {
        public FormulaFunctionItem Item { get; set; }
    }

    /// <summary>一类公式函数。</summary>
    public class FormulaFunctionType
    {
        public FormulaFunctionType()
        {
            Functions = new List<FormulaFunction>();
        }

        public string Name { get; set; }
        public List<FormulaFunction> Functions { get; set; }
    }

    public class FormulaFunctionRoot
    {
        public FormulaFunctionRoot()
        {
            FunctionTypes = new List<FormulaFunctionType>();
        }

        public List<FormulaFunctionType> FunctionTypes { get; set; }
    }

    /// <summary>
    /// 指标公式引擎：公式是以分号分隔的语句，"名:表达式" 是输出，"名:=表达式" 是中间变量；
    /// 表达式里可用行情序列（CLOSE、HIGH、LOW、OPEN、VOL、AMOUNT、DATE、TIME 及其简写）、参数、
    /// 四则与比较运算、AND/OR 和 MA、EMA、SMA、REF、HHV、LLV、SUM、COUNT、STD、CROSS、IF、ABS、MAX、MIN 等函数。
    /// 按名称计算已登记的公式（内置 MA、KDJ、MACD、RSI，另可用 LoadFormulas 载入）。
    /// </summary>
    public class QFormulaEngine
    {
        private class Formula
        {
            public string Source;
            public Dictionary<string, double> Params = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        }

        private static readonly Dictionary<string, string> DataAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "C", "CLOSE" }, { "CLOSE", "CLOSE" }, { "H", "HIGH" }, { "HIGH", "HIGH" }, { "L", "LOW" }, { "LOW", "LOW" },
            { "O", "OPEN" }, { "OPEN", "OPEN" }, { "V", "VOLUMN" }, { "VOL", "VOLUMN" }, { "VOLUME", "VOLUMN" }, { "VOLUMN", "VOLUMN" },
            { "AMOUNT", "AMOUNT" }, { "DATE", "DATE" }, { "TIME", "TIME" }
        };

        private static readonly Dictionary<string, QuoteDataType> DataTypes = new Dictionary<string, QuoteDataType>(StringComparer.OrdinalIgnoreCase)
        {
            { "CLOSE", QuoteDataType.Close }, { "HIGH", QuoteDataType.High }, { "LOW", QuoteDataType.Low }, { "OPEN", QuoteDataType.Open },
            { "VOLUMN", QuoteDataType.Volumn }, { "AMOUNT", QuoteDataType.Amount }, { "DATE", QuoteDataType.Date }, { "TIME", QuoteDataType.Time }
        };

        private static readonly string[][] FunctionDocs =
        {
            new[] { "引用函数", "REF", "REF(X,N) N周期前的X" }, new[] { "引用函数", "HHV", "HHV(X,N) N周期内X的最高值" },
            new[] { "引用函数", "LLV", "LLV(X,N) N周期内X的最低值" }, new[] { "引用函数", "SUM", "SUM(X,N) N周期内X的和" },
            new[] { "引用函数", "COUNT", "COUNT(X,N) N周期内X成立的次数" }, new[] { "统计函数", "MA", "MA(X,N) X的N周期简单平均" },
            new[] { "统计函数", "EMA", "EMA(X,N) X的N周期指数平均" }, new[] { "统计函数", "SMA", "SMA(X,N,M) X的N周期移动平均，M为权重" },
            new[] { "统计函数", "STD", "STD(X,N) X的N周期标准差" }, new[] { "逻辑函数", "CROSS", "CROSS(A,B) A上穿B" },
            new[] { "逻辑函数", "IF", "IF(X,A,B) X成立取A，否则取B" }, new[] { "数学函数", "ABS", "ABS(X) 绝对值" },
            new[] { "数学函数", "MAX", "MAX(A,B) 较大值" }, new[] { "数学函数", "MIN", "MIN(A,B) 较小值" }
        };

        private readonly Dictionary<string, Formula> _formulas = new Dictionary<string, Formula>(StringComparer.OrdinalIgnoreCase);

        public QFormulaEngine()
        {
            LoadFormulas(
                "[MA]\n@param N=5\nMA:MA(CLOSE,N);\n" +
                "[KDJ]\n@param N=9\n@param M1=3\n@param M2=3\nRSV:=(CLOSE-LLV(LOW,N))/(HHV(HIGH,N)-LLV(LOW,N))*100;K:SMA(RSV,M1,1);D:SMA(K,M2,1);J:3*K-2*D;\n" +
                "[MACD]\n@param SHORT=12\n@param LONG=26\n@param MID=9\nDIF:EMA(CLOSE,SHORT)-EMA(CLOSE,LONG);DEA:EMA(DIF,MID);MACD:(DIF-DEA)*2;\n" +
                "[RSI]\n@param N=6\nLC:=REF(CLOSE,1);RSI:SMA(MAX(CLOSE-LC,0),N,1)/SMA(ABS(CLOSE-LC),N,1)*100;\n");
        }

        public IEnumerable<string> FormulaNames { get { return _formulas.Keys.ToList(); } }

        /// <summary>
        /// 载入公式：每个公式以 [名称] 开头，"@param 名=默认值" 一行一个参数，其余行是公式正文。同名的替换原有公式。
        /// </summary>
        public void LoadFormulas(string text)
        {
            Formula current = null;
            foreach (var raw in (text ?? string.Empty).Split('\n'))
            {
                var line = raw.Trim();
                var header = Regex.Match(line, @"^\[(.+)\]$");
                if (header.Success)
                {
                    current = new Formula();
                    _formulas[header.Groups[1].Value.Trim()] = current;
                    continue;
                }
                if (current == null || line.Length == 0) continue;
                var param = Regex.Match(line, @"^@param\s+(\w+)\s*=\s*([-+\d.]+)$", RegexOptions.IgnoreCase);
                if (param.Success)
                {
                    current.Params[param.Groups[1].Value] = double.Parse(param.Groups[2].Value, CultureInfo.InvariantCulture);
                }
                else
                {
                    current.Source += line + "\n";
                }
            }
        }

        /// <summary>公式的参数与默认值；没有该公式时为空。</summary>
        public Dictionary<string, double> GetParamByName(string name)
        {
            Formula formula;
            return name != null && _formulas.TryGetValue(name, out formula) ? new Dictionary<string, double>(formula.Params) : new Dictionary<string, double>();
        }

        /// <summary>公式正文用到的行情数据。</summary>
        public QuoteDataType GetDataTypeByName(string name)
        {
            Formula formula;
            if (name == null || !_formulas.TryGetValue(name, out formula)) return QuoteDataType.None;
            var type = QuoteDataType.None;
            foreach (Match m in Regex.Matches(formula.Source ?? string.Empty, @"[A-Za-z_]\w*"))
            {
                string data;
                if (DataAliases.TryGetValue(m.Value, out data) && !formula.Params.ContainsKey(m.Value)) type |= DataTypes[data];
            }
            return type;
        }

        public FormulaFunctionRoot GetFormulaFunctionRoot()
        {
            var root = new FormulaFunctionRoot();
            foreach (var group in FunctionDocs.GroupBy(d => d[0]))
            {
                var type = new FormulaFunctionType { Name = group.Key };
                type.Functions.AddRange(group.Select(d => new FormulaFunction { Item = new FormulaFunctionItem { Name = d[1], Description = d[2] } }));
                root.FunctionTypes.Add(type);
            }
            return root;
        }

        /// <summary>
        /// 按名称计算公式：参数缺省取默认值，数据按名称（不分大小写）给出。返回各输出序列；
        /// 没有该公式或公式有误时返回 null。
        /// </summary>
        public Dictionary<string, double[]> CalcFormula(string name, Dictionary<string, double> parameters, Dictionary<string, double[]> data)
        {
            Formula formula;
            if (name == null || !_formulas.TryGetValue(name, out formula)) return null;
            try
            {
                return Evaluate(formula.Source, MergeParams(formula.Params, parameters), data);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>计算一段公式正文。</summary>
        public Dictionary<string, double[]> Evaluate(string source, Dictionary<string, double> parameters, Dictionary<string, double[]> data)
        {
            var series = new Dictionary<string, double[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in data ?? new Dictionary<string, double[]>())
            {
                string alias;
                series[DataAliases.TryGetValue(pair.Key, out alias) ? alias : pair.Key] = pair.Value ?? new double[0];
            }
            int length = series.Count == 0 ? 1 : series.Values.Max(v => v.Length);
            var scope = new Scope { Length = length, Series = series, Params = new Dictionary<string, double>(parameters ?? new Dictionary<string, double>(), StringComparer.OrdinalIgnoreCase) };
            var outputs = new Dictionary<string, double[]>();
            int index = 0;
            foreach (var statement in (source ?? string.Empty).Split(';').Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                var m = Regex.Match(statement, @"^([A-Za-z_\u4e00-\u9fa5][\w\u4e00-\u9fa5]*)\s*(:=|:)(.*)$", RegexOptions.Singleline);
                string target = m.Success ? m.Groups[1].Value : "NONAME" + index;
                var parser = new Parser(m.Success ? m.Groups[3].Value : statement, scope);
                var value = parser.ParseAll();
                scope.Variables[target] = value;
                if (!m.Success || m.Groups[2].Value == ":") outputs[target] = value;
                index++;
            }
            return outputs;
        }

        private static Dictionary<string, double> MergeParams(Dictionary<string, double> defaults, Dictionary<string, double> given)
        {
            var merged = new Dictionary<string, double>(defaults, StringComparer.OrdinalIgnoreCase);
            foreach (var pair in given ?? new Dictionary<string, double>()) merged[pair.Key] = pair.Value;
            return merged;
        }

        private class Scope
        {
            public int Length;
            public Dictionary<string, double[]> Series;
            public Dictionary<string, double> Params;
            public Dictionary<string, double[]> Variables = new Dictionary<string, double[]>(StringComparer.OrdinalIgnoreCase);

            public double[] Const(double value)
            {
                return Enumerable.Repeat(value, Length).ToArray();
            }

            public double[] Lookup(string name)
            {
                double[] value;
                double param;
                string alias;
                if (Variables.TryGetValue(name, out value)) return value;
                if (Params.TryGetValue(name, out param)) return Const(param);
                if (Series.TryGetValue(DataAliases.TryGetValue(name, out alias) ? alias : name, out value)) return Pad(value);
                throw new FormatException("未知的名称：" + name);
            }

            private double[] Pad(double[] value)
            {
                if (value.Length == Length) return value;
                var padded = Enumerable.Repeat(double.NaN, Length - value.Length).Concat(value).ToArray();
                return padded;
            }
        }

        private class Parser
        {
            private readonly List<string> _tokens;
            private readonly Scope _scope;
            private int _pos;

            public Parser(string text, Scope scope)
            {
                _scope = scope;
                _tokens = Regex.Matches(text, @"\d+\.?\d*|\.\d+|[A-Za-z_\u4e00-\u9fa5][\w\u4e00-\u9fa5]*|<=|>=|<>|!=|&&|\|\||\S")
                    .Cast<Match>().Select(t => t.Value).ToList();
            }

            public double[] ParseAll()
            {
                var value = ParseOr();
                if (_pos != _tokens.Count) throw new FormatException("无法识别：" + _tokens[_pos]);
                return value;
            }

            private string Peek { get { return _pos < _tokens.Count ? _tokens[_pos] : null; } }

            private bool Accept(params string[] tokens)
            {
                if (Peek == null || !tokens.Any(t => string.Equals(t, Peek, StringComparison.OrdinalIgnoreCase))) return false;
                _pos++;
                return true;
            }

            private void Expect(string token)
            {
                if (!Accept(token)) throw new FormatException("缺少 " + token);
            }

            private double[] ParseOr()
            {
                var left = ParseAnd();
                while (Peek != null && (Accept("OR") || Accept("||"))) left = Zip(left, ParseAnd(), (a, b) => Bool(Truth(a) || Truth(b)));
                return left;
            }

            private double[] ParseAnd()
            {
                var left = ParseCompare();
                while (Peek != null && (Accept("AND") || Accept("&&"))) left = Zip(left, ParseCompare(), (a, b) => Bool(Truth(a) && Truth(b)));
                return left;
            }

            private double[] ParseCompare()
            {
                var left = ParseAdd();
                while (true)
                {
                    var op = Peek;
                    if (op == ">") { _pos++; left = Zip(left, ParseAdd(), (a, b) => Bool(a > b)); }
                    else if (op == "<") { _pos++; left = Zip(left, ParseAdd(), (a, b) => Bool(a < b)); }
                    else if (op == ">=") { _pos++; left = Zip(left, ParseAdd(), (a, b) => Bool(a >= b)); }
                    else if (op == "<=") { _pos++; left = Zip(left, ParseAdd(), (a, b) => Bool(a <= b)); }
                    else if (op == "=") { _pos++; left = Zip(left, ParseAdd(), (a, b) => Bool(a == b)); }
                    else if (op == "<>" || op == "!=") { _pos++; left = Zip(left, ParseAdd(), (a, b) => Bool(a != b)); }
                    else return left;
                }
            }

            private double[] ParseAdd()
            {
                var left = ParseMul();
                while (true)
                {
                    if (Accept("+")) left = Zip(left, ParseMul(), (a, b) => a + b);
                    else if (Accept("-")) left = Zip(left, ParseMul(), (a, b) => a - b);
                    else return left;
                }
            }

            private double[] ParseMul()
            {
                var left = ParseUnary();
                while (true)
                {
                    if (Accept("*")) left = Zip(left, ParseUnary(), (a, b) => a * b);
                    else if (Accept("/")) left = Zip(left, ParseUnary(), (a, b) => b == 0 ? double.NaN : a / b);
                    else return left;
                }
            }

            private double[] ParseUnary()
            {
                if (Accept("-")) return ParseUnary().Select(v => -v).ToArray();
                if (Accept("+")) return ParseUnary();
                return ParsePrimary();
            }

            private double[] ParsePrimary()
            {
                var token = Peek;
                if (token == null) throw new FormatException("公式不完整");
                _pos++;
                if (token == "(")
                {
                    var inner = ParseOr();
                    Expect(")");
                    return inner;
                }
                double number;
                if (char.IsDigit(token[0]) || token[0] == '.')
                {
                    number = double.Parse(token, CultureInfo.InvariantCulture);
                    return _scope.Const(number);
                }
                if (Accept("("))
                {
                    var args = new List<double[]>();
                    if (!Accept(")"))
                    {
                        do { args.Add(ParseOr()); } while (Accept(","));
                        Expect(")");
                    }
                    return Functions.Call(token.ToUpperInvariant(), args);
                }
                return _scope.Lookup(token);
            }

            private static bool Truth(double value)
            {
                return !double.IsNaN(value) && value != 0;
            }

            private static double Bool(bool value)
            {
                return value ? 1 : 0;
            }

            private static double[] Zip(double[] a, double[] b, Func<double, double, double> op)
            {
                var result = new double[a.Length];
                for (int i = 0; i < a.Length; i++) result[i] = op(a[i], b[i]);
                return result;
            }
        }

        /// <summary>公式函数，按序列逐点计算；数据不足的点为 NaN。</summary>
        private static class Functions
        {
            public static double[] Call(string name, List<double[]> args)
            {
                switch (name)
                {
                    case "MA": return Window(Arg(args, 0), Period(args, 1), w => w.Average());
                    case "SUM": return Window(Arg(args, 0), Period(args, 1), w => w.Sum());
                    case "HHV": return Window(Arg(args, 0), Period(args, 1), w => w.Max());
                    case "LLV": return Window(Arg(args, 0), Period(args, 1), w => w.Min());
                    case "COUNT": return Window(Arg(args, 0), Period(args, 1), w => w.Count(v => v != 0));
                    case "STD": return Window(Arg(args, 0), Period(args, 1), w => { var avg = w.Average(); return w.Count() < 2 ? 0 : Math.Sqrt(w.Sum(v => (v - avg) * (v - avg)) / (w.Count() - 1)); });
                    case "EMA": return Smooth(Arg(args, 0), 2.0 / (Period(args, 1) + 1));
                    case "SMA": return Smooth(Arg(args, 0), Arg(args, 2)[0] / Period(args, 1));
                    case "REF":
                        {
                            var x = Arg(args, 0);
                            int n = Period(args, 1, 0);
                            return x.Select((v, i) => i - n >= 0 ? x[i - n] : double.NaN).ToArray();
                        }
                    case "CROSS":
                        {
                            var a = Arg(args, 0);
                            var b = Arg(args, 1);
                            return a.Select((v, i) => i > 0 && a[i - 1] < b[i - 1] && a[i] > b[i] ? 1d : 0d).ToArray();
                        }
                    case "IF":
                        {
                            var c = Arg(args, 0);
                            var a = Arg(args, 1);
                            var b = Arg(args, 2);
                            return c.Select((v, i) => !double.IsNaN(v) && v != 0 ? a[i] : b[i]).ToArray();
                        }
                    case "ABS": return Arg(args, 0).Select(Math.Abs).ToArray();
                    case "MAX": return Arg(args, 0).Select((v, i) => Math.Max(v, Arg(args, 1)[i])).ToArray();
                    case "MIN": return Arg(args, 0).Select((v, i) => Math.Min(v, Arg(args, 1)[i])).ToArray();
                    default: throw new FormatException("未知的函数：" + name);
                }
            }

            private static double[] Arg(List<double[]> args, int index)
            {
                if (index >= args.Count) throw new FormatException("函数参数不足");
                return args[index];
            }

            private static int Period(List<double[]> args, int index, int min = 1)
            {
                var value = Arg(args, index).LastOrDefault(v => !double.IsNaN(v));
                return Math.Max(min, (int)value);
            }

            private static double[] Window(double[] x, int n, Func<IEnumerable<double>, double> op)
            {
                var result = new double[x.Length];
                for (int i = 0; i < x.Length; i++)
                {
                    var window = i + 1 >= n ? x.Skip(i + 1 - n).Take(n).ToList() : null;
                    result[i] = window == null || window.Any(double.IsNaN) ? double.NaN : op(window);
                }
                return result;
            }

            /// <summary>Y = α·X + (1-α)·Y'，从第一个有值的点起算。</summary>
            private static double[] Smooth(double[] x, double alpha)
            {
                var result = new double[x.Length];
                double prev = double.NaN;
                for (int i = 0; i < x.Length; i++)
                {
                    if (double.IsNaN(x[i])) { result[i] = prev; continue; }
                    prev = double.IsNaN(prev) ? x[i] : alpha * x[i] + (1 - alpha) * prev;
                    result[i] = prev;
                }
                return result;
            }
        }
    }
}
