using System;

namespace Agilent.Dalvinor.MfgTools.MfgUtils
{
    /// <summary>
    /// Rounding and comparison helpers of the iteration routines.
    /// </summary>
    public static class MiscUtils
    {
        /// <summary>
        /// Rounds to the given power of ten, halves away from zero: 0 gives a whole number, -6 six
        /// decimals.
        /// </summary>
        public static double pround(double value, int powerOfTen)
        {
            double scale = Math.Pow(10.0, -powerOfTen);
            return Math.Round(value * scale, MidpointRounding.AwayFromZero) / scale;
        }

        /// <summary>
        /// Rounds to the nearest multiple of the resolution; a resolution of 0 leaves the value as
        /// it is.
        /// </summary>
        public static double applyResolution(double value, double resolution)
        {
            if (resolution == 0.0)
            {
                return value;
            }
            return Math.Round(value / resolution, MidpointRounding.AwayFromZero) * resolution;
        }

        public static int sgn(double value)
        {
            return Math.Sign(value);
        }

        public static double maxValue(double a, double b)
        {
            return Math.Max(a, b);
        }

        public static double minValue(double a, double b)
        {
            return Math.Min(a, b);
        }
    }
}
