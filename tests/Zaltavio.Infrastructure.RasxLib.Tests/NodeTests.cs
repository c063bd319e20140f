/*
 * Round-trip tests for node types. The first builds a RootNode holding a profile, a sample camera
 * image and mapping information, saves it with RasxSerializer and reads it back, checking the
 * hashes, node order, pixels and metadata. The second writes a profile and a detector image with
 * the old folder-based WriteData and ReadData pair and compares what comes back. Each test
 * inherits TempFolder, so it works in its own new directory that Dispose deletes afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;
using Zaltavio.Infrastructure.IO;
using Zaltavio.Infrastructure.RasxLib;

namespace Zaltavio.Infrastructure.RasxLib.Tests
{
    public class NodeTests : TempFolder
    {
        /// <summary>
        /// Two points with two values each: location 10.0 with 5 and 1, then 10.5 with 7 and 1,
        /// plus a sample name and a resolution header. The first test checks the 7 of the second
        /// point after reading back.
        /// </summary>
        private static ProfileNode MakeProfileNode()
        {
            ProfileNode node = new ProfileNode();
            node.ImportRasData(RasxReaderTests.MakeProfile(new[] { new[] { 10.0, 5, 1 }, new[] { 10.5, 7, 1 } },
                "*FILE_SAMPLE", "Si", "*MEAS_SCAN_RESOLUTION_X", "0.01"));
            return node;
        }

        [Fact]
        public void SampleImageAndMappingNodesReadBackThroughRasxSerializer()
        {
            // Each pixel's colour depends on its position (red x*60, green y*100, blue 30; for
            // example (3,2) is 180, 200, 30), so a swapped or shifted pixel after reading back
            // fails the per-pixel check below.
            Bitmap bitmap = new Bitmap(4, 3);
            for (int x = 0; x < 4; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    bitmap.SetPixel(x, y, Color.FromArgb(255, x * 60, y * 100, 30));
                }
            }
            SampleImageNode imageNode = new SampleImageNode() { Image = bitmap };
            imageNode.ImageInfo.GeneralInformation.Comment = "camera";
            imageNode.ImageInfo.Date = new DateTime(2026, 1, 2, 3, 4, 5);
            imageNode.ImageInfo.CenterXInPixels = 320.5;
            imageNode.ImageInfo.LensRatio = "x2";
            imageNode.ImageInfo.SamplingPoints.Add(new SamplingPoint() { Xmm = 1.5, Ymm = -2, Comment = "first", OrderInList = 0 });
            // IsExecute false on the second point checks that a non-default flag survives the
            // round trip.
            imageNode.ImageInfo.SamplingPoints.Add(new SamplingPoint() { Xmm = 3, Ymm = 4.25, IsExecute = false, OrderInList = 1 });
            MappingDataNode mappingNode = new MappingDataNode();
            mappingNode.MappingGeneralInfo.AttachmentHead = "XY-20mm";
            mappingNode.MappingGeneralInfo.ZPosition = "0.5";
            mappingNode.MappingGeneralInfo.PhiPosition = "90";
            mappingNode.MappingGeneralInfo.Memo = "grid";
            RootNode root = new RootNode();
            root.ChildNodes.Add(MakeProfileNode());
            root.ChildNodes.Add(imageNode);
            root.ChildNodes.Add(mappingNode);
            string path = Path.Combine(folder, "mapping.rasx");
            RasxSerializer serializer = new RasxSerializer();
            // SaveToFile reports success as a bool.
            Assert.True(serializer.SaveToFile(path, root));

            RootNode read = serializer.ReadFromFile(path);

            // Saving writes hashes of the contents, so the untouched file must report them both
            // present and matching.
            Assert.True(read.IsHashAvalable);
            Assert.True(read.IsValid);
            Assert.Equal(3, read.ChildNodes.Count);
            ProfileNode profile = Assert.IsType<ProfileNode>(read.ChildNodes[0]);
            Assert.Equal(7, profile.Profile[1][1]);
            SampleImageNode image = Assert.IsType<SampleImageNode>(read.ChildNodes[1]);
            // The name comes from the position: the image is the second child, so it is read from
            // Data1.
            Assert.Equal("Data1", image.Name);
            for (int x = 0; x < 4; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    Assert.Equal(bitmap.GetPixel(x, y).ToArgb(), image.Image.GetPixel(x, y).ToArgb());
                }
            }
            SampleImageInfo info = image.ImageInfo;
            Assert.Equal("camera", info.GeneralInformation.Comment);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), info.Date);
            Assert.Equal(320.5, info.CenterXInPixels);
            Assert.Null(info.CenterYInPixels);
            Assert.Equal("x2", info.LensRatio);
            Assert.Equal(2, info.SamplingPoints.Count);
            Assert.Equal("first", info.SamplingPoints[0].Comment);
            Assert.Equal(4.25, info.SamplingPoints[1].Ymm);
            Assert.False(info.SamplingPoints[1].IsExecute);
            MappingGeneralInfo mapping = Assert.IsType<MappingDataNode>(read.ChildNodes[2]).MappingGeneralInfo;
            Assert.Equal("XY-20mm", mapping.AttachmentHead);
            Assert.Equal("0.5", mapping.ZPosition);
            Assert.Equal("90", mapping.PhiPosition);
            Assert.Equal("grid", mapping.Memo);
        }

#pragma warning disable 612, 618
        [Fact]
        public void LegacyFolderLayoutReadsBackWhatWasWritten()
        {
            ProfileNode profile = MakeProfileNode();
            // The profile is written under a comma-decimal culture and read back in the test's own
            // culture, so the numbers must not depend on the current culture.
            RasxReaderTests.InCommaLocale(() => profile.WriteData(folder, 0));
            ImageNode image = new ImageNode();
            image.ImportRISerializableImage(RasxReaderTests.MakeImage(16, "long int", 4));
            // Both nodes share one folder, and their indices 0 and 1 keep their data apart.
            image.WriteData(folder, 1);

            ProfileNode readProfile = new ProfileNode();
            readProfile.ReadData(folder, 0);
            ImageNode readImage = new ImageNode();
            readImage.ReadData(folder, 1);

            Assert.Equal(profile.Profile, readProfile.Profile);
            Assert.Equal("Si", readProfile.MeasurementConditions.GeneralInformation.SampleName);
            Assert.Equal("0.01", readProfile.MeasurementConditions.ScanInformation.Resolution);
            Assert.Equal(image.Pixels, readImage.Pixels);
            // MakeImage(16) puts "16" in SIZE1, and the detector header must survive the legacy
            // layout as text.
            Assert.Equal("16", readImage.MeasurementConditions.ImageInformation.DTHeader["SIZE1"]);
        }
#pragma warning restore 612, 618
    }
}
