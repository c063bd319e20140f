using System;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    public static class PrecisionExtensions
    {
        public static int CalcPrecision(this double self)
        {
            return CommonFunctions.CalcPrecision(self);
        }

        /// <summary>
        /// Snaps to the nearest multiple of resolution, with halves going away from zero: 2.5 with
        /// resolution 1 gives 3, and -2.5 gives -3. Resolution must be non-zero.
        /// </summary>
        public static double RoundBy(this double self, double resolution)
        {
            return Math.Round(self / resolution, MidpointRounding.AwayFromZero) * resolution;
        }

        //Double to string function with specific format
        //
        // value: self
        // resolution: ex) when value is angle, resolution = 0.001
        // format: format string for string.Format . For example "0.###". when this value is null, this function creates format by "resolution"
        public static string ToStringRoundByResolution(this double self, double resolution, string format)
        {
            self = self.RoundBy(resolution);

            if (format == null)
            {
                format = GetFormat(resolution);
            }

            // Invariant culture keeps the decimal separator as '.'.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, self);
        }

        /// <summary>
        /// Builds a composite format string, e.g. "{0:f3}" for a precision of 3.
        /// </summary>
        public static string GetFormat(double resolution)
        {
            //digit counter
            var precision = resolution.CalcPrecision();
            return "{0:f" + precision.ToString() + "}";
        }
    }

}
