using System;
using System.Collections.Generic;
using System.Xml.Linq;
using QUABERIX.Engine.QFormula;

namespace QFormula
{
    /// <summary>公式解析库的入口。</summary>
    public class QFormulaApi
    {
        public FormulaCore GetFormulaCore()
        {
            return new FormulaCore();
        }
    }

    /// <summary>
    /// 公式解析主接口：InitFormula 读入公式设置文件（Index.xml）后才能创建编译器。各方法返回 0 为成功，
    /// 否则是错误码，GetErrorInfo 给出其说明。
    /// </summary>
    public class FormulaCore
    {
        internal const int ErrorConfig = 1;
        internal const int ErrorNotInitialized = 2;
        internal const int ErrorEmptyContent = 3;
        internal const int ErrorSyntax = 4;

        private bool _initialized;

        public int InitFormula(string configPath)
        {
            try
            {
                // 设置文件须是含公式列表的 XML；读不了或不是 XML 时初始化失败。
                XDocument.Load(configPath);
                _initialized = true;
                return 0;
            }
            catch (Exception)
            {
                _initialized = false;
                return ErrorConfig;
            }
        }

        public int CreateFormulaCompiler(FormulaCompiler compiler)
        {
            if (!_initialized || compiler == null)
            {
                return ErrorNotInitialized;
            }
            compiler.Core = this;
            return 0;
        }

        public string GetErrorInfo(int code)
        {
            return Describe(code);
        }

        internal static string Describe(int code)
        {
            switch (code)
            {
                case 0: return "成功";
                case ErrorConfig: return "公式设置文件无法读取";
                case ErrorNotInitialized: return "解析库未初始化";
                case ErrorEmptyContent: return "公式内容为空";
                case ErrorSyntax: return "公式语法错误";
                default: return "未知错误";
            }
        }

        public void Release()
        {
            _initialized = false;
        }
    }

    /// <summary>编译器所编的公式：名称与简介。</summary>
    public class FormulaIndex
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// 公式编译器：设好公式名、参数与内容后 TestFormula 在一段样本行情上试算公式，语法或名称有误时返回错误码，
    /// GetErrorInfo 给出出错之处。
    /// </summary>
    public class FormulaCompiler
    {
        private static readonly Dictionary<string, double[]> SampleData = new Dictionary<string, double[]>
        {
            { "OPEN", new double[] { 10, 10.5, 10.2, 10.8, 11 } },
            { "HIGH", new double[] { 10.6, 10.9, 10.7, 11.2, 11.3 } },
            { "LOW", new double[] { 9.8, 10.1, 10, 10.4, 10.7 } },
            { "CLOSE", new double[] { 10.4, 10.3, 10.6, 11, 11.1 } },
            { "VOLUMN", new double[] { 1000, 1200, 900, 1500, 1300 } },
            { "AMOUNT", new double[] { 10400, 12360, 9540, 16500, 14430 } },
            { "DATE", new double[] { 20240101, 20240102, 20240103, 20240104, 20240105 } },
            { "TIME", new double[] { 150000, 150000, 150000, 150000, 150000 } }
        };

        private readonly Dictionary<string, double> _params = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        private string _content;
        private string _errorInfo = string.Empty;

        internal FormulaCore Core { get; set; }

        public FormulaIndex Index { get; private set; }

        public void CreateFormulaIndex(string name, string description, FormulaIndex index)
        {
            Index = index ?? new FormulaIndex();
            Index.Name = name;
            Index.Description = description;
        }

        public void RemoveAllFormulaParam()
        {
            _params.Clear();
        }

        public void AddFormulaParam(string name, double defaultValue)
        {
            _params[name] = defaultValue;
        }

        public int SetFormulaContent(string content)
        {
            if (Core == null)
            {
                return FormulaCore.ErrorNotInitialized;
            }
            if (string.IsNullOrWhiteSpace(content))
            {
                _errorInfo = FormulaCore.Describe(FormulaCore.ErrorEmptyContent);
                return FormulaCore.ErrorEmptyContent;
            }
            _content = content;
            return 0;
        }

        public int TestFormula()
        {
            int code = Core == null ? FormulaCore.ErrorNotInitialized : _content == null ? FormulaCore.ErrorEmptyContent : 0;
            if (code != 0)
            {
                _errorInfo = FormulaCore.Describe(code);
                return code;
            }
            try
            {
                var outputs = new QFormulaEngine().Evaluate(_content, _params, SampleData);
                if (outputs.Count == 0)
                {
                    _errorInfo = FormulaCore.Describe(FormulaCore.ErrorEmptyContent);
                    return FormulaCore.ErrorEmptyContent;
                }
                _errorInfo = string.Empty;
                return 0;
            }
            catch (Exception ex)
            {
                _errorInfo = ex is FormatException ? ex.Message : FormulaCore.Describe(FormulaCore.ErrorSyntax);
                return FormulaCore.ErrorSyntax;
            }
        }

        public string GetErrorInfo()
        {
            return _errorInfo;
        }

        public void Release()
        {
            Core = null;
            _content = null;
            _params.Clear();
        }
    }
}
