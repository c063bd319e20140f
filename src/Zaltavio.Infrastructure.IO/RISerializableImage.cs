using System;
using System.Globalization;

namespace Zaltavio.Infrastructure.IO
{
    /// <summary>
    /// One detector image: its RAS header, its d*TREK header and its pixels.
    /// </summary>
    public class RISerializableImage
    {
        /// <summary>
        /// RAS header keys and values.
        /// </summary>
        public SerializableSortedDictionary<string, string> Header { get; set; }

        /// <summary>
        /// d*TREK image header keys and values.
        /// </summary>
        public SerializableDictionary<string, string> DTHeader { get; set; }

        /// <summary>
        /// Pixels row by row, little-endian, of the type that the d*TREK header names.
        /// </summary>
        public byte[] Pixels { get; set; }

        /// <summary>
        /// Estimated standard deviations of the pixels, laid out as Pixels.
        /// </summary>
        public byte[] PixelEsds { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public RISerializableImage()
        {
            // Pixels and PixelEsds stay null until a reader sets them.
            Header = new SerializableSortedDictionary<string, string>();
            DTHeader = new SerializableDictionary<string, string>();
        }

        /// <summary>
        /// Number of pixels in a row.
        /// </summary>
        public int Width
        {
            get
            {
                int width = 0, height = 0;
                // The header is parsed again on every call, and a missing SIZE1 gives 0.
                GetDetectorDimension(DTHeader, ref width, ref height);
                return width;
            }
        }

        /// <summary>
        /// Number of rows.
        /// </summary>
        public int Height
        {
            get
            {
                int width = 0, height = 0;
                GetDetectorDimension(DTHeader, ref width, ref height);
                return height;
            }
        }

        /// <summary>
        /// Reads the image size from the d*TREK keys SIZE1 (width) and SIZE2 (height).
        /// </summary>
        /// <param name="dtHeader">d*TREK image header.</param>
        /// <param name="width">Set when SIZE1 is there.</param>
        /// <param name="height">Set when SIZE2 is there.</param>
        public static void GetDetectorDimension(SerializableDictionary<string, string> dtHeader, ref int width, ref int height)
        {
            string value;
            if (dtHeader.TryGetValue("SIZE1", out value))
            {
                // TryParse writes 0 when it fails. A SIZE1 that is present but not a number gives
                // 0 rather than keeping the caller's value.
                int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out width);
            }
            if (dtHeader.TryGetValue("SIZE2", out value))
            {
                int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out height);
            }
        }

        /// <summary>
        /// The pixel type that the d*TREK key Data_type names.
        /// </summary>
        /// <param name="dtHeader">d*TREK image header.</param>
        /// <returns>The type, or null when the key is not there.</returns>
        public static string GetValueType(SerializableDictionary<string, string> dtHeader)
        {
            string type;
            // TryGetValue leaves type null when the key is missing.
            dtHeader.TryGetValue("Data_type", out type);
            return type;
        }

        /// <summary>
        /// Size of a pixel of the given d*TREK type.
        /// </summary>
        /// <param name="type">d*TREK Data_type.</param>
        /// <returns>Number of bytes, 0 for an unknown type.</returns>
        public static int GetBytesPerPixel(string type)
        {
            // A null type falls to default and gives 0.
            switch (type)
            {
                case "unsigned short int":
                    return 2;
                case "long int":
                case "unsigned long int":
                case "float IEEE":
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Value of one pixel.
        /// </summary>
        /// <param name="x">Column.</param>
        /// <param name="y">Row.</param>
        /// <returns>The value, or 0 for an unknown pixel type.</returns>
        public double GetPixelValue(int x, int y)
        {
            string type = GetValueType(DTHeader);
            // For example, with 100 pixels per row and "unsigned short int", pixel (3, 2) starts
            // at byte (2 * 100 + 3) * 2 = 406. Width parses the header again here.
            int offset = (y * Width + x) * GetBytesPerPixel(type);
            // For an unknown type the offset is 0, and Pixels is not read at all.
            switch (type)
            {
                case "unsigned short int":
                    return BitConverter.ToUInt16(Pixels, offset);
                case "long int":
                    // "long int" is read as a signed 4-byte value, matching GetBytesPerPixel.
                    return BitConverter.ToInt32(Pixels, offset);
                case "unsigned long int":
                    return BitConverter.ToUInt32(Pixels, offset);
                case "float IEEE":
                    return BitConverter.ToSingle(Pixels, offset);
                default:
                    return 0;
            }
        }
    }
}
