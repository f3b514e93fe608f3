/*
 * Turns a Bitmap's row-prefixed RGBA buffer into a PNG stream. Encode first picks the color type.
 * Unless compress and useChecksum are both false, it streams each row's filter byte and the needed
 * channel bytes through a C1ZStreamWriter, splits off the first two output bytes as a header, and
 * passes both parts to PngStream. With both flags false, the Bitmap buffer goes to PngStream as it
 * is, with a null header. The public overloads default both flags to true.
 */
#region Using Directives

using System;
using System.IO;
using C1.C1Zip;

#endregion

namespace C1.WPF.ReportViewer
{
	/// <summary>
	/// Class representing an interlaced Portable Network Graphics (PNG, GIF like file format 
	/// without unenforceable patent restrictions) image.
	/// </summary>
	internal static class PngCodec
	{
		#region Enumerations

		/// <summary>
		/// Values match the PNG color type codes.
		/// </summary>
		internal enum ColorTypeEnum : byte
		{
			GrayScale = 0,
			TrueColor = 2,
			Indexed = 3,
			GrayScaleAlpha = 4,
			TrueColorAlpha = 6
		}

		#endregion

		#region PNG Chunk Name Constants

		internal const string IHDR = "IHDR";
		internal const string PLTE = "PLTE";
		internal const string IDAT = "IDAT";
		internal const string IEND = "IEND";
		internal const string tRNS = "tRNS";
		internal const string bKGD = "bKGD";

		#endregion

		#region PNG General Info

		internal static byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		#endregion

		#region public members

		public static Stream Encode(Bitmap bmp)
		{
			return Encode(bmp, true);
		}

		public static Stream Encode(Bitmap bmp, bool compress)
		{
			return Encode(bmp, compress, true);
		}

		#endregion
		#region internal members

		internal static Stream Encode(Bitmap bmp, bool compress, bool useChecksum)
		{
			byte[] imageData = bmp.GetImageData();
			int width = bmp.Width;
			int height = bmp.Height;

			// Only a compressing call tries to drop channels; otherwise all four bytes per pixel
			// are kept.
			ColorTypeEnum colorType = compress ? GetOptimalColorType(imageData, width, height) : ColorTypeEnum.TrueColorAlpha;

			byte[] header = null;

			// Compress the byte array
			if (compress || useChecksum)
			{
				var outStream = new MemoryStream(imageData.Length / 2);
				var zstream = new C1ZStreamWriter(outStream, compress ? CompressionLevelEnum.DefaultCompression : CompressionLevelEnum.NoCompression);

				switch (colorType)
				{
					case ColorTypeEnum.TrueColor:
					case ColorTypeEnum.TrueColorAlpha:
						{
							int bytes = colorType == ColorTypeEnum.TrueColorAlpha ? 4 : 3;
							for (int row = 0, pos = 0; row < height; row++)
							{
								// pos moves from a row's start to its filter byte at offset 5,
								// then on to the first pixel. After 4*width more bytes it sits at
								// the start of the next row.
								pos += bmp.RowExtra - 1;
								zstream.WriteByte(imageData[pos++]);
								for (int col = 0; col < width; col++)
								{
									// TrueColor writes red, green and blue and drops the alpha
									// byte, which GetOptimalColorType has found to be 255 for
									// every pixel.
									zstream.Write(imageData, pos, bytes);
									pos += 4;
								}
							}

							break;
						}

					case ColorTypeEnum.GrayScale:
					case ColorTypeEnum.GrayScaleAlpha:
						{
							int take = colorType == ColorTypeEnum.GrayScaleAlpha ? 2 : 1;
							for (int row = 0, pos = 0; row < height; row++)
							{
								pos += bmp.RowExtra - 1;
								zstream.WriteByte(imageData[pos++]);
								for (int col = 0; col < width; col++)
								{
									// Offset 2 is the blue byte, which equals red and green for
									// every pixel whenever a gray type was chosen; GrayScaleAlpha
									// also takes the alpha byte after it.
									zstream.Write(imageData, pos + 2, take);
									pos += 4;
								}
							}

							break;
						}
				}

				zstream.Close();

				var zdata = outStream.ToArray();
				// The first two bytes of the writer's output are kept apart as the header, and
				// imageData becomes the remainder.
				header = new byte[] { zdata[0], zdata[1] };
				imageData = new byte[zdata.Length - 2];
				Buffer.BlockCopy(zdata, 2, imageData, 0, imageData.Length);
			}

			return new PngStream(imageData, header, width, height, (byte)colorType, useChecksum);
		}

		private static ColorTypeEnum GetOptimalColorType(byte[] data, int width, int height)
		{
			bool useColor = false;
			bool useAlpha = false;

			// Reduce the stored PNG to gray if possible
			for (int row = 0, pos = 0; row < height; row++)
			{
				pos += Bitmap._rowExtra;
				for (int col = 0; col < width; col++)
				{
					if (!useColor)
						if (data[pos] != data[pos + 1] || data[pos] != data[pos + 2])
							useColor = true;

					if (!useAlpha)
						if (data[pos + 3] != 255)
							useAlpha = true;

					// The flags only ever turn on, so once both are set the result is fixed.
					if (useColor && useAlpha)
						break;

					pos += 4;
				}
			}

			// Example: if every pixel has equal R, G and B and alpha 255, the result is GrayScale;
			// a single pixel with alpha 128 makes it GrayScaleAlpha.
			if (!useColor)
				return useAlpha ? ColorTypeEnum.GrayScaleAlpha : ColorTypeEnum.GrayScale;

			return useAlpha ? ColorTypeEnum.TrueColorAlpha : ColorTypeEnum.TrueColor;
		}

		#endregion
	}
}
