/*
 * Defines the exceptions for building and solving linear systems: a right-hand-side length
 * mismatch, a matrix row whose chosen maximum element is zero, a system whose reduced matrix norm
 * exceeds one, and an answer whose properties cannot be converted. Each type implements
 * IStructuralEquatable by hand, so instances compare by their stored indices rather than by
 * reference, and their hash codes agree with that equality. The two types without data treat every
 * instance of their own type as equal.
 */
using System;

namespace NumericalData.Exceptions
{
    /// <summary>
    /// Выклбрасывается при неправильной допустимой размерности векторов системы линейных уравнений
    /// </summary>
    [System.Serializable]
    public class SLAESystemVectorDimentionException : System.Exception, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// Holds the permitted dimension, which SLAE.Create sets to the matrix row count when the
        /// vector length differs; e.g. a 3x3 matrix with a 4-element vector gives 3.
        /// </summary>
        internal int dimension;
        public SLAESystemVectorDimentionException(int dimension)
        {
            this.dimension = dimension;
        }
        /// <summary>
        /// Leaves dimension at 0, so Data0 reads 0 and this instance equals any other built the
        /// same way.
        /// </summary>
        public SLAESystemVectorDimentionException()
        {
        }
        protected SLAESystemVectorDimentionException(
              System.Runtime.Serialization.SerializationInfo info
            , System.Runtime.Serialization.StreamingContext context
            ) : base(info, context)
        {
        }
        /// <summary>
        /// Допустимая размерность
        /// </summary>
        public int Data0 { get { return this.dimension; } }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            unchecked
            {
                int hash = 0;
                // With hash starting at 0 the shifted terms add nothing, so the result is
                // -1640531527 + Data0; e.g. Data0 = 3 gives -1640531524, and large values wrap
                // silently inside unchecked.
                hash = -1640531527 + (this.Data0 + ((hash << 6) + (hash >> 2)));
                return hash;
            }
        }
        public override int GetHashCode()
        {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// The as cast turns an argument that is not an exception into null, which the typed
        /// overload reports as unequal.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            return this.Equals(obj as System.Exception);
        }
        public bool Equals(System.Exception obj)
        {
            var other = obj as SLAESystemVectorDimentionException;
            // Only the type and Data0 decide equality; message, stack trace and inner exception
            // are not compared, so two throws for the same dimension are equal.
            return other != null && this.Data0 == other.Data0;
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as System.Exception);
        }
    }
    /// <summary>
    /// Выклбрасывается если начальная матрица системы линейных уравнений имеет в одной из строк максимальный элемент равный нулю <br />
    /// Таким образом соответствующие уравнение не является линейным
    /// </summary>
    [System.Serializable]
    public class SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException : System.Exception, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// Row index of the failing row and the column index its maximum search picked; both stay 0
        /// under the parameterless constructor.
        /// </summary>
        internal int rowIndex;
        internal int columnIndex;
        public SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(
            int rowIndex
            , int columnIndex
            )
        {
            this.rowIndex = rowIndex;
            this.columnIndex = columnIndex;
        }
        public SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException()
        {
        }
        /// <summary>
        /// Serialization constructor; the base class restores the Exception state from info.
        /// </summary>
        protected SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException(
              System.Runtime.Serialization.SerializationInfo info
            , System.Runtime.Serialization.StreamingContext context
            ) : base(info, context)
        {
        }
        /// <summary>
        /// Индекс строки с нулевым максимальным элементом
        /// </summary>
        public int Data0 { get { return this.rowIndex; } }
        /// <summary>
        /// Колонка в данной строке с нулевым значением
        /// </summary>
        public int Data1 { get { return this.columnIndex; } }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            unchecked
            {
                int hash = 0;
                // Data1 is mixed in first and its shifted copies are then added together with
                // Data0, so the two indices play different parts in the hash; e.g. with Data1 = 0
                // this step leaves -1640531527.
                hash = -1640531527 + (this.Data1 + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (this.Data0 + ((hash << 6) + (hash >> 2)));
                return hash;
            }
        }
        public override int GetHashCode()
        {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            return this.Equals(obj as System.Exception);
        }
        public bool Equals(System.Exception obj)
        {
            var other = obj as SLAEInitialMatrixHasZeroAsMaxAbsoluteElementException;
            // Equal only when the other object is this type or derives from it, and both the row
            // and the column match.
            return other != null && this.Data0 == other.Data0 && this.Data1 == other.Data1;
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as System.Exception);
        }
    }
    /// <summary>
    /// Выбрасывается при попытке решения плохообусловленной системы
    /// </summary>
    [System.Serializable]
    public class SLAEInitialMatrixCantBeSolvedException : System.Exception, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// Carries no data of its own; only the base Exception state is set.
        /// </summary>
        public SLAEInitialMatrixCantBeSolvedException() : base()
        {

        }
        protected SLAEInitialMatrixCantBeSolvedException(
            System.Runtime.Serialization.SerializationInfo info
            , System.Runtime.Serialization.StreamingContext context
            ) : base(info, context)
        {
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            // Every instance hashes to 0, which agrees with Equals treating all instances of this
            // type as equal.
            return 0;
        }
        public override int GetHashCode()
        {
            return 0;
        }
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            return this.Equals(obj as System.Exception);
        }
        public bool Equals(System.Exception obj)
        {
            // A type test alone decides equality, so any two instances, including those of derived
            // types, are equal whatever their messages.
            return obj is SLAEInitialMatrixCantBeSolvedException;
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as System.Exception);
        }
    }

    /// <summary>
    /// Выбрасывается если входной ответ имеет непреобразуемые свойства
    /// </summary>
    [System.Serializable]
    public class StatisticsAnswerHasInconvertibleProperties : System.Exception, System.Collections.IStructuralEquatable
    {
        public StatisticsAnswerHasInconvertibleProperties() : base()
        {
        }
        protected StatisticsAnswerHasInconvertibleProperties(
            System.Runtime.Serialization.SerializationInfo info
            , System.Runtime.Serialization.StreamingContext context
            ) : base(info, context)
        {
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            // Constant hash, consistent with the type-only equality below.
            return 0;
        }
        public override int GetHashCode()
        {
            return 0;
        }
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            return this.Equals(obj as System.Exception);
        }
        public bool Equals(System.Exception obj)
        {
            // As with the unsolvable-system exception, only the runtime type is checked.
            return obj is StatisticsAnswerHasInconvertibleProperties;
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as System.Exception);
        }
    }
}
