using System;

namespace Zaltavio.Infrastructure.IO
{
    /// <summary>
    /// Functions shared by the readers and writers.
    /// </summary>
    public static class CommonFunctions
    {
        /// <summary>
        /// How many decimals a resolution has: 0.01 gives 2, 0.005 gives 3, 1 gives 0.
        /// </summary>
        /// <param name="resolution">Resolution of a value.</param>
        /// <returns>Number of decimals, 15 at most.</returns>
        public static int CalcPrecision(double resolution)
        {
            int precision = 0;
            // The tolerance scales with the resolution, so the binary rounding error in 0.1 still
            // stops at 1. A resolution of 0 returns 0 at once.
            while (precision < 15 && Math.Abs(resolution - Math.Round(resolution, precision)) > Math.Abs(resolution) * 1e-9)
            {
                precision++;
            }
            return precision;
        }
    }
}
