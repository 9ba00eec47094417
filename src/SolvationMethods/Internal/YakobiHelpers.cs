/*
 * Helpers for an iteration solver that build F# function and sequence values out of C# classes. A
 * distribution list pairs each row with a pivot column. SortByColumn orders those pairs by column,
 * and MaxAvailableColumnIndexFunc picks a row's column from those still free. RowScaleSequence
 * turns each pair into the row divided by its pivot and divides the same entry of bUpd.
 * TargetMatchPredicate finds a row's pair. The two closure classes hold fixed arguments so the
 * trace solve and the async solve can be passed around as F# functions, with the async one taking
 * its arguments one at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using NumericalData.Systems;
using NumericalData.SolvationMethods.Async;

namespace NumericalData.SolvationMethods.Internal
{
    internal static class YakobiHelpers
    {
        internal static List<Tuple<int, int>> SortByColumn(List<Tuple<int, int>> distributionList)
        {
            // The sort works on a copy, so the caller's list keeps its order. Pairs with equal
            // columns can come out in any order, because List.Sort is not stable.
            List<Tuple<int, int>> newList = new List<Tuple<int, int>>(distributionList);

            newList.Sort((x, y) => x.Item2.CompareTo(y.Item2));

            return newList;
        }

        /// <summary>
        /// Picks, among the free columns, the one whose absolute element in the row is largest;
        /// of equal elements the first free column wins.
        /// </summary>
        [Serializable]
        internal sealed class MaxAvailableColumnIndexFunc : OptimizedClosures.FSharpFunc<Vector, List<int>, List<Tuple<int, int>>, int>
        {
            public MaxAvailableColumnIndexFunc()
            {
            }

            public override int Invoke(Vector row, List<int> freeColumns, List<Tuple<int, int>> distributionList)
            {
                // Starts from the first free column, so an empty list throws. Example: row [1, −5,
                // 5] with free columns [2, 1] returns 2, because |−5| is not greater than |5|.
                int maxIndex = freeColumns[0];
                foreach (int column in freeColumns)
                    if (Math.Abs(row[column]) > Math.Abs(row[maxIndex]))
                        maxIndex = column;
                return maxIndex;
            }
        }

        /// <summary>
        /// One row for each (row, pivot column) pair, in list order: the row divided by its pivot,
        /// with 0 in the pivot column. Yielding it divides bUpd's element of that row by the pivot.
        /// </summary>
        [Serializable]
        internal sealed class RowScaleSequence : ForLoopSequence<Tuple<int, int>, double[]>
        {
            public SquareMatrix matrix;
            public List<Tuple<int, int>> distributionList;
            public Vector bUpd;
            /// <summary>
            /// Holds the last pair handed to Yield.
            /// </summary>
            public Tuple<int, int> pair;

            public RowScaleSequence(SquareMatrix matrix, List<Tuple<int, int>> distributionList, Vector bUpd, IEnumerator<Tuple<int, int>> @enum, Tuple<int, int> pair, int pc, double[] current)
                : base(@enum, pc, current)
            {
                this.matrix = matrix;
                this.distributionList = distributionList;
                this.bUpd = bUpd;
                this.pair = pair;
            }

            protected override IEnumerable<Tuple<int, int>> Source()
            {
                return this.distributionList;
            }

            /// <summary>
            /// Example: row [2, 4, 6] paired with column 1 has a pivot of 4 and yields [0.5, 0,
            /// 1.5], and a bUpd entry of 8 becomes 2. A zero pivot gives infinities or NaN rather
            /// than an exception.
            /// </summary>
            protected override double[] Yield(Tuple<int, int> loopItem)
            {
                this.pair = loopItem;
                Vector row = this.matrix.GetRowVector(loopItem.Item1);
                double pivot = row[loopItem.Item2];
                double[] scaled = new double[row.Length];
                for (int k = 0; k < row.Length; k++)
                    scaled[k] = k == loopItem.Item2 ? 0d : row[k] / pivot;
                // bUpd is shared and changed in place, so every full pass over the sequence
                // divides its entries again.
                this.bUpd[loopItem.Item1] = this.bUpd[loopItem.Item1] / pivot;
                return scaled;
            }

            public override IEnumerator<double[]> GetFreshEnumerator()
            {
                // The new instance shares matrix, distributionList and bUpd with this one.
                return new RowScaleSequence(this.matrix, this.distributionList, this.bUpd, null, null, 0, null);
            }
        }

        /// <summary>
        /// True for the pair whose row index is the target.
        /// </summary>
        [Serializable]
        internal sealed class TargetMatchPredicate : FSharpFunc<Tuple<int, int>, bool>
        {
            public int target;

            public TargetMatchPredicate(int target)
            {
                this.target = target;
            }

            /// <summary>
            /// Only the row index is compared; the pair's column plays no part.
            /// </summary>
            public override bool Invoke(Tuple<int, int> pair)
            {
                return pair.Item1 == this.target;
            }
        }

        /// <summary>
        /// Holds the system, accuracy and start choice; the iteration limit is the input.
        /// </summary>
        [Serializable]
        internal class YakobiTraceSolveClosure : FSharpFunc<int, DiagnosticsAnswer>
        {
            public TraceableIterationMethod method;
            public SLAE system;
            public double accur;
            public bool startIsZero;

            internal YakobiTraceSolveClosure(TraceableIterationMethod method, SLAE system, double accur, bool startIsZero)
            {
                this.method = method;
                this.system = system;
                this.accur = accur;
                this.startIsZero = startIsZero;
            }

            /// <summary>
            /// The system, accuracy and start choice are fixed when the closure is built, so each
            /// call differs only in maxIterations.
            /// </summary>
            public override DiagnosticsAnswer Invoke(int maxIterations)
            {
                return this.method.TraceSolve(this.system, this.accur, this.startIsZero, maxIterations);
            }
        }

        /// <summary>
        /// The interface's AsyncSolve, curried: each of the seven arguments is applied in turn.
        /// </summary>
        [Serializable]
        internal class YakobiAsyncSolveClosure : FSharpFunc<SLAE, FSharpFunc<double, FSharpFunc<bool, FSharpFunc<int, FSharpFunc<Action<DiagnosticsAnswer>, FSharpFunc<Action<Exception>, FSharpFunc<Action<OperationCanceledException>, System.Threading.CancellationTokenSource>>>>>>>
        {
            public IAsyncSolvable<DiagnosticsAnswer> asyncSolve;

            internal YakobiAsyncSolveClosure(IAsyncSolvable<DiagnosticsAnswer> asyncSolve)
            {
                this.asyncSolve = asyncSolve;
            }

            /// <summary>
            /// Applying system returns a function that takes accuracy, start choice, limit, success
            /// and fail, which FuncConvert curries. That in turn returns a function for the cancel
            /// callback, and AsyncSolve runs only once that last argument is applied.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<bool, FSharpFunc<int, FSharpFunc<Action<DiagnosticsAnswer>, FSharpFunc<Action<Exception>, FSharpFunc<Action<OperationCanceledException>, System.Threading.CancellationTokenSource>>>>>> Invoke(SLAE system)
            {
                return FuncConvert.FromFunc<double, bool, int, Action<DiagnosticsAnswer>, Action<Exception>, FSharpFunc<Action<OperationCanceledException>, System.Threading.CancellationTokenSource>>(
                    (accur, startIsZero, maxIterations, asyncSuccess, asyncFail) => FuncConvert.FromFunc<Action<OperationCanceledException>, System.Threading.CancellationTokenSource>(
                        asyncCancel => this.asyncSolve.AsyncSolve(system, accur, startIsZero, maxIterations, asyncSuccess, asyncFail, asyncCancel)));
            }
        }
    }
}
