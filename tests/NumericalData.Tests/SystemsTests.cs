/*
 * Provides the system builders that the test classes share. It checks that SLAE.Create keeps the
 * given matrix and vector and rejects a vector of another length. It also checks the arithmetic,
 * norms, copying and in-place row operations that the solvers depend on.
 */
using System.Linq;
using NumericalData.Exceptions;
using NumericalData.Systems;
using Xunit;

namespace NumericalData.Tests
{
    /// <summary>
    /// Create takes the right-hand side as params, so a test writes the rows followed by the values
    /// of b.
    /// </summary>
    internal static class TestSystems
    {
        internal static SLAE Create(double[][] rows, params double[] b)
        {
            return SLAE.Create(new SquareMatrix(rows), new Vector(b));
        }

        // Symmetric positive definite: 4x + y = 6, x + 3y = 7, so x = (1, 2).
        internal static SLAE Positive()
        {
            return Create(new[] { new[] { 4d, 1d }, new[] { 1d, 3d } }, 6d, 7d);
        }

        /// <summary>
        /// Reads through the indexer into a new array. xUnit then compares the arrays element by
        /// element, and later changes to the vector do not alter the copy.
        /// </summary>
        internal static double[] Elements(Vector vector)
        {
            return Enumerable.Range(0, vector.Length).Select(i => vector[i]).ToArray();
        }
    }

    public class SystemsTests
    {
        [Fact]
        public void CreateAcceptsAMatchingVectorAndRejectsAnotherLength()
        {
            SquareMatrix matrix = new SquareMatrix(new[] { new[] { 4d, 1d }, new[] { 1d, 3d } });
            Vector vector = new Vector(new[] { 6d, 7d });

            SLAE system = SLAE.Create(matrix, vector);
            // Create keeps both references rather than copying them.
            Assert.Same(matrix, system.InitialMatrix);
            Assert.Same(vector, system.InitialVector);

            SLAESystemVectorDimentionException error = Assert.Throws<SLAESystemVectorDimentionException>(() => SLAE.Create(matrix, new Vector(new[] { 1d, 2d, 3d })));
            // The exception reports the matrix dimension, 2, not the vector's 3.
            Assert.Equal(2, error.Data0);
        }

        [Fact]
        public void ArithmeticTheSolversRestOn()
        {
            SquareMatrix a = new SquareMatrix(new[] { new[] { 1d, 2d }, new[] { 3d, -4d } });
            Vector v = new Vector(new[] { 1d, 1d });

            // [[1, 2], [3, -4]] times (1, 1) gives (1 + 2, 3 - 4) = (3, -1).
            Assert.Equal(new[] { 3d, -1d }, TestSystems.Elements((a * v.ToMatrix()).ToVector()));
            // E - 2A = [[-1, -4], [-6, 9]]
            Matrix difference = MatrixGenerators<SquareMatrix>.IdentityMatrix(2) - 2d * a;
            // Row by row: (-1 - 4, -6 + 9) = (-5, 3).
            Assert.Equal(new[] { -5d, 3d }, TestSystems.Elements((difference * v.ToMatrix()).ToVector()));
            // The absolute row sums are 5 and 15, and the largest is 15.
            Assert.Equal(15d, Rates.MRate(difference));
            // The squares sum to 1 + 16 + 36 + 81 = 134.
            Assert.Equal(System.Math.Sqrt(134d), Rates.FrobeniusRate(difference), 12);
            Assert.Equal(5d, Rates.FrobeniusRate(new Vector(new[] { 3d, -4d })));
            Assert.Equal(new[] { 2d, 2d }, TestSystems.Elements(v + 2d * v - v));

            // The clone has its own array, so setting and swapping its elements leaves v at (1,
            // 1).
            Vector copy = v.Clone();
            copy[0] = 9d;
            copy.ReplaceElements(0, 1);
            Assert.Equal(new[] { 1d, 9d }, TestSystems.Elements(copy));
            Assert.Equal(new[] { 1d, 1d }, TestSystems.Elements(v));

            // After the swap, a is [[3, -4], [1, 2]]. op_AtMultiply negates it in place and
            // returns the same object, giving rows (-3, 4) and (-1, -2).
            a.ReplaceRows(0, 1);
            Assert.Same(a, SquareMatrix.op_AtMultiply(a, -1d));
            Assert.Equal(new[] { -3d, 4d }, TestSystems.Elements(a.GetRowVector(0)));
            Assert.Equal(new[] { -1d, -2d }, TestSystems.Elements(a.GetRowVector(1)));
        }
    }
}
