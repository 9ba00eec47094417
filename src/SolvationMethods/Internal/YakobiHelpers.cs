using System;
using System.Collections.Generic;

namespace NumericalData.SolvationMethods.Internal
{
    internal static class YakobiHelpers
    {
        internal static List<Tuple<int, int>> SortByColumn(List<Tuple<int, int>> distributionList)
        {
            // The input list is copied so the caller's order is left unchanged.
            List<Tuple<int, int>> newList = new List<Tuple<int, int>>(distributionList);

            // List.Sort is not stable, so pairs with equal columns may come out in any order.
            newList.Sort((x, y) => x.Item2.CompareTo(y.Item2));

            return newList;
        }
    }
}
