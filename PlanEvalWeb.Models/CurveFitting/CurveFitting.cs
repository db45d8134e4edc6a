using System.Collections.Generic;
using System.Linq;

namespace CurveFitting
{
    /// <summary>
    /// Stored as its integer in ValueFunction.FunctionType; Polynomial, the default for new functions, comes first.
    /// </summary>
    public enum FunctionType
    {
        Polynomial,
        PiecewiseLinear
    }

    public struct PointD
    {
        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public interface ICurveFitFunction
    {
        double GetYValue(double x);
    }

    public static class CurveFitFunctionFactory
    {
        public static ICurveFitFunction Create(FunctionType type, List<PointD> points)
        {
            var sorted = points.OrderBy(p => p.X).ToList();
            return type == FunctionType.PiecewiseLinear ? (ICurveFitFunction)new PiecewiseLinearFunction(sorted) : new PolynomialFunction(sorted);
        }
    }

    /// <summary>
    /// The polynomial of degree n - 1 through all n points, evaluated in Lagrange form.
    /// </summary>
    public class PolynomialFunction : ICurveFitFunction
    {
        private readonly List<PointD> _points;

        public PolynomialFunction(List<PointD> points)
        {
            _points = points;
        }

        public double GetYValue(double x)
        {
            double y = 0;
            for (int i = 0; i < _points.Count; i++)
            {
                double term = _points[i].Y;
                for (int j = 0; j < _points.Count; j++)
                {
                    if (j != i)
                    {
                        term *= (x - _points[j].X) / (_points[i].X - _points[j].X);
                    }
                }
                y += term;
            }
            return y;
        }
    }

    /// <summary>
    /// Straight lines between the points in order of x; the first and last lines go on beyond the ends.
    /// </summary>
    public class PiecewiseLinearFunction : ICurveFitFunction
    {
        private readonly List<PointD> _points;

        public PiecewiseLinearFunction(List<PointD> points)
        {
            _points = points;
        }

        public double GetYValue(double x)
        {
            int i = 1;
            while (i < _points.Count - 1 && x > _points[i].X)
            {
                i++;
            }
            PointD left = _points[i - 1], right = _points[i];
            return left.Y + (right.Y - left.Y) * (x - left.X) / (right.X - left.X);
        }
    }
}
