/*
 * Static helpers for copying streams, multiplying and inverting affine matrices, parsing numbers
 * leniently and creating a BitmapImage from a stream.
 */
#region Using Directives

using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;

#endregion

namespace C1.WPF.ReportViewer
{
	internal static class Util
	{
		public static void CopyTo(Stream source, Stream destination)
		{
			int read;
			byte[] buf = new byte[4096];
			// Copies in 4096-byte chunks until Read returns 0; neither stream is rewound or
			// closed.
			while ((read = source.Read(buf, 0, buf.Length)) != 0)
				destination.Write(buf, 0, read);
		}

		#region Matrix support

		public static Matrix AppendMatrix(Matrix matrix1, Matrix matrix2)
		{
			// Row-vector product matrix1 times matrix2, so a point is transformed by matrix1 first
			// and then by matrix2.
			return new Matrix(
				matrix1.M11 * matrix2.M11 + matrix1.M12 * matrix2.M21,
				matrix1.M11 * matrix2.M12 + matrix1.M12 * matrix2.M22,
				matrix1.M21 * matrix2.M11 + matrix1.M22 * matrix2.M21,
				matrix1.M21 * matrix2.M12 + matrix1.M22 * matrix2.M22,
				matrix1.OffsetX * matrix2.M11 + matrix1.OffsetY * matrix2.M21 + matrix2.OffsetX,
				matrix1.OffsetX * matrix2.M12 + matrix1.OffsetY * matrix2.M22 + matrix2.OffsetY);
		}

		public static Matrix GetInverse(this Matrix m)
		{
			var determinant = m.M11 * m.M22 - m.M12 * m.M21;
			// With a zero determinant, double division yields infinite or NaN entries rather than
			// an exception.
			var invDeterminant = 1 / determinant;

			return new Matrix(
				m.M22 * invDeterminant, -m.M12 * invDeterminant,
				-m.M21 * invDeterminant, m.M11 * invDeterminant,
				(m.M21 * m.OffsetY - m.OffsetX * m.M22) * invDeterminant,
				(m.OffsetX * m.M12 - m.M11 * m.OffsetY) * invDeterminant);
		}

		#endregion

		#region Parsing support

		public static double ParseDouble(object obj)
		{
			double d;
			if (TryParseDouble(obj, out d))
				return d;
			throw new Exception("Cannot parse double.");
		}

		public static bool TryParseDouble(object obj, out double d)
		{
			if (obj is float || obj is int)
			{
				d = Convert.ToDouble(obj);
				return true;
			}
			if (obj is double)
			{
				d = (double)obj;
				return true;
			}
			// Other types, such as long or decimal, are parsed from ToString with invariant
			// culture and NumberStyles.Any, so "1,000" gives 1000. A null obj throws at ToString.
			return Double.TryParse(obj.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d);
		}

		#endregion

		#region ImageSource creation

		public static ImageSource CreateImageSource(Stream stream)
		{
			var bmp = new BitmapImage();
			bmp.BeginInit();
			bmp.StreamSource = stream;
			bmp.EndInit();
			return bmp;
		}

		#endregion
	}
}
