namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// Names of the two ends of each goniometer radius, *HW_GONIOMETER_RADIUS-0 to -7.
    /// </summary>
    public static class RASRadius
    {
        /// <summary>
        /// Where each radius starts.
        /// </summary>
        public static readonly string[] FromList =
        {
            "GoniometerCenter", "GoniometerCenter", "GoniometerCenter", "GoniometerCenter",
            "GoniometerCenter", "GoniometerCenter", "GoniometerCenter", "GoniometerCenter",
        };

        /// <summary>
        /// Where each radius ends.
        /// </summary>
        public static readonly string[] ToList =
        {
            "Radius0", "Radius1", "Radius2", "Radius3", "Radius4", "Radius5", "Radius6", "Radius7",
        };
    }
}
