using System;

namespace NumericalData.SolvationMethods
{
    public partial class SimpleExplicitSolvationMethod
    {

        #region Methods public :

        public override Tuple<Vector, int> Iterate(double accur, bool startIsZero, int maxIterations, Matrix startMatr, Vector startVec)
        {  //метод простых итераций с постоянным шагом
            // The fixed step is the adaptive method's starting step, the reciprocal of the
            // Frobenius norm of the matrix.
            double tau = 1 / Rates.FrobeniusRate(startMatr);

            SquareMatrix E = MatrixGenerators<SquareMatrix>.IdentityMatrix(startMatr.ColumnsNumber);

            // x = (E - tau*A)x + tau*b
            return base.Iterate(accur, startIsZero, maxIterations, E - tau * startMatr, tau * startVec);
        }

        #endregion

    }
}
