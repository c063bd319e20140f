/*
 * Encodes an image as a single-frame, Zip-compressed, 16-bit grayscale TIFF. SaveToFile creates or
 * overwrites the file and passes the stream to SaveToStream. SaveToStream reads every pixel
 * through GetPixelValue, packs the values into a byte buffer and encodes it with WPF imaging.
 */
using System;
using System.IO;
using System.Dynamic;
using System.Runtime;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Zaltavio.Infrastructure.IO;
using System.Linq.Expressions;

namespace Zaltavio.Infrastructure.RasxLib
{
	public class TIFFSerializer
	{
		private const double DPI = 96;
		/// <summary>
		/// Lets only one SaveToStream call run at a time on the same instance.
		/// </summary>
		private object lockObj = new object();

		//==========================================================================
		// Save Image Data to File
		public bool SaveToFile(string filename, RISerializableImage image)
		{
			bool result = false;
			// FileMode.Create truncates an existing file before writing.
			using (FileStream fs = new FileStream(filename, FileMode.Create))
			{
				result = SaveToStream(fs, image);
			}

			return result;
		}

		//==========================================================================
		// Save Image Data to Stream
		public bool SaveToStream(Stream streamObj, RISerializableImage riImage)
		{
			try
			{
				lock (lockObj)
				{
					// bytes per pixel
					int pixelSize = 2; // Gray16

					// gather data we need
					int width = riImage.Width;
					int height = riImage.Height;
					// Pixels are stored row by row: j is the x coordinate and i is the y
					// coordinate, and each value is cast to 16 bits.
					ushort[] pixels = new ushort[height*width];
					for (int i = 0; i < height; ++i)
					{
						for (int j = 0; j < width; ++j)
						{
							pixels[i * width + j] = (UInt16)riImage.GetPixelValue(j, i);
						}
					}

					// Row size in bytes, so a 100-pixel-wide image has a 200-byte stride.
					int stride = width*pixelSize;
					byte[] pixelData = new byte[height*stride];

					// block copy source to destination
					Buffer.BlockCopy(pixels, 0, pixelData, 0, height*stride);

					// create .net memory-resident bitmap object to serialize
					var bitmap = BitmapSource.Create(width, height, DPI, DPI, PixelFormats.Gray16, BitmapPalettes.WebPalette, pixelData, stride);
					var encoder = new TiffBitmapEncoder();
					encoder.Compression = TiffCompressOption.Zip;
					encoder.Frames.Add(BitmapFrame.Create(bitmap));
					encoder.Save(streamObj);
				}
			}
			catch (Exception ex)
			{
				// Any failure is rethrown as a plain Exception that names the image type and the
				// inner message. Otherwise the method returns true and never returns false.
				throw new Exception(String.Format("Node serializing error.\r\nNode=" + "{0}\r\nError={1}\r\n", riImage.GetType(), ex.Message), ex);
			}

			return true;
		}
	}
}
