/*
 * Solves one two-unknown system with each of three iteration methods, and then once more
 * asynchronously, printing each answer's solution, iteration count, mistake, elapsed time and
 * memory use. The synchronous calls run one after another through TraceSolve. The asynchronous
 * call reports through one of three callbacks. Each callback sets an event that Main waits on
 * before it disposes of the event and returns.
 */
using System;
using System.Linq;
using System.Threading;
using NumericalData;
using NumericalData.Systems;
using NumericalData.SolvationMethods;
using NumericalData.SolvationMethods.Async;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            // 4x + y = 6, x + 3y = 7: the solution is (1, 2).
            SLAE system = SLAE.Create(
                new SquareMatrix(new[] { new[] { 4d, 1d }, new[] { 1d, 3d } }),
                new Vector(new[] { 6d, 7d }));

            TraceableIterationMethod[] methods = { new YakobiImplicitMethod(), new SimpleExplicitSolvationMethod(), new AdaptiveExplicitSolvationMethod() };
            foreach (TraceableIterationMethod method in methods)
                Print(method.GetType().Name, method.TraceSolve(system, 1e-9, true, 1000));

            // Without this wait, Main could return and the process could end before any callback
            // runs. The failure and cancellation callbacks set the event too, so any outcome
            // releases the wait.
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                IAsyncSolvable<DiagnosticsAnswer> asyncMethod = new AdaptiveExplicitSolvationMethod();
                asyncMethod.AsyncSolve(system, 1e-9, true, 1000,
                    answer => { Print("AsyncSolve", answer); done.Set(); },
                    error => { Console.WriteLine("AsyncSolve failed: " + error.Message); done.Set(); },
                    cancelled => { Console.WriteLine("AsyncSolve cancelled"); done.Set(); });
                done.Wait();
            }
        }

        private static void Print(string name, DiagnosticsAnswer answer)
        {
            // Each element prints to six decimals, so the exact solution shows as 1.000000,
            // 2.000000.
            Vector x = answer.m_vec;
            Console.WriteLine("{0}: x = ({1}), iterations {2}, mistake {3:E2}, {4} ms, {5} bytes",
                name, string.Join(", ", Enumerable.Range(0, x.Length).Select(i => x[i].ToString("F6"))),
                answer.IterationsNumber, answer.Mistake, answer.ElapsedTime, answer.MemoryUsage);
        }
    }
}
