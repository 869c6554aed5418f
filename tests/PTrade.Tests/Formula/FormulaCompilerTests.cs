using System.Collections.Generic;
using System.IO;
using System.Text;
using QFormula;
using QFormulaTool;
using Xunit;

namespace PTrade.Tests.Formula
{
    // The formula tool's compile check: the index written as FormulaTool writes it, read by the parsing
    // library of 020, whose compiler tries each formula with its params.
    public class FormulaCompilerTests
    {
        private static FormulaCore InitializedCore()
        {
            var root = new FormulaIndexRoot
            {
                Index = new Index
                {
                    Items = new List<IndexItem>
                    {
                        new IndexItem { Name = "MA", Description = "均线", Content = "MA:MA(CLOSE,N);", Params = new List<Param> { new Param { Name = "N", Default = 5 } } }
                    }
                }
            };
            string file = Path.GetTempFileName() + ".xml";
            File.WriteAllText(file, XmlSerializerHelper.Serialize(root), Encoding.UTF8);
            var core = new QFormulaApi().GetFormulaCore();
            Assert.Equal(0, core.InitFormula(file));
            Assert.Equal("MA", XmlSerializerHelper.Deserialize<FormulaIndexRoot>(File.ReadAllText(file)).Index.Items[0].Name);
            return core;
        }

        private static FormulaCompiler Compiler(FormulaCore core, params Param[] parameters)
        {
            var compiler = new FormulaCompiler();
            Assert.Equal(0, core.CreateFormulaCompiler(compiler));
            compiler.CreateFormulaIndex("TEST", "试算", new FormulaIndex());
            compiler.RemoveAllFormulaParam();
            foreach (var param in parameters)
            {
                compiler.AddFormulaParam(param.Name, param.Default);
            }
            return compiler;
        }

        [Fact]
        public void FormulaWithItsParamsPassesTheCheck()
        {
            var compiler = Compiler(InitializedCore(),
                new Param { Name = "SHORT", Default = 12 }, new Param { Name = "LONG", Default = 26 });

            Assert.Equal(0, compiler.SetFormulaContent("DIF:EMA(C,SHORT)-EMA(C,LONG);UP:CROSS(DIF,0) AND VOL>REF(VOL,1);"));
            Assert.Equal(0, compiler.TestFormula());
            Assert.Equal(string.Empty, compiler.GetErrorInfo());
        }

        [Fact]
        public void BadFormulasAndSettingsAreRefused()
        {
            var core = InitializedCore();

            var unknownFunction = Compiler(core);
            Assert.Equal(0, unknownFunction.SetFormulaContent("X:NOSUCH(C,3);"));
            Assert.NotEqual(0, unknownFunction.TestFormula());
            Assert.Contains("NOSUCH", unknownFunction.GetErrorInfo());

            var paramRemoved = Compiler(core);
            paramRemoved.SetFormulaContent("M:MA(C,N);");
            Assert.NotEqual(0, paramRemoved.TestFormula());
            Assert.Contains("N", paramRemoved.GetErrorInfo());

            var unclosed = Compiler(core);
            unclosed.SetFormulaContent("M:MA(C,5;");
            Assert.NotEqual(0, unclosed.TestFormula());

            int empty = Compiler(core).SetFormulaContent("  ");
            Assert.NotEqual(0, empty);
            Assert.Equal("公式内容为空", core.GetErrorInfo(empty));

            string notXml = Path.GetTempFileName();
            File.WriteAllText(notXml, "MA:MA(C,5);");
            var badCore = new QFormulaApi().GetFormulaCore();
            Assert.NotEqual(0, badCore.InitFormula(notXml));
            Assert.NotEqual(0, badCore.CreateFormulaCompiler(new FormulaCompiler()));
            Assert.Null(XmlSerializerHelper.Deserialize<FormulaIndexRoot>("MA:MA(C,5);"));
        }
    }
}
