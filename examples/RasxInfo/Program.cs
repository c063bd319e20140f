/*
 * Reads one .rasx file with RasxReader, reports its two flags, each profile's sample, scan axis
 * and first rows, and each image's size, then optionally writes through the same reader to a
 * second path. Main returns 1 on missing arguments, an unreadable input or a failed write, and 0
 * otherwise.
 */
using System;
using Zaltavio.Infrastructure.IO;
using Zaltavio.Infrastructure.RasxLib;

namespace RasxInfo
{
    /// <summary>
    /// Prints what a .rasx file holds and, given a second path, saves it there.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Only the input path is required; a second argument turns on the save step.
            if (args.Length < 1)
            {
                Console.WriteLine("usage: RasxInfo.exe file.rasx [copy.rasx]");
                return 1;
            }

            RasxReader reader = new RasxReader();
            if (!reader.Open(args[0]))
            {
                Console.WriteLine("cannot read " + args[0]);
                return 1;
            }
            Console.WriteLine("IsHashAvalable: " + reader.IsHashAvalable + ", IsValid: " + reader.IsValid);

            for (int i = 0; i < reader.GetNumberOfData(); i++)
            {
                RIData data = reader.DataList[i];
                string sample, axis;
                // Should TryGetValue leave a string null, that field prints blank, since string
                // concatenation renders null as empty.
                data.Header.TryGetValue("*FILE_SAMPLE", out sample);
                data.Header.TryGetValue("*MEAS_SCAN_AXIS_X", out axis);
                int points = data.Profile.GetNumberOfPoints();
                Console.WriteLine("Profile " + i + ": sample " + sample + ", scan axis " + axis + ", " + points + " points");
                // Caps the sample at three rows: 500 points print three rows, 2 points print two,
                // 0 print none.
                for (int p = 0; p < Math.Min(points, 3); p++)
                {
                    // Each row is the point's location followed by one tab-separated column per
                    // value.
                    string line = "  " + data.Profile.GetLocation(p);
                    for (int v = 0; v < data.Profile.GetNumberOfValues(); v++)
                    {
                        line += "\t" + data.Profile.GetValue(p, v);
                    }
                    Console.WriteLine(line);
                }
            }

            for (int i = 0; i < reader.GetNumberOfImageData(); i++)
            {
                RISerializableImage image = reader.GetImageData(i);
                Console.WriteLine("Image " + i + ": " + image.Width + " x " + image.Height);
            }

            if (args.Length > 1)
            {
                // Write runs on the same reader that opened the first path, after all printing is
                // done.
                if (!reader.Write(args[1]))
                {
                    Console.WriteLine("cannot write " + args[1]);
                    return 1;
                }
                Console.WriteLine("saved " + args[1]);
            }
            return 0;
        }
    }
}
