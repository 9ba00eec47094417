/*
 * Declares three attributes that carry data for reflection: one labels a property with a name
 * string (as on Answer's IterationsNumber), one labels a class with a name string, and one
 * attaches to a class a function that builds a SquareMatrix from an int and a double.
 */
using NumericalData;
using NumericalData.Attributes;
using System;

namespace NumericalData.Attributes
{
    [System.Serializable]
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class PropertyAnalysisWorkName : System.Attribute
    {
        internal string name;
        public PropertyAnalysisWorkName(string name)
        {
            this.name = name;
        }
    }
    [System.Serializable]
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class SolvationMethodAnalysisWorkName : System.Attribute
    {
        internal string name;
        public SolvationMethodAnalysisWorkName(string name)
        {
            this.name = name;
        }
    }
    [System.Serializable]
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class CompatibleMatrixGeneratorMethod : System.Attribute
    {
        internal Func<int, double, SquareMatrix> meth;
        public CompatibleMatrixGeneratorMethod(Func<int, double, SquareMatrix>  meth)
        {
            this.meth = meth;
        }
    }
}
