using System;
using NumericalData.Systems;
using FSharpCollections = Microsoft.FSharp.Collections;

namespace NumericalData.Systems
{
    /// <summary>
    /// Необходим для функционирования системы линейных уравнений
    /// </summary>
    [System.Serializable]
    public class SLAE
    {
        /// <summary>
        /// Fields are internal and there is no public constructor, so instances are filled from
        /// within this assembly.
        /// </summary>
        internal SquareMatrix coefficientMatrix;
        internal Vector bVector;
        /// <summary>
        /// Матрица системы линейных уравнений
        /// </summary>
        public SquareMatrix m_InitialMatrix { get { return this.coefficientMatrix; } }
        /// <summary>
        /// Вектор правых частей уравнений
        /// </summary>
        public Vector m_InitialBVector { get { return this.bVector; } }
        /// <summary>
        /// Returns the same objects as the m_ properties; no copy is made, so changes through
        /// either are seen by both.
        /// </summary>
        public SquareMatrix InitialMatrix { get { return this.coefficientMatrix; } }
        public Vector InitialVector { get { return this.bVector; } }
        /// <summary>
        /// Составляет систему из матрицы и вектора правых частей
        /// </summary>
        /// <exception cref="NumericalData.Exceptions.SLAESystemVectorDimentionException">Выбрасывается, если длина вектора не равна числу строк матрицы</exception>
        public static SLAE Create(SquareMatrix matrix, Vector vector)
        {
            if (vector.Length != matrix.RowsNumber)
                throw new NumericalData.Exceptions.SLAESystemVectorDimentionException(matrix.RowsNumber);
            SLAE system = new SLAE();
            system.coefficientMatrix = matrix;
            system.bVector = vector;
            return system;
        }
    }
}
