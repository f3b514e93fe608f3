/*
 * Holds an RGBA pixel image in one byte array laid out so that PngCodec.Encode can read it row by
 * row. Each row starts with six prefix bytes written by SetSize, followed by four bytes per pixel
 * in red, green, blue, alpha order. GetPixelIndex maps a column and row onto that layout, and
 * every pixel accessor goes through it. GetStream and ImageSource encode the current pixels anew
 * on each call.
 */
#region Using Directives

using System;
using System.IO;
using System.Windows.Media;

#endregion

namespace C1.WPF.ReportViewer
{
	// Based on the Report2007 bitmap.
	internal class Bitmap
	{
		/// <summary>
		/// Number of bytes before the first pixel of each row; PngCodec reads the byte at offset
		/// _rowExtra - 1 as the row's filter byte.
		/// </summary>
		internal const int _rowExtra = 6;

		private int _width;
		private int _height;
		private int _rowLength;
		/// <summary>
		/// Rows of _rowLength bytes each, plus four trailing bytes; GetImageData hands out this
		/// same array, so writes through it change the pixels.
		/// </summary>
		private byte[] _buffer;

		public Bitmap(int width, int height)
		{
			SetSize(width, height);
		}

		public void SetSize(int width, int height)
		{
			// Four bytes per pixel plus the six-byte row prefix; for example, width 10 gives 46.
			_rowLength = (width << 2) + RowExtra;

			_width = Math.Max(0, width);
			_height = Math.Max(0, height);
			_buffer = new byte[_rowLength * height + 4];

			// Set the flag bytes
			for (int y = 0; y < _height; y++)
			{
				int pos = y * _rowLength;

				_buffer[pos + 0] = 0;       // PNG filter method for this row

				// The length 4*width+1 counts the byte at offset 5 and the pixel bytes after it.
				// Offsets 1 to 4 hold this length and its one's complement, matching the LEN/NLEN
				// pair of a deflate stored block.
				byte[] len = BitConverter.GetBytes((ushort)(_rowLength - 5));
				_buffer[pos + 1] = len[0];  // length in two byte format
				_buffer[pos + 2] = len[1];
				_buffer[pos + 3] = (byte)~len[0];
				_buffer[pos + 4] = (byte)~len[1];

				// padding
				_buffer[pos + 5] = 0;
			}
		}

		public int Width { get { return _width; } }
		public int Height { get { return _height; } }

		public Color GetPixel(int col, int row)
		{
			if (col < 0 || col >= _width)
				throw new System.IndexOutOfRangeException("Column must be greater than 0 and less than the Width");

			if (row < 0 || row >= _height)
				throw new System.IndexOutOfRangeException("Row must be greater than 0 and less than the Height");

			int pos = GetPixelIndex(col, row);
			// Bytes are stored as R, G, B, A, while Color.FromArgb takes alpha first.
			return Color.FromArgb(_buffer[pos + 3], _buffer[pos + 0], _buffer[pos + 1], _buffer[pos + 2]);
		}

		public Color GetInterpolatedPixel(double x, double y)
		{
			// Coordinates are clamped to the image. On the last column or row, the right and lower
			// neighbours fall back to the edge pixel.
			int xi = Math.Max(0, Math.Min((int)Math.Floor(x), this.Width - 1));
			int yi = Math.Max(0, Math.Min((int)Math.Floor(y), this.Height - 1));

			int pos1 = GetPixelIndex(xi, yi);
			int pos2 = GetPixelIndex(Math.Min(xi + 1, this.Width - 1), yi);
			int pos3 = GetPixelIndex(xi, Math.Min(yi + 1, this.Height - 1));
			int pos4 = GetPixelIndex(Math.Min(xi + 1, this.Width - 1), Math.Min(yi + 1, this.Height - 1));
			double dx = x - Math.Floor(x);
			double dy = y - Math.Floor(y);
			double dxyMul = (dx * dy);

			Func<byte, byte, byte, byte, byte> interpolateColorComponent = (byte ctl, byte ctr, byte cbl, byte cbr) =>
			{
				// These are the bilinear weights (1-dx)(1-dy), dx(1-dy), (1-dx)dy and dx*dy
				// multiplied out. For x 1.25 and y 0.5 they are 0.375, 0.125, 0.375 and 0.125, and
				// the weighted sum is truncated to a byte.
				return (byte)(ctl * (1.0 - dx - dy + dxyMul) + ctr * (dx - dxyMul) + cbl * (dy - dxyMul) + cbr * dxyMul);
			};

			return Color.FromArgb(
				interpolateColorComponent(_buffer[pos1 + 3], _buffer[pos2 + 3], _buffer[pos3 + 3], _buffer[pos4 + 3]),
				interpolateColorComponent(_buffer[pos1 + 0], _buffer[pos2 + 0], _buffer[pos3 + 0], _buffer[pos4 + 0]),
				interpolateColorComponent(_buffer[pos1 + 1], _buffer[pos2 + 1], _buffer[pos3 + 1], _buffer[pos4 + 1]),
				interpolateColorComponent(_buffer[pos1 + 2], _buffer[pos2 + 2], _buffer[pos3 + 2], _buffer[pos4 + 2]));
		}

		public void SetPixel(int col, int row, Color color)
		{
			SetPixel(col, row, color.R, color.G, color.B, color.A);
		}

		public void SetPixel(int col, int row, byte red, byte green, byte blue, byte alpha)
		{
			if (col < 0 || col >= _width)
				throw new System.IndexOutOfRangeException("Column must be greater than 0 and less than the Width");

			if (row < 0 || row >= _height)
				throw new System.IndexOutOfRangeException("Row must be greater than 0 and less than the Height");

			int pos = GetPixelIndex(col, row);
			_buffer[pos] = red;
			_buffer[pos + 1] = green;
			_buffer[pos + 2] = blue;
			_buffer[pos + 3] = alpha;
		}

		public MemoryStream GetStream()
		{
			var mem = new MemoryStream();
			// Encodes without compression or checksum, then copies the PNG into a new stream that
			// is rewound for the caller.
			using (Stream png = PngCodec.Encode(this, false, false))
			{
				var data = new byte[png.Length];
				png.Read(data, 0, data.Length);
				mem.Write(data, 0, data.Length);
			}
			mem.Position = 0;
			return mem;
		}

		#region Internal Members

		internal byte[] GetImageData()
		{
			return _buffer;
		}

		internal int RowExtra
		{
			get { return _rowExtra; }
		}

		internal int GetPixelIndex(int col, int row)
		{
			// Example: width 10 (row length 46), column 2, row 1 gives 46 + 8 + 6 = 60.
			return _rowLength * row + (col << 2) + _rowExtra;
		}

		/// <summary>
		/// Each read encodes the bitmap again and returns a new BitmapImage.
		/// </summary>
		public System.Windows.Media.ImageSource ImageSource
		{
			get
			{
				var img = new System.Windows.Media.Imaging.BitmapImage();
				img.BeginInit();
				img.StreamSource = GetStream();
				img.EndInit();
				return img;
			}
		}

		#endregion
	}
}
