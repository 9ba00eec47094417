using System;
using System.Linq;
using System.Collections.Generic;
using NumericalData.Systems;
using NumericalData.Attributes;
using NumericalData.SolvationMethods.Internal;

namespace NumericalData.Systems
{
    /// <summary>
    /// Базовый класс ответа на результат расчета
    /// </summary>
    [System.Serializable]
    public abstract class BaseAnswer
    {
        internal Vector vector;
        /// <summary>
        /// The vector is held by reference, not copied.
        /// </summary>
        public Vector m_vec { get { return this.vector; } }
        protected BaseAnswer(Vector vec)
        {
            this.vector = vec;
        }
    }
    /// <summary>
    /// Простой ответ, который получается при решении системы линейных уравнений, например, итерационными методами
    /// </summary>
    [Serializable]
    public class Answer : BaseAnswer
    {
        internal int iterationCount;
        internal double accuracyValue;
        internal double mistakeValue;
        public int m_iterations { get { return this.iterationCount; } }
        public double m_accuracy { get { return this.accuracyValue; } }
        public double m_mistake { get { return this.mistakeValue; } }
        /// <summary>
        /// Parameter order is mistake then accuracy, while the fields are set in the other order;
        /// callers must pass values in signature order.
        /// </summary>
        public Answer(Vector vec, int iters, double mistake, double accur)
            : base(vec)
        {
            this.iterationCount = iters;
            this.accuracyValue = accur;
            this.mistakeValue = mistake;
        }

        //конструктор копирования
        internal Answer(Answer ans) : base(ans.m_vec)
        {
            this.accuracyValue = ans.Accuracy;
            this.mistakeValue = ans.Mistake;
            this.iterationCount = ans.IterationsNumber;
        }

        [PropertyAnalysisWorkName("Number Of Iterations")]
        public int IterationsNumber { get { return this.iterationCount; } }
        /// <summary>
        /// Has no display attribute, so analysis that scans attributed properties does not list
        /// accuracy.
        /// </summary>
        public double Accuracy { get { return this.accuracyValue; } }
        [PropertyAnalysisWorkName("Mistake")]
        public double Mistake { get { return this.mistakeValue; } }
    }
    /// <summary>
    /// Расширенный ответ. В дополнение включает в себя информацию о временных и ресурсных характеристиках расчета
    /// </summary>
    [Serializable]
    public class DiagnosticsAnswer : Answer
    {
        internal double elapsedMilliseconds;
        internal long memoryBytes;
        public double m_elapsedTime { get { return this.elapsedMilliseconds; } }
        public long m_memoryUsage { get { return this.memoryBytes; } }
        public DiagnosticsAnswer(Answer ans, TimeSpan elapsed, long memUsage)
            : base(ans)
        {
            // Stored as fractional milliseconds; for example 1.5 seconds becomes 1500.0.
            this.elapsedMilliseconds = elapsed.TotalMilliseconds;
            this.memoryBytes = memUsage;
        }
        [PropertyAnalysisWorkName("Memory Usage")]
        public long MemoryUsage { get { return this.memoryBytes; } }
        [PropertyAnalysisWorkName("Elapsed Milliseconds")]
        public double ElapsedTime { get { return this.elapsedMilliseconds; } }
    }
}
namespace NumericalData.SolvationMethods
{
    /// <summary>
    /// Реализация метода на основе операций над матрицам, возведения в степени и т.д.<br />
    /// Требует от матрицы удовлетворения условиям сходимости
    /// </summary>
    [Serializable, SolvationMethodAnalysisWorkName("Implicit Yakobi Method")]
    public partial class YakobiImplicitMethod : NumericalData.SolvationMethods.TraceableIterationMethod, NumericalData.SolvationMethods.Async.IAsyncSolvable<DiagnosticsAnswer>
    {
        public YakobiImplicitMethod()
        {

        }

        /// <summary>
        /// Преобразовывает исходную систему линейных уравнений к обусловленному неявному виде, используя метод Гаусса
        /// </summary>
        /// <param name="sys"></param>
        /// <returns></returns>
        internal static Tuple<SquareMatrix, Vector> CalculateBMatrixAndBVectorWithYakobiMethod(SLAE sys)
        {
            var distributionList = GetRowColumnDistributionList(sys.m_InitialMatrix, new YakobiHelpers.MaxAvailableColumnIndexFunc());//поиск локальных максимумов в каждой строке
            var unsorted = GetUnsortedBMatrixAndBVectorUsingDistributionList(sys.m_InitialMatrix, sys.m_InitialBVector, distributionList);//создание искомой матрицы на основе строчных максимумов по методу Гаусса
            var sortedMatrix = unsorted.Item1;
            var b = unsorted.Item2;
            SortRowsUsingDistributionList(sortedMatrix, b, distributionList);// сортирование матрицы и вектора свободных членов результатов расчетов в расчетной ячейке Гаусса так, чтобы максимумы шли по диагонали
            // A norm above one is treated as non-convergent and rejected before any iteration
            // begins; exactly one passes.
            if (Rates.MRate(sortedMatrix) > 1)// если норма матрицы больше единицы, то выбрасываем исключение
                throw new NumericalData.Exceptions.SLAEInitialMatrixCantBeSolvedException();
            // Negates the matrix in place, so the same object is returned instead of a new one.
            SquareMatrix.op_AtMultiply(sortedMatrix, -1);// умножаем матрицу на -1 
            return new Tuple<SquareMatrix, Vector>(sortedMatrix, b);
        }

        /// <summary>
        /// Возвращает список пар индексов, где первый - индекс очередной строки, а второй - индекс колонки, где  собственное значение этой строки максимально
        /// </summary>
        /// <param name="matrix">Рассматриваемая матрица системы линейных уравнений</param>
        /// <param name="searchMethod">Метод, определяющий способ поиска индекса колонки, где  собственное значение очередной строки матрицы "matrix" максимально </param>
        /// <returns>Список пар индексов, где первый - индекс очередной строки, а второй - индекс колонки, где  собственное значение этой строки максимально</returns>
        /// <exception cref="NumericalData.Exceptions.SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException">Выбрасывается, если для некоторй строки ее максимальное значение равно 0</exception>
        internal static List<Tuple<int, int>> GetRowColumnDistributionList(SquareMatrix matrix, Microsoft.FSharp.Core.FSharpFunc<Vector, Microsoft.FSharp.Core.FSharpFunc<List<int>, Microsoft.FSharp.Core.FSharpFunc<List<Tuple<int, int>>, int>>> searchMethod)
        {
            // Columns still free for a pivot, starting as 0 to n-1; each chosen column is removed
            // so that no two rows get the same column.
            List<int> freeColumns = new List<int>(Microsoft.FSharp.Core.Operators.CreateSequence(Microsoft.FSharp.Core.Operators.OperatorIntrinsics.RangeInt32(0, 1, matrix.ColumnsNumber - 1)));
            List<Tuple<int, int>> distList = new List<Tuple<int, int>>();
            // Rows are handled top to bottom, so earlier rows pick first and later rows may only
            // take a column that is left.
            for (int i = 0; i <= matrix.RowsNumber - 1; i++)
            {
                Vector rowVector = matrix.GetRowVector(i);
                int maxElemIndex = Microsoft.FSharp.Core.FSharpFunc<Vector, List<int>>.InvokeFast<List<Tuple<int, int>>, int>(searchMethod, rowVector, freeColumns, distList);
                // A zero pivot means the row has no usable nonzero entry among the free columns;
                // this is reported with the row and column and stops the search.
                if (rowVector[maxElemIndex] == 0) throw new NumericalData.Exceptions.SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(i, maxElemIndex);

                distList.Add(new Tuple<int, int>(i, maxElemIndex));
                freeColumns.Remove(maxElemIndex);
            }
            return distList;
        }
        /// <summary>
        /// Возвращает матрицу и вектор свободных членов в неявном обусловленном виде с перепутанным порядком уравнения в системе линейных уравнений для рассматриваемой вектором распределения строк матрицы
        /// </summary>
        /// <param name="matrix">Матрица системы линейных уравнений</param>
        /// <param name="b">Столбец результатов расчетов</param>
        /// <param name="distributionList">Распределение строк матрицы по индексам колонок, где их собственные максимальные значения лежат</param>
        /// <returns>Матрицу и вектор свободных членов в неявном обусловленном виде</returns>
        internal static Tuple<SquareMatrix, Vector> GetUnsortedBMatrixAndBVectorUsingDistributionList(SquareMatrix matrix, Vector b, List<Tuple<int, int>> distributionList)
        {
            // Works on a copy of the right-hand side, so the caller's vector is left unchanged.
            Vector bUpd = b.Clone();
            // Builds the new rows lazily from the pivot list and writes the scaled right-hand side
            // into bUpd while doing so; ToArray forces the sequence to run completely.
            var rows = Microsoft.FSharp.Collections.SeqModule.ToArray<double[]>(new YakobiHelpers.RowScaleSequence(matrix, distributionList, bUpd, null, null, 0, null));
            return new Tuple<SquareMatrix, Vector>(new SquareMatrix(rows), bUpd);
        }

        /// <summary>
        /// Сортирует строки и члены вектора столбца в соответствии с предоставленным распределением строк матрицы по адресам, где их собственные максимумы
        /// </summary>
        /// <param name="matrix">Матрица системы линейных уравнений</param>
        /// <param name="b">Столбец результатов расчетов</param>
        /// <param name="distributionList">Распределение строк матрицы по индексам колонок, где их собственные максимальные значения лежат</param>
        internal static void SortRowsUsingDistributionList(SquareMatrix matrix, Vector b, List<Tuple<int, int>> distributionList)
        {
            // Pairs are ordered by column, and the loop always takes the head of the list and then
            // removes it, so the pairs are visited in that order.
            var distList = YakobiHelpers.SortByColumn(distributionList);
            int count = distList.Count;
            for (int i = 0; i <= count - 1; i++)
            {
                Tuple<int, int> pair = distList[0];
                int columnIndex = pair.Item2;
                int rowIndex = pair.Item1;

                // Swaps only when the row is off its pivot column and lies below the current step,
                // so rows already placed are not moved again.
                if (rowIndex != columnIndex && rowIndex > i)
                {
                    b.ReplaceElements(rowIndex, columnIndex);
                    matrix.ReplaceRows(rowIndex, columnIndex);
                    // After the swap, the pair that pointed at the target position now points at
                    // the row just vacated, so later swaps follow that row to where it moved.
                    int replaceIndex = distList.FindIndex(new Predicate<Tuple<int, int>>(new YakobiHelpers.TargetMatchPredicate(columnIndex).Invoke));
                    distList[replaceIndex] = new Tuple<int, int>(rowIndex, distList[replaceIndex].Item2);
                }
                distList.RemoveAt(0);
            }
            // Prints the sorted matrix every time this is called.
            matrix.Print();
        }

        #region Async


        public Microsoft.FSharp.Core.FSharpFunc<SLAE, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<Action<DiagnosticsAnswer>, Microsoft.FSharp.Core.FSharpFunc<Action<Exception>, Microsoft.FSharp.Core.FSharpFunc<Action<OperationCanceledException>, System.Threading.CancellationTokenSource>>>>>>> AsyncSolve
        {
            get
            {
                // Routes the curried property through the explicit interface method below, so both
                // entry points share one implementation.
                NumericalData.SolvationMethods.Async.IAsyncSolvable<DiagnosticsAnswer> asyncSolve = this;
                return new YakobiHelpers.YakobiAsyncSolveClosure(asyncSolve);
            }
        }
        
        System.Threading.CancellationTokenSource Async.IAsyncSolvable<DiagnosticsAnswer>.AsyncSolve(SLAE system, double accur, bool startIsZero, int maxIterations, Action<DiagnosticsAnswer> asyncSuccess, Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel)
        {
            // The closure holds the system, accuracy and start choice; maxIterations is passed in
            // as the input when the solve runs.
            return NumericalData.SolvationMethods.Async.AsyncSolveFactory.Generate<int, DiagnosticsAnswer>(new YakobiHelpers.YakobiTraceSolveClosure(this, system, accur, startIsZero), maxIterations, asyncSuccess, asyncFail, asyncCancel);
        }
        #endregion
    }


    /// <summary>
    /// Реализация метода простых итераций для задачи решения системированного матричного уравнения системы n линейных алгебраических уравнений с в общем случае мэтрицей системы линейных уравнений
    /// </summary>
    [Serializable, SolvationMethodAnalysisWorkName("Simple Explicit Method")]
    public partial class SimpleExplicitSolvationMethod : NumericalData.SolvationMethods.TraceableIterationMethod, NumericalData.SolvationMethods.Async.IAsyncSolvable<DiagnosticsAnswer>
    {
        public SimpleExplicitSolvationMethod()
        {

        }

        #region Async
        public Microsoft.FSharp.Core.FSharpFunc<SLAE, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<bool, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<Action<DiagnosticsAnswer>, Microsoft.FSharp.Core.FSharpFunc<Action<Exception>, Microsoft.FSharp.Core.FSharpFunc<Action<OperationCanceledException>, System.Threading.CancellationTokenSource>>>>>>> AsyncSolve
        {
            get
            {
                NumericalData.SolvationMethods.Async.IAsyncSolvable<DiagnosticsAnswer> asyncSolve = this;
                return new SimpleExplicitClosures.SimpleAsyncSolveClosure(asyncSolve);
            }
        }
        
        System.Threading.CancellationTokenSource Async.IAsyncSolvable<DiagnosticsAnswer>.AsyncSolve(SLAE system, double accur, bool startIsZero, int maxIterations, Action<DiagnosticsAnswer> asyncSuccess, Action<Exception> asyncFail, Action<OperationCanceledException> asyncCancel)
        {
            return NumericalData.SolvationMethods.Async.AsyncSolveFactory.Generate<int, DiagnosticsAnswer>(new SimpleExplicitClosures.SimpleTraceSolveClosure(this, system, accur, startIsZero), maxIterations, asyncSuccess, asyncFail, asyncCancel);
        }

        #endregion
    }
}
namespace NumericalData.SolvationMethods
{
    [Serializable]
    public abstract class IterationMethod
    {
        protected IterationMethod()
        {
        }

        /// <summary>
        /// Вычисляет решение по заданной матрице системы, вектора свободных членов, начального приближения 
        /// </summary>
        /// <param name="bMatr">матрица системы, у которой вычтена исходная матрица системы</param>
        /// <param name="bVec">начальное приближение</param>
        /// <param name="accur">точность решения</param>
        /// <param name="maxIterations">максимальное количество итераций</param>
        /// <param name="startVectorIsZero">заставляет метод использовать ноль-вектор как начальное приближение</param>
        /// <returns></returns>
        public virtual Tuple<Vector, int> Iterate(
            double accur,
            bool startVectorIsZero,
            int maxIterations,
            Matrix bMatr,
            Vector bVec)
        {
            // With a zero start, a zero vector of the same length as bVec is built; otherwise bVec
            // itself is the first approximation.
            return (startVectorIsZero ?
                (IterativeSolver.Iterate(accur, maxIterations, bMatr, bVec, new Vector(Microsoft.FSharp.Collections.SeqModule.ToArray<double>(new IterativeSolver.VectorIndexSequence(bVec, 0, null, 0, 0d))), 0))
                :
                (IterativeSolver.Iterate(accur, maxIterations, bMatr, bVec, bVec, 0)));
        }

        /// <summary>
        /// Отвечает за выполнение метода системы в зависимости от множества входных данных, среди которых множество компонентов системы линейных уравнений, пользовательских настроек таких как точность и максимальное количество итераций и т.д.
        /// </summary>
        /// <param name="system">Множество компонентов системы линейных уравнений</param>
        /// <param name="accur">Точность, которая используется в качестве завершающего условия</param>
        /// <param name="startIsZero">Использование вектора нулей в качестве начального приближения</param>
        /// <param name="maxIterations">Максимально количество разрешенных итераций в процессе достижения точности</param>
        /// <returns>Экземпляр типа Answer, или любого другого, инкапсулирующего Answer, как средтво обобщения типов</returns>
        public abstract Answer Solve(SLAE system, double accur, bool startIsZero, int maxIterations);
    }

    [Serializable]
    public abstract class TraceableIterationMethod : IterationMethod
    {
        protected TraceableIterationMethod()
        {
        }

        public override Answer Solve(SLAE system, double accur, bool startIsZero, int maxIterations)
        {
            return ResidualAnswer(system, Iterate(accur, startIsZero, maxIterations, system.InitialMatrix, system.InitialVector), accur);
        }

        /// <summary>
        /// Ответ с невязкой |A*x - b| исходной системы в качестве погрешности
        /// </summary>
        internal static Answer ResidualAnswer(SLAE system, Tuple<Vector, int> iterated, double accur)
        {
            Vector residual = (system.InitialMatrix * iterated.Item1.ToMatrix()).ToVector() - system.InitialVector;
            return new Answer(iterated.Item1, iterated.Item2, Rates.FrobeniusRate(residual), accur);
        }

        /// <summary>
        /// Решает систему, как Solve, и измеряет время расчета и изменение занятой памяти
        /// </summary>
        public DiagnosticsAnswer TraceSolve(SLAE system, double accur, bool startIsZero, int maxIterations)
        {
            long memory = GC.GetTotalMemory(false);
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            Answer answer = Solve(system, accur, startIsZero, maxIterations);
            watch.Stop();
            return new DiagnosticsAnswer(answer, watch.Elapsed, GC.GetTotalMemory(false) - memory);
        }
    }
}
namespace NumericalData.SolvationMethods.Async
{
    [Serializable]
    public class AsyncSolveFactory
    {
        internal static System.Threading.CancellationTokenSource Generate<input, output>(
            Microsoft.FSharp.Core.FSharpFunc<input, output> solvMethod
            , input inputData
            , Action<output> asyncSuccess
            , Action<Exception> asyncFail
            , Action<OperationCanceledException> asyncCancel
            ) where output : NumericalData.Systems.Answer
        {
            // Wraps the .NET callbacks as F# functions so they can serve as async continuations.
            Microsoft.FSharp.Core.FSharpFunc<output, Microsoft.FSharp.Core.Unit> successContinuation = new AsyncAdapter.SuccessContinuation<output>(asyncSuccess);
            Microsoft.FSharp.Core.FSharpFunc<Exception, Microsoft.FSharp.Core.Unit> failContinuation = new AsyncAdapter.FailureContinuation(asyncFail);
            Microsoft.FSharp.Core.FSharpFunc<OperationCanceledException, Microsoft.FSharp.Core.Unit> cancelContinuation = new AsyncAdapter.CancelContinuation(asyncCancel);
            // Delay defers the solve until the async starts; cancellation reaches the cancel
            // callback only through StartWithContinuations below.
            Microsoft.FSharp.Control.FSharpAsync<output> solveAsync = Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<output>(new AsyncAdapter.SolveThunk<output, input>(solvMethod, inputData));
            // The caller owns this source and cancels the solve through it; it is not disposed
            // here.
            System.Threading.CancellationTokenSource tokenSrc = new System.Threading.CancellationTokenSource();
            // Returns at once; success, failure or cancel is reported later through exactly one of
            // the callbacks.
            Microsoft.FSharp.Control.FSharpAsync.StartWithContinuations<output>(solveAsync, successContinuation, failContinuation, cancelContinuation, Microsoft.FSharp.Core.FSharpOption<System.Threading.CancellationToken>.Some(tokenSrc.Token));
            return tokenSrc;
        }
    }
}
