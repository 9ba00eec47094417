/*
 * Solves a linear system by the explicit step x ← x + τ(b − A·x), where the step τ changes from
 * one pass to the next. Iterate sets the first τ to the reciprocal of the matrix's FrobeniusRate
 * and builds the identity and the start vector. It then hands off to a loop that grows or shrinks
 * τ by comparing each residual with the one before it. The async members wrap TraceSolve so a
 * caller can run the solve in the background with success, fail and cancel callbacks.
 */
using NumericalData.Systems;
using NumericalData.Attributes;
using NumericalData.Exceptions;
using System;
using NumericalData.SolvationMethods.Async;
using System.Linq;

namespace NumericalData.SolvationMethods
{
    [Serializable, SolvationMethodAnalysisWorkName("Adaptive Simple Explicit Method")]
    public class AdaptiveExplicitSolvationMethod : TraceableIterationMethod, IAsyncSolvable<DiagnosticsAnswer>
    {

        #region Methods public :

        #region Iterate :

        public override Tuple<Vector, int> Iterate(double accur, bool startIsZero, int maxIterations, Matrix startMatr, Vector startVec)
        {  //метод простых итераций
            double tau, baseTau;
            Vector prev;

            // baseTau is passed on as the first tauDelta. For example, a rate of 4 gives τ = 0.25.
            tau = baseTau = 1 / Rates.FrobeniusRate(startMatr);

            SquareMatrix E = MatrixGenerators<SquareMatrix>.IdentityMatrix(startMatr.ColumnsNumber);

            // With startIsZero, only the start vector's length is used.
            if (startIsZero)
                prev = new Vector(Enumerable.Repeat(0d, startVec.Length).ToArray());
            else
                prev = startVec;

            return IterateUntilConverged(accur, maxIterations, startMatr, startVec, E, prev, 0d, tau, baseTau, 0);
        }

        private Tuple<Vector, int> IterateUntilConverged(double accur, int maxIterations, Matrix startMatr, Vector startVec, SquareMatrix E, Vector prev, double prevMistake, double prevTau, double tauDelta, int iteration)
        {
            // The next iteration reuses this frame, so the stack does not grow with maxIterations.
            while (true)
            {
                // An infinite residual from the previous pass means the iterates overflowed, so
                // the solve stops with an exception.
                if (double.IsInfinity(prevMistake))
                    throw new SLAEInitialMatrixCantBeSolvedException();

                double tau = prevTau;
                double mistake;
                Vector curr;

                curr = (startMatr * prev.ToMatrix()).ToVector();
                // This is the residual of prev before the step. On the first pass prevMistake is
                // 0, which is never greater, so τ grows.
                mistake = Rates.FrobeniusRate(curr - startVec);

                // A falling residual undoes the last change to τ; otherwise τ grows by 90%.
                // Example: τ = 0.25 becomes 0.475 on the first pass, which makes tauDelta 0.225,
                // so if the next residual falls τ returns to 0.25.
                if (prevMistake > mistake)
                    tau = tau - tauDelta;
                else
                    tau = tau + tau * 0.9;

                // (E − τA)·prev + τb is the same as prev + τ(b − A·prev).
                curr = ((E - tau * startMatr) * prev.ToMatrix()).ToVector() + tau * startVec;

                // The count returned is the zero-based index of the last pass, so a stop on the
                // first pass reports 0.
                if (Rates.FrobeniusRate(curr - prev) <= accur || iteration > maxIterations)
                    return new Tuple<Vector, int>(curr, iteration);

                tauDelta = tau - prevTau;
                prev = curr;
                prevMistake = mistake;
                prevTau = tau;
                ++iteration;
            }
        }

        #endregion

        #region AsyncSolving :

        public Func<SLAE, double, bool, int, Action<DiagnosticsAnswer>, Action<Exception>, Action<OperationCanceledException>, System.Threading.CancellationTokenSource> AsyncSolve
        {
            get { return ((IAsyncSolvable<DiagnosticsAnswer>)(this)).AsyncSolve; }
        }

        System.Threading.CancellationTokenSource IAsyncSolvable<DiagnosticsAnswer>.AsyncSolve(SLAE system, double accur, bool startIsZero, int maxIterations, Action<DiagnosticsAnswer> asyncSuccess, Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel)
        {
            // Only the iteration limit is left open; the factory supplies it to TraceSolve.
            return AsyncSolveFactory.Generate(Microsoft.FSharp.Core.FuncConvert.FromFunc<int, DiagnosticsAnswer>((iterations) => TraceSolve(system, accur, startIsZero, iterations)), maxIterations, asyncSuccess, asyncFail, asyncCancel);
        }

        #endregion

        #endregion

    }
}
