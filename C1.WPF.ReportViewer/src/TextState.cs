/*
 * Holds the current text parameters of a PDF content stream and turns them into positioned WPF
 * TextBlocks. GetTextBlock sets FontSize to FontFactor with a render transform that scales back
 * down by the font size, and derives weight, style and a family fallback list from the font's
 * /BaseFont name. Embedded font programs are written once to a per-user folder, named after their
 * SHA-1 hash, and loaded from there. The resulting families are cached in _embeddedFonts, which
 * Clone shares between copies because MemberwiseClone copies only the reference.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

#endregion

namespace C1.WPF.ReportViewer
{
	internal class TextState
	{
		public const double FontFactor = 1000.0f;  // we achieve better accuracy if we scale up the font size

		/// <summary>
		/// Maps installed family names to the same names without spaces. It is built once and
		/// shared by all instances, and keys compare ignoring case.
		/// </summary>
		private static Dictionary<string, string> _fonts;

		private Dictionary<int, EmbeddedFont> _embeddedFonts = new Dictionary<int, EmbeddedFont>();

		public TextState()
		{
			// GetRenderTransform reads Th as a percentage, so 100 means no horizontal stretch.
			Th = 100;
		}

		public double Tc { get; set; }
		public double Tw { get; set; }
		public double Th { get; set; }
		public double Tl { get; set; }
		public double Tfs { get; set; }
		public int Tr { get; set; }
		public double Trise { get; set; }
		public Matrix Tm { get; set; }
		public Matrix Tlm { get; set; }
		public double Offset { get; set; }
		public PdfObject FontObject { get; set; }

		public string GetString(byte[] bytes)
		{
			if (FontObject == null) return PdfEncoding.GetString(bytes);

			return FontObject.Parser.DecodeString(bytes, FontObject);
		}

		public TextBlock GetTextBlock()
		{
			var tb = new TextBlock();
			tb.HorizontalAlignment = HorizontalAlignment.Left;
			tb.VerticalAlignment = VerticalAlignment.Top;
			tb.RenderTransform = GetRenderTransform();
			tb.FontSize = FontFactor;

			if (FontObject != null)
			{
				var bf = FontObject.GetString("/BaseFont");
				if (bf != null)
				{
					// Drops the first character and turns each "#20" into a space; type keeps this
					// full name, including any prefix before '+'.
					bf = bf.Substring(1).Replace("#20", " ");
					var type = bf;

					if (bf.Contains("Bold") || bf.Contains("-Bd") || bf.Contains("Gras"))
						tb.FontWeight = FontWeights.Bold;

					// This test comes after the bold test, so a name matching both ends up
					// SemiBold.
					if (bf.Contains("Demi"))
						tb.FontWeight = FontWeights.SemiBold;

					if (bf.Contains("Italic") || bf.Contains("-It") || bf.Contains("Oblique") || bf.Contains("-Ob") || bf.Contains("Italique"))
						tb.FontStyle = FontStyles.Italic;

					var psIndex = bf.IndexOf('+');
					if (psIndex > -1)
						bf = bf.Substring(psIndex + 1);

					var ffParts = bf.Split(',');
					var ff = ffParts[0].Trim();

					// We'll use the fontName,weight,class as key
					// to embed a font only once
					var fontName = GetFontFamily(ff);
					if (fontName != null) fontName += ",";
					else fontName = "";

					// The key also becomes the FontFamily source, a comma-separated fallback list:
					// the stripped name, the full name, a matching system family if one was found,
					// then the part before the first dash.
					var key = ff + "," + type + "," + fontName + ff.Split('-')[0];
					GetEmbeddedFont(key, tb);
				}
			}

			return tb;
		}

		public TextState Clone()
		{
			var other = (TextState)MemberwiseClone();
			return other;
		}

		#region Font support

		internal bool IsVerticalEncoding()
		{
			if (FontObject == null) return false;
			var encoding = FontObject.GetValue("/Encoding");
			if (encoding == null) return false;
			var name = encoding as string;
			if (name == null) return false;
			// A /Encoding name ending in V makes GetRenderTransform apply Offset along the y axis.
			return name.EndsWith("V");
		}

		Transform GetRenderTransform()
		{
			var m = new Matrix();
			// Example: Tfs 12, Th 100, Trise 0 and Offset 0 give M11 12, M22 -12 and OffsetY 12.
			// After dividing by FontFactor, the 1000-unit text comes out 12 units high and flipped
			// vertically.
			m.M11 = Tfs * (Th / 100.0f);
			m.M22 = -Tfs;
			m.OffsetY = Tfs + Trise;

			if (IsVerticalEncoding())
			{
				m.OffsetY += Offset * m.M22;
			}
			else
			{
				m.OffsetX += Offset * m.M11;
			}

			m.M11 /= FontFactor;
			m.M22 /= FontFactor;

			// m is applied before Tm, because AppendMatrix(a, b) maps a point through a and then
			// through b.
			m = Util.AppendMatrix(m, Tm);

			return new MatrixTransform { Matrix = m };
		}

		string GetFontFamily(string ff)
		{
			if (ff.IndexOf('-') > -1)
			{
				// Longer suffixes go first; otherwise the "-Bold" step would cut "-BoldItalic"
				// down to "Italic".
				ff = ff.Replace("-BoldItalic", string.Empty);
				ff = ff.Replace("-BoldOblique", string.Empty);
				ff = ff.Replace("-Bold", string.Empty);
				ff = ff.Replace("-Demi", string.Empty);
				ff = ff.Replace("-Italic", string.Empty);
				ff = ff.Replace('-', ' ');
			}

			// Use some fonts names that are more recognized
			if (ff.Contains("Times")) return "Times New Roman";
			// Example: "Helvetica-Bold" loses "-Bold" and becomes "Arial".
			if (ff.Contains("Helvetica")) return ff.Replace("Helvetica", "Arial");

			var fonts = GetFonts();

			// Tries, in order, an installed name ignoring case, a name whose spaceless form equals
			// ff exactly, and then containment either way. The first hit in dictionary order wins,
			// and null means no match.
			if (fonts.ContainsKey(ff)) return ff;

			foreach (var fontName in fonts.Keys)
				if (fonts[fontName] == ff)
					return fontName;

			foreach (var fontName in fonts.Keys)
				if (ff.Contains(fonts[fontName]) || fonts[fontName].Contains(ff))
					return fontName;

			return null;
		}

		Dictionary<string, string> GetFonts()
		{
			if (_fonts == null)
			{
				_fonts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (var ff in Fonts.SystemFontFamilies)
				{
					_fonts[ff.Source] = ff.Source.Replace(" ", string.Empty);
				}
			}

			return _fonts;
		}

		bool GetEmbeddedFont(string fontName, TextBlock tb)
		{
			// Weight and style are part of the id, so bold and regular uses of one family get
			// separate cache entries.
			var fontId = string.Format("{0}:{1}:{2}", fontName, tb.FontWeight, tb.FontStyle).GetHashCode();
			EmbeddedFont ef = null;
			if (!_embeddedFonts.TryGetValue(fontId, out ef))
			{
				ef = GetEmbeddedFont(fontName, fontId);
				if (ef != null)
					_embeddedFonts[fontId] = ef;
			}

			if (ef != null)
			{
				ef.Apply(tb);
			}

			return ef != null;
		}

		EmbeddedFont GetEmbeddedFont(string fontName, int fontID)
		{
			// Find the Font File
			var fd = FontObject.GetPdfObject("/FontDescriptor");
			if (fd == null)
			{
				// When the font itself has no descriptor, the first descendant font that has one
				// is used.
				var df = PdfObject.Dereference(FontObject.GetValue("/DescendantFonts")) as List<object>; // PdfArray
				if (df != null)
				{
					foreach (var o in df)
					{
						if (o is PdfObject)
						{
							fd = ((PdfObject)o).GetPdfObject("/FontDescriptor");
							if (fd != null)
								break;
						}
					}
				}
			}

			PdfObject f = null;
			if (fd != null)
			{
				// The three font file keys are tried in this order; if none is found, EmbeddedFont
				// uses only the family name.
				f = fd.GetPdfObject("/FontFile") ?? fd.GetPdfObject("/FontFile2") ?? fd.GetPdfObject("/FontFile3");
			}

			// Create the embedded font
			return new EmbeddedFont(fontName, fontID, f);
		}

		class EmbeddedFont
		{
			private FontFamily _fontFamily;

			public EmbeddedFont(string fontName, int fontID, PdfObject fontFile)
			{
				_fontFamily = new FontFamily(fontName);
				if (fontFile == null) return;

				try
				{
					// Get the Font File
					var appPath = Environment.GetFolderPath    (Environment.SpecialFolder.ApplicationData);
					appPath = System.IO.Path.Combine(appPath, "C1Fonts");
					var data = fontFile.GetStreamData();

					// Create a unique Name only based on the stream data
					var crc = new SHA1CryptoServiceProvider (). ComputeHash (data);
					// The hash text is dash-separated hex pairs, so identical font data maps to
					// the same file and is written only once.
					string md5 = BitConverter.ToString (crc);

					// Write the file (Generates Unique File Name)
					var fi = System.IO.Path.Combine(appPath, GetFileName(fontName) + md5 + ".ttf");

					if (!File.Exists(fi))
					{
						if (!Directory.Exists(appPath))
						{
							Directory.CreateDirectory(appPath);
						}

						File.WriteAllBytes(fi, data);
					}

					// Create the embedded font URI
					var uri = string.Format("file:///{0}/#{1}", appPath, fontName);
					// Replaced below by the first family found in the written file, if there is
					// one.
					_fontFamily = new FontFamily(uri);

					// Check the first embedded font
					foreach (var familyType in Fonts.GetFontFamilies(fi))
					{
						_fontFamily = familyType;
						break;
					}
				}
				catch (System.Security.SecurityException)
				{
					// Using partial trust: will not embed fonts			
				}
			}

			public void Apply(TextBlock tb)
			{
				tb.FontFamily = _fontFamily;
			}

			private static string GetFileName(string name)
			{
				foreach (var c in System.IO.Path.GetInvalidFileNameChars())
					name = name.Replace(c, '_');
				return name;
			}
		}

		#endregion
	}
}
