/*
 * Checks that a solution, a thrown error and a cancellation each reach their own callback in the
 * asynchronous solve. A cancelled solve must call back exactly once. A Callbacks object records
 * what arrived and sets an event that each test waits on with a timeout, so a callback that never
 * comes fails the test instead of hanging it.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.FSharp.Core;
using NumericalData.Exceptions;
using NumericalData.SolvationMethods;
using NumericalData.SolvationMethods.Async;
using NumericalData.Systems;
using Xunit;

namespace NumericalData.Tests
{
    public class AsyncSolvingTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Collects the outcome of one solve. The counters are changed with Interlocked because the
        /// callbacks may run on another thread. Calls counts every callback of any kind, while
        /// Cancels counts only cancellations.
        /// </summary>
        private sealed class Callbacks
        {
            internal readonly ManualResetEventSlim Called = new ManualResetEventSlim();
            internal DiagnosticsAnswer Answer;
            internal Exception Error;
            internal int Cancels;
            internal int Calls;

            internal void Success(DiagnosticsAnswer answer) { Answer = answer; Done(); }
            internal void Fail(Exception error) { Error = error; Done(); }
            internal void Cancel(OperationCanceledException cancelled) { Interlocked.Increment(ref Cancels); Done(); }

            private void Done()
            {
                Interlocked.Increment(ref Calls);
                Called.Set();
            }

            /// <summary>
            /// Passes true as the flag after the accuracy. The returned source lets a test cancel
            /// the solve it began.
            /// </summary>
            internal CancellationTokenSource Start(IAsyncSolvable<DiagnosticsAnswer> method, SLAE system, double accur, int maxIterations)
            {
                return method.AsyncSolve(system, accur, true, maxIterations, Success, Fail, Cancel);
            }

            // The solution of TestSystems.Positive.
            internal void AssertSolvedPositive()
            {
                Assert.True(Called.Wait(Timeout));
                // Compares to 8 decimal places against the solution (1, 2).
                Assert.Equal(1d, Answer.m_vec[0], 8);
                Assert.Equal(2d, Answer.m_vec[1], 8);
            }
        }

        [Fact]
        public void AsyncSolveDeliversTheSolutionToTheSuccessCallback()
        {
            Callbacks callbacks = new Callbacks();
            callbacks.Start(new AdaptiveExplicitSolvationMethod(), TestSystems.Positive(), 1e-10, 1000);

            callbacks.AssertSolvedPositive();
        }

        [Fact]
        public void CurriedAsyncSolveAppliedToAllArgumentsSolves()
        {
            Callbacks callbacks = new Callbacks();
            // The curried form takes one argument per Invoke. Here it is called with the flag
            // false, unlike Start, so both flag values are exercised asynchronously.
            new SimpleExplicitSolvationMethod().AsyncSolve.Invoke(TestSystems.Positive()).Invoke(1e-10).Invoke(false).Invoke(1000)
                .Invoke(callbacks.Success).Invoke(callbacks.Fail).Invoke(callbacks.Cancel);

            callbacks.AssertSolvedPositive();
        }

        [Fact]
        public void ASolveThatThrowsReachesTheFailureCallback()
        {
            Callbacks callbacks = new Callbacks();
            // Column 0 is zero in both rows, so the Yakobi reduction throws for row 1 and column
            // 0. That error must arrive at the failure callback, with no answer recorded.
            callbacks.Start(new YakobiImplicitMethod(), TestSystems.Create(new[] { new[] { 0d, 1d }, new[] { 0d, 1d } }, 1d, 1d), 1e-10, 1000);

            Assert.True(callbacks.Called.Wait(Timeout));
            Assert.Equal(new SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(1, 0), callbacks.Error);
            Assert.Null(callbacks.Answer);
        }

        [Fact]
        public void CancelReachesTheCancelCallbackOnce()
        {
            // A large system with an accuracy that is never met keeps the solve running.
            const int n = 120;
            // The matrix has n on the diagonal and 1 elsewhere. With an accuracy of -1 and a limit
            // of 20000 iterations over 120 unknowns, the solve is still running when the cancel
            // arrives.
            SLAE large = TestSystems.Create(
                Enumerable.Range(0, n).Select(i => Enumerable.Range(0, n).Select(j => i == j ? (double)n : 1d).ToArray()).ToArray(),
                Enumerable.Repeat(1d, n).ToArray());
            Callbacks callbacks = new Callbacks();

            // Cancels immediately after starting, through the source that Start returns.
            callbacks.Start(new SimpleExplicitSolvationMethod(), large, -1d, 20000).Cancel();

            Assert.True(callbacks.Called.Wait(Timeout));
            // The pause gives a late second callback time to arrive. Both counts being 1 then
            // shows that cancellation reported once and that neither the success nor the failure
            // callback followed it.
            Thread.Sleep(500);
            Assert.Equal(1, callbacks.Cancels);
            Assert.Equal(1, callbacks.Calls);
        }
    }
}
