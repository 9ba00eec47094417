/*
 * Gives the simple explicit method its own trace-solve and asynchronous-solve closure types. Each
 * constructor passes its arguments unchanged to the Yakobi base, and the types add nothing else.
 */
using System;
using NumericalData.Systems;
using NumericalData.SolvationMethods.Async;

namespace NumericalData.SolvationMethods.Internal
{
    /// <summary>
    /// The simple explicit method's closures; they work as the Yakobi method's do.
    /// </summary>
    internal static class SimpleExplicitClosures
    {
        /// <summary>
        /// The Serializable attribute is not inherited, so each derived closure must carry it
        /// itself to stay serializable.
        /// </summary>
        [Serializable]
        internal sealed class SimpleTraceSolveClosure : YakobiHelpers.YakobiTraceSolveClosure
        {
            internal SimpleTraceSolveClosure(TraceableIterationMethod method, SLAE system, double accur, bool startIsZero)
                : base(method, system, accur, startIsZero)
            {
            }
        }

        [Serializable]
        internal sealed class SimpleAsyncSolveClosure : YakobiHelpers.YakobiAsyncSolveClosure
        {
            internal SimpleAsyncSolveClosure(IAsyncSolvable<DiagnosticsAnswer> asyncSolve)
                : base(asyncSolve)
            {
            }
        }
    }
}
