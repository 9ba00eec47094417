using System;
using System.Linq;

namespace NumericalData
{
    /// <summary>
    /// Вектор действительных чисел
    /// </summary>
    [Serializable]
    public class Vector
    {
        /// <summary>
        /// The array is held by reference, not copied; Clone gives an independent copy.
        /// </summary>
        internal double[] elements;
        public Vector(double[] elements)
        {
            this.elements = elements;
        }
        public int Length { get { return this.elements.Length; } }
        public double this[int index]
        {
            get { return this.elements[index]; }
            set { this.elements[index] = value; }
        }
        public Vector Clone()
        {
            return new Vector((double[])this.elements.Clone());
        }
        /// <summary>
        /// Столбец n x 1 из элементов вектора
        /// </summary>
        public Matrix ToMatrix()
        {
            return new Matrix(this.elements.Select(x => new double[] { x }).ToArray());
        }
        /// <summary>
        /// Меняет местами два элемента вектора
        /// </summary>
        public void ReplaceElements(int i, int j)
        {
            double element = this.elements[i];
            this.elements[i] = this.elements[j];
            this.elements[j] = element;
        }
        public static Vector operator +(Vector left, Vector right)
        {
            return new Vector(left.elements.Select((x, i) => x + right.elements[i]).ToArray());
        }
        public static Vector operator -(Vector left, Vector right)
        {
            return new Vector(left.elements.Select((x, i) => x - right.elements[i]).ToArray());
        }
        public static Vector operator *(double factor, Vector vector)
        {
            return new Vector(vector.elements.Select(x => factor * x).ToArray());
        }
    }

    /// <summary>
    /// Матрица действительных чисел, хранимая по строкам
    /// </summary>
    [Serializable]
    public class Matrix
    {
        internal double[][] elements;
        internal Matrix(double[][] rows)
        {
            this.elements = rows;
        }
        public int RowsNumber { get { return this.elements.Length; } }
        public int ColumnsNumber { get { return this.elements[0].Length; } }

        internal static double[][] Generate(int rows, int columns, Func<int, int, double> element)
        {
            return Enumerable.Range(0, rows).Select(i => Enumerable.Range(0, columns).Select(j => element(i, j)).ToArray()).ToArray();
        }
        public static Matrix operator *(Matrix left, Matrix right)
        {
            return new Matrix(Generate(left.RowsNumber, right.ColumnsNumber, (i, j) => Enumerable.Range(0, left.ColumnsNumber).Sum(k => left.elements[i][k] * right.elements[k][j])));
        }
        public static Matrix operator -(Matrix left, Matrix right)
        {
            return new Matrix(Generate(left.RowsNumber, left.ColumnsNumber, (i, j) => left.elements[i][j] - right.elements[i][j]));
        }
        public static Matrix operator *(double factor, Matrix matrix)
        {
            return new Matrix(Generate(matrix.RowsNumber, matrix.ColumnsNumber, (i, j) => factor * matrix.elements[i][j]));
        }
        /// <summary>
        /// Первый столбец матрицы в виде вектора
        /// </summary>
        public Vector ToVector()
        {
            return new Vector(this.elements.Select(row => row[0]).ToArray());
        }
        /// <summary>
        /// Выводит строки матрицы на консоль
        /// </summary>
        public void Print()
        {
            foreach (double[] row in this.elements)
                Console.WriteLine(string.Join("\t", row));
        }
    }

    /// <summary>
    /// Квадратная матрица системы линейных уравнений
    /// </summary>
    [Serializable]
    public class SquareMatrix : Matrix
    {
        /// <summary>
        /// The rows are held by reference, not copied.
        /// </summary>
        public SquareMatrix(double[][] rows)
            : base(rows)
        {
        }
        public Vector GetRowVector(int i)
        {
            return new Vector((double[])this.elements[i].Clone());
        }
        /// <summary>
        /// Меняет местами две строки матрицы
        /// </summary>
        public void ReplaceRows(int i, int j)
        {
            double[] row = this.elements[i];
            this.elements[i] = this.elements[j];
            this.elements[j] = row;
        }
        /// <summary>
        /// F#'s @*: multiplies every element in place and returns the same matrix.
        /// </summary>
        public static SquareMatrix op_AtMultiply(SquareMatrix matrix, double factor)
        {
            foreach (double[] row in matrix.elements)
                for (int j = 0; j < row.Length; j++)
                    row[j] *= factor;
            return matrix;
        }
    }

    /// <summary>
    /// Нормы матриц и векторов
    /// </summary>
    public static class Rates
    {
        public static double FrobeniusRate(Matrix matrix)
        {
            return Math.Sqrt(matrix.elements.Sum(row => row.Sum(x => x * x)));
        }
        public static double FrobeniusRate(Vector vector)
        {
            return Math.Sqrt(vector.elements.Sum(x => x * x));
        }
        /// <summary>
        /// m-норма: наибольшая по строкам сумма модулей элементов
        /// </summary>
        public static double MRate(Matrix matrix)
        {
            return matrix.elements.Max(row => row.Sum(x => Math.Abs(x)));
        }
    }

    public static class MatrixGenerators<T> where T : Matrix
    {
        public static T IdentityMatrix(int n)
        {
            return (T)(Matrix)new SquareMatrix(Matrix.Generate(n, n, (i, j) => i == j ? 1d : 0d));
        }
    }
}
