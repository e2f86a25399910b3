/*
 * Names three regression kinds: linear, logarithmic and power.
 */
using System.Drawing.Drawing2D;

namespace BraviRix.Utilities.Regression
{
    public enum RegressionType
    {
        Linear,
        Logarithmic,
        Power
    }
}
