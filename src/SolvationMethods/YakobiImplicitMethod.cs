using NumericalData.Systems;
using System;

namespace NumericalData.SolvationMethods
{
    public partial class YakobiImplicitMethod
    {

        #region Methods public :

        public override Answer Solve(SLAE system, double accur, bool startIsZero, int maxIterations)
        {
            // x = Bx + d on the reduced system; the mistake is the residual of the original one.
            Tuple<SquareMatrix, Vector> reduced = CalculateBMatrixAndBVectorWithYakobiMethod(system);
            return ResidualAnswer(system, Iterate(accur, startIsZero, maxIterations, reduced.Item1, reduced.Item2), accur);
        }

        #endregion

    }
}
