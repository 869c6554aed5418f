/*
 * Holds six values for an auto-trade grid row, each stored through the inherited GetValue/SetValue
 * pair keyed by a lambda naming the property.
 */
using SELLAFEN.Common;
using System;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class AutoTradeDataGrid : Region
    {
        public string BuildOrClose { get { return GetValue(() => BuildOrClose); } set { SetValue(() => BuildOrClose, value); } }
        /// <summary>
        /// After storing, the setter reads SolutionsBasis back through GetValue and writes it to
        /// the console on every assignment.
        /// </summary>
        public double SolutionsBasis { get { return GetValue(() => SolutionsBasis); } set { SetValue(() => SolutionsBasis, value); Console.WriteLine(SolutionsBasis.ToString()); } }
        public double SolutionsCombinationBasis { get { return GetValue(() => SolutionsCombinationBasis); } set { SetValue(() => SolutionsCombinationBasis, value); } }
        public int SolutionsDealNumber { get { return GetValue(() => SolutionsDealNumber); } set { SetValue(() => SolutionsDealNumber, value); } }
        public int SolutionsTargetNumber { get { return GetValue(() => SolutionsTargetNumber); } set { SetValue(() => SolutionsTargetNumber, value); } }
        public int SolutionsMultiple { get { return GetValue(() => SolutionsMultiple); } set { SetValue(() => SolutionsMultiple, value); } }


    }
}
