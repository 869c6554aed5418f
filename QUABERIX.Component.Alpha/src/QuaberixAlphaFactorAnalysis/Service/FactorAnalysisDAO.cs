/*
 * Builds in-memory sample data for factor analysis: the static constructor runs once, before the
 * class's static members are first used, and fills shared lists. It creates three history test
 * configurations, two favorite configurations and forty test result rows. They are held in
 * internal static fields that code in the assembly can read and change. Every value comes from the
 * clock, fixed text or Random.
 */
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;


namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service
{
    public class FactorAnalysisDAO
    {
        internal static List<FactorAnalysisTestModel> _caCheHistoryTest = null;
        internal static List<FactorAnalysisTestModel> _caCheFavoritesTest = null;
        /// <summary>
        /// Not assigned by the static constructor, so it holds null until other code sets it.
        /// </summary>
        internal static List<StyleFactorModel> _caCheStyleFactor;

        internal static List<TestResultModel> _cacheTestResult;
        static FactorAnalysisDAO()
        {
            _caCheHistoryTest = new List<FactorAnalysisTestModel>();

            for (var t = 0; t < 3; t++)
            {
                var item = new FactorAnalysisTestModel();
                item.RunTime = DateTime.Now;

                // Seeding with the loop index gives the same names on every run. Next(5,10)
                // returns 5 to 9, and PadLeft adds 'W' on the left up to that length, so a 7 turns
                // the four-character text into three W's followed by it.
                var rad = new Random(t);
                item.Name = "测试名称".PadLeft(rad.Next(5,10), 'W');
                item.Id = t.ToString();

                item.FactorID = "5001";

                // Only the third entry (t = 2) is flagged as a favorite.
                item.IsFavorites = t == 2 ? true : false;
                item.FactorSort = "0";
                // For t = 0 both dates come from the current time; for t = 1 the start is one
                // month and the end one year ahead.
                item.StartTime = DateTime.Now.AddMonths(t);
                item.EndTime = DateTime.Now.AddYears(t);
                item.StockPoolID = t.ToString();
                item.NewStockFilter = t.ToString();
                item.IsStFilter = true;
                item.IndustryCategory = t.ToString();
                item.Benchmark = "沪深300";
                item.HoldPositions = t.ToString();
                item.StockWeightType = t.ToString();
                item.EmptyHandle = t.ToString();
                item.OutliersHandle = t.ToString();
                item.NeutralHandle = t.ToString();

                _caCheHistoryTest.Add(item);
            }


            _caCheFavoritesTest = new List<FactorAnalysisTestModel>();

            // Seeds 0 and 1 repeat the history loop's, so these entries get the same names and Ids
            // as the first two history entries. IsFavorites is not set here.
            for (var t = 0; t < 2; t++)
            {
                var item = new FactorAnalysisTestModel();
                item.RunTime = DateTime.Now;

                var rad = new Random(t);
                item.Name = "测试名称".PadLeft(rad.Next(5, 10), 'W');
                item.Id = t.ToString();
                item.FactorID = "5001";
                item.FactorSort = "0";

                item.StartTime = DateTime.Now.AddMonths(t);
                item.EndTime = DateTime.Now.AddYears(t);
                item.StockPoolID = t.ToString();
                item.NewStockFilter = t.ToString();
                item.IsStFilter = true;
                item.IndustryCategory = t.ToString();
                item.Benchmark = "沪深300";
                item.HoldPositions = t.ToString();
                item.StockWeightType = t.ToString();
                item.EmptyHandle = t.ToString();
                item.OutliersHandle = t.ToString();
                item.NeutralHandle = t.ToString();

                _caCheFavoritesTest.Add(item);
            }

            _cacheTestResult = new List<TestResultModel>();
            // Unseeded, so result values differ from run to run.
            var rnd = new Random();
            for (var i = 0; i < 40; i++)
            {
                var item = new TestResultModel();
                item.DateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                // NextDouble lies in [0, 1), and rounding to two places gives 0.00 to 1.00; for
                // example, 0.996 becomes 1.
                item.YearRate = Math.Round(rnd.NextDouble(),2);
                item.Q5ForYear = Math.Round(rnd.NextDouble(), 2);
                item.Q5ForRate = Math.Round(rnd.NextDouble(), 2);
                item.Q5ForBack = Math.Round(rnd.NextDouble(), 2);

                item.Q4ForYear = Math.Round(rnd.NextDouble(), 2);
                item.Q4ForRate = Math.Round(rnd.NextDouble(), 2);
                item.Q4ForBack = Math.Round(rnd.NextDouble(), 2);

                item.Q3ForYear = Math.Round(rnd.NextDouble(), 2);
                item.Q3ForRate = Math.Round(rnd.NextDouble(), 2);
                item.Q3ForBack = Math.Round(rnd.NextDouble(), 2);

                item.Q2ForYear = Math.Round(rnd.NextDouble(), 2);
                item.Q2ForRate = Math.Round(rnd.NextDouble(), 2);
                item.Q2ForBack = Math.Round(rnd.NextDouble(), 2);

                item.Q1ForYear = Math.Round(rnd.NextDouble(), 2);
                item.Q1ForRate = Math.Round(rnd.NextDouble(), 2);
                item.Q1ForBack = Math.Round(rnd.NextDouble(), 2);

                item.MaxBack = Math.Round(rnd.NextDouble(), 2);
                item.IR = Math.Round(rnd.NextDouble(), 2);
                // Next() returns a non-negative int, stored as its decimal text.
                item.GroupSort = rnd.Next().ToString();
                _cacheTestResult.Add(item);
            }


        }

    }
}
