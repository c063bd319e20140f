namespace Zaltavio.Infrastructure.IO
{
    /// <summary>
    /// One measured profile: its RAS header and its points.
    /// </summary>
    public class RIData
    {
        /// <summary>
        /// RAS header keys and values.
        /// </summary>
        public SerializableSortedDictionary<string, string> Header { get; set; }

        /// <summary>
        /// Measured points.
        /// </summary>
        public RIProfile Profile { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public RIData()
        {
            // Both members start non-null, so readers can fill the header and size the profile
            // without checks.
            Header = new SerializableSortedDictionary<string, string>();
            Profile = new RIProfile();
        }
    }

    /// <summary>
    /// Points of a profile, each a location and the same number of values.
    /// </summary>
    public class RIProfile
    {
        /// <summary>
        /// The arrays start empty rather than null, so both counts are 0 before SetNumberOfPoints
        /// is called.
        /// </summary>
        private double[] locations = new double[0];
        private double[,] values = new double[0, 0];

        /// <summary>
        /// The profile's text when it was not parsed into points.
        /// </summary>
        public string ProfileString { get; set; }

        /// <summary>
        /// Sets the size of the profile; every location and value becomes 0.
        /// </summary>
        /// <param name="points">Number of points.</param>
        /// <param name="valuesPerPoint">Number of values of each point.</param>
        public void SetNumberOfPoints(int points, int valuesPerPoint)
        {
            // Fresh arrays are made, so earlier points and values are dropped, not kept or
            // resized.
            locations = new double[points];
            values = new double[points, valuesPerPoint];
        }

        /// <summary>
        /// Number of points.
        /// </summary>
        public int GetNumberOfPoints()
        {
            return locations.Length;
        }

        /// <summary>
        /// Number of values of each point.
        /// </summary>
        public int GetNumberOfValues()
        {
            // Dimension 1 holds the values per point. With 0 points it still gives the count
            // passed to SetNumberOfPoints, e.g. (0, 3) gives 3.
            return values.GetLength(1);
        }

        /// <summary>
        /// Location of a point.
        /// </summary>
        public double GetLocation(int point)
        {
            return locations[point];
        }

        /// <summary>
        /// Sets the location of a point.
        /// </summary>
        public void SetLocation(double location, int point)
        {
            // The value comes before the index here, unlike GetLocation. An index outside the
            // points throws IndexOutOfRangeException.
            locations[point] = location;
        }

        /// <summary>
        /// One value of a point.
        /// </summary>
        public double GetValue(int point, int index)
        {
            return values[point, index];
        }

        /// <summary>
        /// Sets one value of a point.
        /// </summary>
        public void SetValue(double value, int point, int index)
        {
            // Both indexes are checked by the array, so an index outside the size set by
            // SetNumberOfPoints throws.
            values[point, index] = value;
        }
    }
}
