/*
 * Turns a synchronous F# solving function into an F# async computation and supplies the pieces an
 * iterative solver builds on. SolveAsync wraps the function in a Func delegate and hands that
 * delegate's BeginInvoke and EndInvoke to FSharpAsync.FromBeginEnd. The continuation classes wrap
 * .NET Action callbacks as F# functions returning unit. ForLoopSequence is a hand-written state
 * machine for an enumerated sequence, which VectorIndexSequence uses to produce the zero start
 * vector. Iterate repeats x = B·x + b until the step is small enough or the iteration limit is
 * passed.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;


namespace NumericalData.SolvationMethods.Internal
{
    internal static class AsyncAdapter
    {
        /// <summary>
        /// The F# function is bound to a Func through DelegateInvoker because BeginInvoke and
        /// EndInvoke exist only on delegates. The result is a cold async: nothing runs until it is
        /// started.
        /// </summary>
        internal static FSharpAsync<output> SolveAsync<input,output>(FSharpFunc<input,output> solvMethod, input inputData) where output: NumericalData.Systems.Answer
        {
            Func<input, output> solve = new Func<input, output>(new AsyncAdapter.DelegateInvoker<input,output>(solvMethod).Invoke);
            
            // Both adapters must share the same solve delegate, since EndInvoke has to be called
            // on the delegate whose BeginInvoke produced the IAsyncResult. The null last argument
            // gives FromBeginEnd no cancellation action.
            return FSharpAsync.FromBeginEnd<input, output>(inputData, new BeginInvokeAdapter<input,output>(solve), new EndInvokeAdapter<output,input>(solve), null);
        }
        
        /// <summary>
        /// Lets a .NET callback be used where an F# function from the answer to unit is expected.
        /// Invoke forwards the answer and returns unit.
        /// </summary>
        internal class SuccessContinuation<output> : FSharpFunc<output, Unit> where output: NumericalData.Systems.Answer
        {
            public Action<output> asyncSuccess;
            
            internal SuccessContinuation(Action<output> asyncSuccess)
            {
                this.asyncSuccess = asyncSuccess;
            }
            
            public override Unit Invoke(output ans)
            {
                asyncSuccess(ans);
                
                return default(Unit);
            }
            
        }

        /// <summary>
        /// Same wrapping as SuccessContinuation, for the exception of a failed run.
        /// </summary>
        internal class FailureContinuation : FSharpFunc<Exception, Unit>
        {
            public Action<Exception> asyncFail;

            internal FailureContinuation(Action<Exception> asyncFail)
            {
                this.asyncFail = asyncFail;
            }

            public override Unit Invoke(Exception exc)
            {
                asyncFail(exc);

                return default(Unit);
            }
        }

        /// <summary>
        /// Same wrapping again, for the cancellation exception.
        /// </summary>
        internal class CancelContinuation : FSharpFunc<OperationCanceledException, Unit>
        {
            public Action<OperationCanceledException> asyncCancel;

            internal CancelContinuation(Action<OperationCanceledException> asyncCancel)
            {
                this.asyncCancel = asyncCancel;
            }

            public override Unit Invoke(OperationCanceledException exc)
            {
                asyncCancel(exc);

                return default(Unit);
            }
        }

        /// <summary>
        /// Holds the F# function so that its Invoke method can be used as the target of a Func
        /// delegate.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure), SpecialName]
        internal sealed class DelegateInvoker<input,output> where output: NumericalData.Systems.Answer
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<input,output> solvMethod;

            public DelegateInvoker(FSharpFunc<input,output> solvMethod)
            {
                this.solvMethod = solvMethod;
            }

            internal output Invoke(input arg)
            {
                return this.solvMethod.Invoke(arg);
            }
        }

        /// <summary>
        /// FromBeginEnd calls this with the tupled input, completion callback and state, which go
        /// straight to the delegate's BeginInvoke. That call runs solve asynchronously and returns
        /// at once.
        /// </summary>
        internal class BeginInvokeAdapter<input,output> : FSharpFunc<Tuple<input, AsyncCallback, object>, IAsyncResult> where output: NumericalData.Systems.Answer
        {
            public Func<input, output> solve;

            internal BeginInvokeAdapter(Func<input, output> solve)
            {
                this.solve = solve;
            }

            public override IAsyncResult Invoke(Tuple<input, AsyncCallback, object> tupledArg)
            {
                return this.solve.BeginInvoke(tupledArg.Item1, tupledArg.Item2, tupledArg.Item3);
            }
        }

        /// <summary>
        /// EndInvoke waits for solve to finish and returns its answer, rethrowing any exception
        /// solve raised.
        /// </summary>
        internal class EndInvokeAdapter<output,input> : FSharpFunc<IAsyncResult, output> where output: NumericalData.Systems.Answer
        {
            public Func<input, output> solve;

            internal EndInvokeAdapter(Func<input, output> solve)
            {
                this.solve = solve;
            }
            
            public override output Invoke(IAsyncResult result)
            {
                return this.solve.EndInvoke(result);
            }

        }

        /// <summary>
        /// Delays SolveAsync until invoked with unit. Each Invoke builds a new async from the
        /// captured method and input.
        /// </summary>
        [Serializable]
        internal class SolveThunk<output, input> : FSharpFunc<Unit,FSharpAsync<output>> where output: NumericalData.Systems.Answer
        {
            public FSharpFunc<input,output> solvMethod;
            public input inputData;
            
            internal SolveThunk(FSharpFunc<input,output> solvMethod, input inputData)
            {
                this.solvMethod = solvMethod;
                this.inputData = inputData;
            }
            
            public override FSharpAsync<output> Invoke(Unit unitVar)
            {
                return AsyncAdapter.SolveAsync<input,output>(this.solvMethod, this.inputData);
            }
        }
    }
    
    /// <summary>
    /// The shape of a compiled F# <c>seq { for item in source -> ... }</c>: pc is 0 before the
    /// loop, 1 inside it and 2 once it is closed; current is the element last yielded.
    /// </summary>
    [Serializable]
    internal abstract class ForLoopSequence<item, output> : GeneratedSequenceBase<output>
    {
        public System.Collections.Generic.IEnumerator<item> @enum;
        public int pc;
        public output current;

        protected ForLoopSequence(System.Collections.Generic.IEnumerator<item> @enum, int pc, output current)
        {
            this.@enum = @enum;
            this.pc = pc;
            this.current = current;
        }

        protected abstract System.Collections.Generic.IEnumerable<item> Source();

        protected abstract output Yield(item loopItem);

        /// <summary>
        /// Returns 1 with current set when an element is produced, and 0 once the source is
        /// exhausted. The enumerator is created only on the first call, while pc is 0. After Close
        /// sets pc to 2, later calls skip both branches and keep returning 0.
        /// </summary>
        public override int GenerateNext(ref System.Collections.Generic.IEnumerable<output> next)
        {
            if (this.pc == 0)
            {
                this.@enum = this.Source().GetEnumerator();
                this.pc = 1;
            }
            if (this.pc == 1 && this.@enum.MoveNext())
            {
                this.current = this.Yield(this.@enum.Current);
                return 1;
            }
            this.Close();
            this.current = default(output);
            return 0;
        }

        /// <summary>
        /// Only state 1 owns a live enumerator, so Dispose runs just there. Setting pc to 2 makes a
        /// second Close do nothing.
        /// </summary>
        public override void Close()
        {
            if (this.pc == 1)
                this.@enum.Dispose();
            this.@enum = null;
            this.pc = 2;
        }

        /// <summary>
        /// True only while an enumerator is open, that is, when Close still has something to
        /// dispose.
        /// </summary>
        public override bool CheckClose { get { return this.pc == 1; } }

        public override output LastGenerated { get { return this.current; } }
    }

    internal static class IterativeSolver
    {
        /// <summary>
        /// Yields one zero for each element of bVec: the zero start vector.
        /// </summary>
        [Serializable]
        internal sealed class VectorIndexSequence : ForLoopSequence<int, double>
        {
            public NumericalData.Vector bVec;
            public int i;

            public VectorIndexSequence(NumericalData.Vector bVec, int i, System.Collections.Generic.IEnumerator<int> @enum, int pc, double current)
                : base(@enum, pc, current)
            {
                this.bVec = bVec;
                this.i = i;
            }

            protected override System.Collections.Generic.IEnumerable<int> Source()
            {
                // The range includes both ends. A Length of 3 gives 0, 1, 2 and so three zeros; a
                // Length of 0 gives 0..-1, which is empty.
                return Operators.OperatorIntrinsics.RangeInt32(0, 1, this.bVec.Length - 1);
            }

            protected override double Yield(int loopItem)
            {
                this.i = loopItem;
                return 0d;
            }

            public override System.Collections.Generic.IEnumerator<double> GetFreshEnumerator()
            {
                // Starts at pc 0 with no enumerator, so every enumeration restarts the range from
                // the beginning.
                return new VectorIndexSequence(this.bVec, 0, null, 0, 0d);
            }
        }

        /// <summary>
        /// Fixed-point iteration on x = bMatr·x + bVec starting from prev. It returns the last
        /// computed vector and the iteration number at which it stopped, whether or not it
        /// converged. For example, with iteration 1 and maxIterations 3 and no convergence, four
        /// products are computed and the result is paired with 4.
        /// </summary>
        internal static Tuple<NumericalData.Vector, int> Iterate(double accur, int maxIterations, NumericalData.Matrix bMatr, NumericalData.Vector bVec
        , NumericalData.Vector prev, int iteration)
        {
            while(true)
            {
                // prev is turned into a matrix for the product with bMatr, then back into a vector
                // so bVec can be added.
                NumericalData.Vector next = (bMatr * prev.ToMatrix()).ToVector() + bVec;
                
                // The stopping test looks at the change between successive approximations, not at
                // the residual of the system.
                double rate = NumericalData.Rates.FrobeniusRate(next - prev);
                
                bool finished;
                
                if (rate <= accur)
                {
                    finished = true;
                }
                else
                {
                    // Accuracy is tested first, so a step that converges is reported as converged
                    // even when the limit is also reached.
                    finished = iteration > maxIterations;
                }
                if (finished)
                {
                    return new Tuple<NumericalData.Vector, int>(next, iteration);
                }
                else
                {
                    prev = next;

                    iteration = iteration + 1;
                }
                
            }
            
        }
    }
}

namespace NumericalData.SolvationMethods.Async
{
    /// <summary>
    /// Implementations start a solve and return a CancellationTokenSource for it. The outcome is
    /// reported through the success, failure or cancel callback rather than a return value.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface IAsyncSolvable<output> where output: NumericalData.Systems.BaseAnswer
    {
        /// <summary>
        /// Marks each of the seven parameters as its own argument group for F# callers.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
        CancellationTokenSource AsyncSolve(NumericalData.Systems.SLAE system, double accur, bool startIsZero, int maxIterations, Action<output> asyncSuccess, Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel);
    }
}
