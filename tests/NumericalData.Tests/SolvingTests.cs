/*
 * Runs each iteration method on a system with a known solution, from both start settings. Each run
 * checks the answer, the iteration count, the mistake, and that the right-hand side is left
 * unchanged. Further tests cover an iteration limit that runs out, the ways a system is rejected,
 * TraceSolve matched against Solve, and value equality of the exceptions.
 */
using System.Collections.Generic;
using NumericalData.Exceptions;
using NumericalData.SolvationMethods;
using NumericalData.Systems;
using Xunit;

namespace NumericalData.Tests
{
    public class SolvingTests
    {
        // The largest absolute element of each row lies in columns 1, 2 and 0, so the Jacobi
        // method must reorder the rows; x = (1, 2, 3).
        private static SLAE OffDiagonal()
        {
            return TestSystems.Create(new[] { new[] { 1d, -4d, 1d }, new[] { 1d, 1d, 4d }, new[] { 4d, 1d, 1d } }, -4d, 15d, 9d);
        }

        /// <summary>
        /// Yields six cases: each of the three methods with startIsZero true and then false. The
        /// Yakobi method gets the system that needs its rows reordered, and the explicit methods
        /// get the symmetric positive definite one.
        /// </summary>
        public static IEnumerable<object[]> Methods()
        {
            foreach (bool startIsZero in new[] { true, false })
            {
                yield return new object[] { new YakobiImplicitMethod(), OffDiagonal(), new[] { 1d, 2d, 3d }, startIsZero };
                yield return new object[] { new SimpleExplicitSolvationMethod(), TestSystems.Positive(), new[] { 1d, 2d }, startIsZero };
                yield return new object[] { new AdaptiveExplicitSolvationMethod(), TestSystems.Positive(), new[] { 1d, 2d }, startIsZero };
            }
        }

        [Theory]
        [MemberData(nameof(Methods))]
        public void SolveReachesTheExactSolution(IterationMethod method, SLAE system, double[] expected, bool startIsZero)
        {
            // Copies the right-hand side before solving. A Vector shares its array, so any
            // in-place change made by the solve would show up in the final comparison.
            double[] b = TestSystems.Elements(system.InitialVector);

            Answer answer = method.Solve(system, 1e-10, startIsZero, 1000);

            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], answer.m_vec[i], 8);
            // Convergence, not the 1000-iteration limit, must be what ends the run.
            Assert.True(answer.IterationsNumber < 1000);
            Assert.True(answer.Mistake < 1e-8);
            Assert.Equal(b, TestSystems.Elements(system.InitialVector));
        }

        [Fact]
        public void AdaptiveSolveRunsALargeIterationLimitOut()
        {
            // Converges so slowly that every one of the 100000 iterations runs.
            SLAE slow = TestSystems.Create(new[] { new[] { 1d, 0d }, new[] { 0d, 1e-6 } }, 6d, 7d);

            Answer answer = new AdaptiveExplicitSolvationMethod().Solve(slow, 1e-12, true, 100000);

            // A limit of 100000 reports 100001, so the count given when the limit runs out is one
            // above the limit.
            Assert.Equal(100001, answer.IterationsNumber);
        }

        /// <summary>
        /// Two Yakobi rejections and one adaptive rejection. A column with no nonzero pivot throws
        /// with its position. A reduced matrix with m-norm 3, or an explicit iteration that
        /// diverges, throws the cannot-be-solved exception.
        /// </summary>
        [Fact]
        public void UnsolvableSystemsAreRejected()
        {
            // Row 1 has nothing but a zero left in its only free column, 0.
            SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException zero = Assert.Throws<SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException>(
                () => new YakobiImplicitMethod().Solve(TestSystems.Create(new[] { new[] { 0d, 1d }, new[] { 0d, 1d } }, 1d, 1d), 1e-10, true, 1000));
            // The exception carries the row first, then the column.
            Assert.Equal(1, zero.Data0);
            Assert.Equal(0, zero.Data1);

            // Row 1 keeps column 1 as its pivot and becomes (3, 0): m-norm 3.
            Assert.Throws<SLAEInitialMatrixCantBeSolvedException>(
                () => new YakobiImplicitMethod().Solve(TestSystems.Create(new[] { new[] { 2d, 1d }, new[] { 3d, 1d } }, 1d, 1d), 1e-10, true, 1000));

            // Negative definite: the explicit iteration diverges.
            Assert.Throws<SLAEInitialMatrixCantBeSolvedException>(
                () => new AdaptiveExplicitSolvationMethod().Solve(TestSystems.Create(new[] { new[] { -2d, -1d }, new[] { -1d, -2d } }, 1d, 1d), 1e-10, true, 1000));
        }

        [Fact]
        public void TraceSolveTimesTheMethodsOwnSolve()
        {
            YakobiImplicitMethod method = new YakobiImplicitMethod();

            // Each solve gets its own system from OffDiagonal, so both runs start from identical
            // data.
            Answer plain = method.Solve(OffDiagonal(), 1e-10, true, 1000);
            DiagnosticsAnswer traced = method.TraceSolve(OffDiagonal(), 1e-10, true, 1000);

            Assert.Equal(TestSystems.Elements(plain.m_vec), TestSystems.Elements(traced.m_vec));
            Assert.Equal(plain.IterationsNumber, traced.IterationsNumber);
            Assert.Equal(plain.Mistake, traced.Mistake);
            // The traced answer also reports the accuracy it was given, and a positive elapsed
            // time.
            Assert.Equal(1e-10, traced.Accuracy);
            Assert.True(traced.ElapsedTime > 0);
        }

        /// <summary>
        /// Equality and hash codes follow the data carried. Equal dimensions compare equal, while 3
        /// and 4 differ. Swapping row and column gives a different exception. Data-less exceptions
        /// of one type are equal, but not those of different types.
        /// </summary>
        [Fact]
        public void ExceptionsCompareAndHashByTheirData()
        {
            Assert.Equal(new SLAESystemVectorDimentionException(3), new SLAESystemVectorDimentionException(3));
            Assert.Equal(new SLAESystemVectorDimentionException(3).GetHashCode(), new SLAESystemVectorDimentionException(3).GetHashCode());
            Assert.NotEqual(new SLAESystemVectorDimentionException(3), new SLAESystemVectorDimentionException(4));

            SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException zero = new SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(1, 2);
            Assert.Equal(zero, new SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(1, 2));
            Assert.Equal(zero.GetHashCode(), new SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(1, 2).GetHashCode());
            Assert.NotEqual(zero, new SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(2, 1));

            Assert.Equal(new SLAEInitialMatrixCantBeSolvedException(), new SLAEInitialMatrixCantBeSolvedException());
            Assert.False(new SLAEInitialMatrixCantBeSolvedException().Equals(new SLAESystemVectorDimentionException()));
        }
    }
}
