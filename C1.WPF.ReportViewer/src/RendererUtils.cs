/*
 * Turns PDF drawing and annotation data into WPF objects and turns PDF string bytes into text.
 * GraphicsState carries the current brushes, stroke settings, transform, target canvas and a list
 * of path points in which NaN points split figures. The points become either parsed XAML path
 * markup or a PathGeometry, and clipping nests a new clipped canvas that later drawing goes into.
 * NavigateLinkEventArgs reads a link annotation's action and destination entries into a URI and a
 * zero-based page index. PdfEncoding's constructor reads a font's /Encoding, /Differences and
 * /ToUnicode CMap into lookup tables, and ToString applies them to raw bytes in a fixed order,
 * with the static GetString as the fallback when no font data applies.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Ink;
using System.IO;
using System.Text;

namespace C1.WPF.ReportViewer
{
	/// <summary>
	/// Holds the mutable drawing state. Clone copies every field shallowly, so clones share
	/// brushes, Canvas and StrokeDashArray, and only Path gets its own list.
	/// </summary>
	internal class GraphicsState
	{
		/// <summary>
		/// Fill and stroke both start as the shared black brush from PdfPageElement.
		/// </summary>
		public SolidColorBrush Fill = PdfPageElement._brBlack;
		public SolidColorBrush Stroke = PdfPageElement._brBlack;
		public double StrokeThickness = 1.0;
		public PenLineCap StrokeLineCap;
		public PenLineJoin StrokeLineJoin = PenLineJoin.Bevel;
		public double StrokeMiterLimit = 10.0;
        public double StrokeDashOffset { get; set; }
        /// <summary>
        /// Each new instance gets its own empty collection, but Clone passes the same instance on
        /// to the copy.
        /// </summary>
        public DoubleCollection StrokeDashArray = new DoubleCollection();
		public ColorSpace FillColorSpace { get; set; }
		public ColorSpace StrokeColorSpace { get; set; }

        /// <summary>
        /// The panel that new elements are added to. SetClippingPath swaps it for a nested child
        /// canvas, so a clone taken before clipping still points at the outer, unclipped canvas.
        /// </summary>
        public Canvas Canvas;
		/// <summary>
		/// A default WPF Matrix is the identity, and in that case ApplyTransforms leaves elements
		/// untouched.
		/// </summary>
		public Matrix Matrix;

        /// <summary>
        /// Points in drawing order. A point whose X is NaN ends the current figure, and the next
        /// real point starts a new one. Only X is tested.
        /// </summary>
        public List<Point> Path = new List<Point>();

		public GraphicsState Clone()
		{
			var ret = (GraphicsState)this.MemberwiseClone();
			// Gives the copy its own list, so points added to one state after cloning do not
			// appear in the other.
			ret.Path = new List<Point>(this.Path);
			return ret;
		}

		/// <summary>
		/// Clips all later drawing to the current path. The geometry is built in path coordinates,
		/// moved by Matrix, and set as the Clip of a fresh child canvas, which then becomes Canvas.
		/// Repeated calls nest canvases, so clips intersect.
		/// </summary>
		public void SetClippingPath(FillRule rule)
		{
			var geometry = BuildGeometryProgrammatically(rule);
			// Only the clip geometry gets the transform here; the canvas itself stays
			// untransformed.
			geometry.Transform = new MatrixTransform { Matrix = Matrix };

			var c = new Canvas();
			c.Clip = geometry;
			Canvas.Children.Add(c);
			// Switching Canvas after adding the child makes every later Children.Add land inside
			// the clip.
			Canvas = c;
		}

		/// <summary>
		/// Builds path mini-language markup and parses it into a Path. For points (0,0), (10,0),
		/// NaN, (5,5) the data is "M0,0 L10,0 M5,5 ", which gives two open figures.
		/// </summary>
		public System.Windows.Shapes.Path BuildXamlPath(FillRule rule)
		{
			var sb = new StringBuilder("<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Data='");

			// The "F1" prefix selects the nonzero rule in path markup. Without it the markup's
			// default even-odd rule applies.
			if (rule == FillRule.Nonzero)
				sb.Append("F1 ");

			bool newFigure = true;
			foreach (var pt in Path)
			{
				if (double.IsNaN(pt.X))
				{
					newFigure = true;
					continue;
				}

				if (newFigure)
				{
					newFigure = false;
					sb.Append('M');
				}
				else
				{
					sb.Append('L');
				}
				// The invariant culture keeps '.' as the decimal mark, so it never clashes with
				// the ',' between X and Y. The cast to float shortens the printed digits.
				sb.Append(((float)pt.X).ToString(System.Globalization.CultureInfo.InvariantCulture));
				sb.Append(',');
				sb.Append(((float)pt.Y).ToString(System.Globalization.CultureInfo.InvariantCulture));
				sb.Append(' ');
			}

			sb.Append("' />");
			return PlatformIndependent.C1LoadXaml<System.Windows.Shapes.Path>(sb.ToString());
		}

		/// <summary>
		/// Produces the same figures as BuildXamlPath without parsing markup. Figures are left
		/// open, a figure with one point has no segments, and an empty Path gives a geometry with
		/// no figures.
		/// </summary>
		public Geometry BuildGeometryProgrammatically(FillRule rule)
		{
			var result = new PathGeometry { FillRule = rule };
			bool newFigure = true;
			foreach (var pt in Path)
			{
				// NaN in X marks a figure break; the point itself is dropped.
				if (double.IsNaN(pt.X))
				{
					newFigure = true;
					continue;
				}

				if (newFigure)
				{
					newFigure = false;
					var f = new PathFigure();
					f.StartPoint = pt;
					result.Figures.Add(f);
				}
				else
				{
					// Later points append line segments to the most recently started figure.
					var f = result.Figures[result.Figures.Count - 1];
					f.Segments.Add(new LineSegment { Point = pt });
				}
			}
			return result;
		}

		/// <summary>
		/// Combines the element's own transform with the state matrix through Util.AppendMatrix. If
		/// RenderTransform is not a MatrixTransform, an identity matrix is used as the starting
		/// point. An identity state matrix leaves the element as it is.
		/// </summary>
		public void ApplyTransforms(UIElement e)
		{
			var mt = e.RenderTransform as MatrixTransform;
			if (!Matrix.IsIdentity)
			{
				var m = mt != null ? mt.Matrix : new Matrix();
				m = Util.AppendMatrix(m, this.Matrix);

                e.RenderTransform = new MatrixTransform { Matrix = m };
			}
		}
    }
	/// <summary>
	/// Reads a link annotation dictionary. Uri comes from an /A action's /URI bytes, and PageIndex
	/// comes from an /A action's /D array or from a /Dest array.
	/// </summary>
	internal class NavigateLinkEventArgs : EventArgs
    {
        internal NavigateLinkEventArgs(Dictionary<string, object> annot, List<PdfPage> pages)
        {
            // -1 remains whenever no destination page is matched.
            PageIndex = -1;

            Dictionary<string, object> a = null;
            object o;
            // /A may be an inline dictionary or an indirect object that wraps one. Any other type
            // leaves a null, and the action is skipped.
            annot.TryGetValue("/A", out o);
            if (o != null)
            {
                if (o is Dictionary<string, object>)
                    a = o as Dictionary<string, object>;
                else if (o is PdfObject)
                    a = (o as PdfObject).Dictionary;

                object o2;

                if (a != null)
                {
                    // The URI is taken only when it is a byte array. It is decoded with the static
                    // GetString and then unquoted.
                    if (a.TryGetValue("/URI", out o2) && o2 is byte[])
                        Uri = PdfParser.UnquoteString(PdfEncoding.GetString(o2 as byte[]));
                    // A /D that is not an array, such as a named destination, is ignored.
                    if (a.TryGetValue("/D", out o2) && o2 is List<object>)
                        SetDestination(annot, o2 as List<object>, pages);
                }
            }

            // /Dest is read after /A, so a page matched here replaces one found through the
            // action. A non-array /Dest becomes null and changes nothing.
            object dest;
            annot.TryGetValue("/Dest", out dest);
            if (dest != null)                   
                SetDestination(annot, dest as List<object>, pages);
        }

        /// <summary>
        /// Matches the first element of the destination array, a page reference, against each
        /// page's PdfObject using Equals. The first matching index wins. An empty array, a
        /// non-PdfObject first element or no match leaves PageIndex unchanged.
        /// </summary>
        private void SetDestination(Dictionary<string, object> annot, List<object> dest, List<PdfPage> pages)
        {
            if (dest != null)
            {
                if (dest.Count == 0)
                    return;
                PdfObject page = dest[0] as PdfObject;
                for (int i = 0; i < pages.Count; i++)
                {
                    if (pages[i].PdfObject.Equals(page))
                    {
                        this.PageIndex = i;
                        break;
                    }
                }
            }
        }

        public string Uri { get; set; }
        public int PageIndex { get; set; }
    }
    /// <summary>
    /// Decodes string bytes for one font. The instance tables come from the font object, and the
    /// static tables are shared by all fonts.
    /// </summary>
    internal class PdfEncoding
    {
        /// <summary>
        /// Set by SetEncoding from a recognised encoding name; stays null for any other name.
        /// </summary>
        private Encoding _encoding;
        /// <summary>
        /// Maps a one- or two-byte character code to the UTF-16 units it stands for, taken from the
        /// ToUnicode CMap.
        /// </summary>
        private Dictionary<int, ushort[]> _toUnicode;
        /// <summary>
        /// Maps a character code to a glyph name, stored without its leading slash, taken from
        /// /Differences.
        /// </summary>
        private Dictionary<int, string> _differences;
        /// <summary>
        /// Byte substitutions that GetString uses before it falls back to shifting.
        /// </summary>
        private static Dictionary<int, byte> _charMap = new Dictionary<int,byte>();
        /// <summary>
        /// Glyph names looked up case-sensitively. Dictionary.Add throws on a repeated key, so each
        /// name may appear only once or type initialisation fails.
        /// </summary>
        private static Dictionary<string, char> _glyphNameMap = new Dictionary<string, char>();

        /// <summary>
        /// Runs once per process before first use, so both static tables are complete before any
        /// instance decodes text.
        /// </summary>
        static PdfEncoding()
        {
            // Casting these characters to byte keeps their Latin-1 code values, since each fits in
            // one byte.
            _charMap[0x69] = (byte)'á';
            _charMap[0x6B] = (byte)'â';
            _charMap[0x6C] = (byte)'ä';
            _charMap[0x70] = (byte)'é';
            _charMap[0x71] = (byte)'è';
            _charMap[0x7B] = (byte)'ô';
            _charMap[0x7C] = (byte)'ö';
            _charMap[0x96] = (byte)'-';
            _charMap[0x80] = (byte)'·';
            _charMap[0x81] = (byte)'ü';
            _charMap[0x89] = (byte)'ß';
            _charMap[0xA0] = (byte)'æ';
            _charMap[0xA1] = (byte)'ø';
            _charMap[0xA4] = (byte)'©';
            _charMap[0xB2] = (byte)'-';

            _glyphNameMap.Add("A", 'A');
            _glyphNameMap.Add("AE", 'Æ');
            _glyphNameMap.Add("Aacute", 'Á');
            _glyphNameMap.Add("Acircumflex", 'Â');
            _glyphNameMap.Add("Adieresis", 'Ä');
            _glyphNameMap.Add("Agrave", 'À');
            _glyphNameMap.Add("Aring", 'Å');
            _glyphNameMap.Add("Atilde", 'Ã');
            _glyphNameMap.Add("B", 'B');
            _glyphNameMap.Add("C", 'C');
            _glyphNameMap.Add("Ccedilla", 'Ç');
            _glyphNameMap.Add("D", 'D');
            _glyphNameMap.Add("E", 'E');
            _glyphNameMap.Add("Eacute", 'É');
            _glyphNameMap.Add("Ecircumflex", 'Ê');
            _glyphNameMap.Add("Edieresis", 'Ë');
            _glyphNameMap.Add("Egrave", 'È');
            _glyphNameMap.Add("Eth", 'Ð');
            _glyphNameMap.Add("Euro1", '€');
            _glyphNameMap.Add("F", 'F');
            _glyphNameMap.Add("G", 'G');
            _glyphNameMap.Add("H", 'H');
            _glyphNameMap.Add("I", 'I');
            _glyphNameMap.Add("Iacute", 'Í');
            _glyphNameMap.Add("Icircumflex", 'Î');
            _glyphNameMap.Add("Idieresis", 'Ï');
            _glyphNameMap.Add("Igrave", 'Ì');
            _glyphNameMap.Add("J", 'J');
            _glyphNameMap.Add("K", 'K');
            _glyphNameMap.Add("L", 'L');
            _glyphNameMap.Add("Lslash", 'Ł');
            _glyphNameMap.Add("M", 'M');
            _glyphNameMap.Add("N", 'N');
            _glyphNameMap.Add("Ntilde", 'Ñ');
            _glyphNameMap.Add("O", 'O');
            _glyphNameMap.Add("OE", 'Œ');
            _glyphNameMap.Add("Oacute", 'Ó');
            _glyphNameMap.Add("Ocircumflex", 'Ô');
            _glyphNameMap.Add("Odieresis", 'Ö');
            _glyphNameMap.Add("Ograve", 'Ò');
            _glyphNameMap.Add("Oslash", 'Ø');
            _glyphNameMap.Add("Otilde", 'Õ');
            _glyphNameMap.Add("P", 'P');
            _glyphNameMap.Add("Q", 'Q');
            _glyphNameMap.Add("R", 'R');
            _glyphNameMap.Add("S", 'S');
            _glyphNameMap.Add("Scaron", 'Š');
            _glyphNameMap.Add("T", 'T');
            _glyphNameMap.Add("Thorn", 'Þ');
            _glyphNameMap.Add("U", 'U');
            _glyphNameMap.Add("Uacute", 'Ú');
            _glyphNameMap.Add("Ucircumflex", 'Û');
            _glyphNameMap.Add("Udieresis", 'Ü');
            _glyphNameMap.Add("Ugrave", 'Ù');
            _glyphNameMap.Add("V", 'V');
            _glyphNameMap.Add("W", 'W');
            _glyphNameMap.Add("X", 'X');
            _glyphNameMap.Add("Y", 'Y');
            _glyphNameMap.Add("Yacute", 'Ý');
            _glyphNameMap.Add("Ydieresis", 'Ÿ');
            _glyphNameMap.Add("Z", 'Z');
            _glyphNameMap.Add("Zcaron", 'Ž');
            _glyphNameMap.Add("a", 'a');
            _glyphNameMap.Add("aacute", 'á');
            _glyphNameMap.Add("acircumflex", 'â');
            _glyphNameMap.Add("acute", '´');
            _glyphNameMap.Add("adieresis", 'ä');
            _glyphNameMap.Add("ae", 'æ');
            _glyphNameMap.Add("agrave", 'à');
            _glyphNameMap.Add("ampersand", '&');
            _glyphNameMap.Add("aring", 'å');
            _glyphNameMap.Add("asciicircum", '^');
            _glyphNameMap.Add("asciitilde", '~');
            _glyphNameMap.Add("asterisk", '*');
            _glyphNameMap.Add("at", '@');
            _glyphNameMap.Add("atilde", 'ã');
            _glyphNameMap.Add("b", 'b');
            _glyphNameMap.Add("backslash", '\\');
            _glyphNameMap.Add("bar", '|');
            _glyphNameMap.Add("braceleft", '{');
            _glyphNameMap.Add("braceright", '}');
            _glyphNameMap.Add("bracketleft", '[');
            _glyphNameMap.Add("bracketright", ']');
            _glyphNameMap.Add("breve", '˘');
            _glyphNameMap.Add("brokenbar", '¦');
            _glyphNameMap.Add("bullet", '•');
            _glyphNameMap.Add("c", 'c');
            _glyphNameMap.Add("caron", 'ˇ');
            _glyphNameMap.Add("ccedilla", 'ç');
            _glyphNameMap.Add("cedilla", '¸');
            _glyphNameMap.Add("cent", '¢');
            _glyphNameMap.Add("circumflex", 'ˆ');
            _glyphNameMap.Add("colon", ':');
            _glyphNameMap.Add("comma", ',');
            _glyphNameMap.Add("copyright", '©');
            _glyphNameMap.Add("currency", '¤');
            _glyphNameMap.Add("d", 'd');
            _glyphNameMap.Add("dagger", '†');
            _glyphNameMap.Add("daggerdbl", '‡');
            _glyphNameMap.Add("degree", '°');
            _glyphNameMap.Add("dieresis", '¨');
            _glyphNameMap.Add("divide", '÷');
            _glyphNameMap.Add("dollar", '$');
            _glyphNameMap.Add("dotaccent", '˙');
            _glyphNameMap.Add("dotlessi", 'ı');
            _glyphNameMap.Add("e", 'e');
            _glyphNameMap.Add("eacute", 'é');
            _glyphNameMap.Add("ecircumflex", 'ê');
            _glyphNameMap.Add("edieresis", 'ë');
            _glyphNameMap.Add("egrave", 'è');
            _glyphNameMap.Add("eight", '8');
            _glyphNameMap.Add("ellipsis", '…');
            _glyphNameMap.Add("emdash", '—');
            _glyphNameMap.Add("endash", '–');
            _glyphNameMap.Add("equal", '=');
            _glyphNameMap.Add("eth", 'ð');
            _glyphNameMap.Add("exclam", '!');
            _glyphNameMap.Add("exclamdown", '¡');
            _glyphNameMap.Add("f", 'f');
            _glyphNameMap.Add("fi", 'ﬁ');
            _glyphNameMap.Add("five", '5');
            _glyphNameMap.Add("fl", 'ﬂ');
            _glyphNameMap.Add("florin", 'ƒ');
            _glyphNameMap.Add("four", '4');
            _glyphNameMap.Add("fraction", '⁄');
            _glyphNameMap.Add("g", 'g');
            _glyphNameMap.Add("germandbls", 'ß');
            _glyphNameMap.Add("grave", '`');
            _glyphNameMap.Add("greater", '>');
            _glyphNameMap.Add("guillemotleft", '«');
            _glyphNameMap.Add("guillemotright", '»');
            _glyphNameMap.Add("guilsinglleft", '‹');
            _glyphNameMap.Add("guilsinglright", '›');
            _glyphNameMap.Add("h", 'h');
            _glyphNameMap.Add("hungarumlaut", '˝');
            _glyphNameMap.Add("hyphen", '-');
            _glyphNameMap.Add("i", 'i');
            _glyphNameMap.Add("iacute", 'í');
            _glyphNameMap.Add("icircumflex", 'î');
            _glyphNameMap.Add("idieresis", 'ï');
            _glyphNameMap.Add("igrave", 'ì');
            _glyphNameMap.Add("j", 'j');
            _glyphNameMap.Add("k", 'k');
            _glyphNameMap.Add("l", 'l');
            _glyphNameMap.Add("less", '<');
            _glyphNameMap.Add("logicalnot", '¬');
            _glyphNameMap.Add("lslash", 'ł');
            _glyphNameMap.Add("m", 'm');
            _glyphNameMap.Add("macron", '¯');
            _glyphNameMap.Add("minus", '−');
            _glyphNameMap.Add("mu", 'µ');
            _glyphNameMap.Add("multiply", '×');
            _glyphNameMap.Add("n", 'n');
            _glyphNameMap.Add("nine", '9');
            _glyphNameMap.Add("ntilde", 'ñ');
            _glyphNameMap.Add("numbersign", '#');
            _glyphNameMap.Add("o", 'o');
            _glyphNameMap.Add("oacute", 'ó');
            _glyphNameMap.Add("ocircumflex", 'ô');
            _glyphNameMap.Add("odieresis", 'ö');
            _glyphNameMap.Add("oe", 'œ');
            _glyphNameMap.Add("ogonek", '˛');
            _glyphNameMap.Add("ograve", 'ò');
            _glyphNameMap.Add("one", '1');
            _glyphNameMap.Add("onehalf", '½');
            _glyphNameMap.Add("onequarter", '¼');
            _glyphNameMap.Add("onesuperior", '¹');
            _glyphNameMap.Add("ordfeminine", 'ª');
            _glyphNameMap.Add("ordmasculine", 'º');
            _glyphNameMap.Add("oslash", 'ø');
            _glyphNameMap.Add("otilde", 'õ');
            _glyphNameMap.Add("p", 'p');
            _glyphNameMap.Add("paragraph", '¶');
            _glyphNameMap.Add("parenleft", '(');
            _glyphNameMap.Add("parenright", ')');
            _glyphNameMap.Add("percent", '%');
            _glyphNameMap.Add("period", '.');
            _glyphNameMap.Add("periodcentered", '·');
            _glyphNameMap.Add("perthousand", '‰');
            _glyphNameMap.Add("plus", '+');
            _glyphNameMap.Add("plusminus", '±');
            _glyphNameMap.Add("q", 'q');
            _glyphNameMap.Add("question", '?');
            _glyphNameMap.Add("questiondown", '¿');
            _glyphNameMap.Add("quotedbl", '"');
            _glyphNameMap.Add("quotedblbase", '„');
            _glyphNameMap.Add("quotedblleft", '“');
            _glyphNameMap.Add("quotedblright", '”');
            _glyphNameMap.Add("quoteleft", '‘');
            _glyphNameMap.Add("quoteright", '’');
            _glyphNameMap.Add("quotesinglbase", '‚');
            _glyphNameMap.Add("quotesingle", '\'');
            _glyphNameMap.Add("r", 'r');
            _glyphNameMap.Add("registered", '®');
            _glyphNameMap.Add("ring", '˚');
            _glyphNameMap.Add("s", 's');
            _glyphNameMap.Add("scaron", 'š');
            _glyphNameMap.Add("section", '§');
            _glyphNameMap.Add("semicolon", ';');
            _glyphNameMap.Add("seven", '7');
            _glyphNameMap.Add("six", '6');
            _glyphNameMap.Add("slash", '/');
            _glyphNameMap.Add("space", ' ');
            _glyphNameMap.Add("sterling", '£');
            _glyphNameMap.Add("t", 't');
            _glyphNameMap.Add("thorn", 'þ');
            _glyphNameMap.Add("three", '3');
            _glyphNameMap.Add("threequarters", '¾');
            _glyphNameMap.Add("threesuperior", '³');
            _glyphNameMap.Add("tilde", '˜');
            _glyphNameMap.Add("trademark", '™');
            _glyphNameMap.Add("two", '2');
            _glyphNameMap.Add("twosuperior", '²');
            _glyphNameMap.Add("u", 'u');
            _glyphNameMap.Add("uacute", 'ú');
            _glyphNameMap.Add("ucircumflex", 'û');
            _glyphNameMap.Add("udieresis", 'ü');
            _glyphNameMap.Add("ugrave", 'ù');
            _glyphNameMap.Add("underscore", '_');
            _glyphNameMap.Add("v", 'v');
            _glyphNameMap.Add("w", 'w');
            _glyphNameMap.Add("x", 'x');
            _glyphNameMap.Add("y", 'y');
            _glyphNameMap.Add("yacute", 'ý');
            _glyphNameMap.Add("ydieresis", 'ÿ');
            _glyphNameMap.Add("yen", '¥');
            _glyphNameMap.Add("z", 'z');
            _glyphNameMap.Add("zcaron", 'ž');
            _glyphNameMap.Add("zero", '0');
            _glyphNameMap.Add("alpha", 'α');
            _glyphNameMap.Add("arrowdown", '↓');
            _glyphNameMap.Add("arrowleft", '←');
            _glyphNameMap.Add("arrowright", '→');
            _glyphNameMap.Add("arrowup", '↑');
            _glyphNameMap.Add("beta", 'β');
            _glyphNameMap.Add("delta", 'δ');
            _glyphNameMap.Add("eta", 'η');
            _glyphNameMap.Add("euro", '€');
            _glyphNameMap.Add("infinity", '∞');
            _glyphNameMap.Add("integral", '∫');
            _glyphNameMap.Add("kappa", 'κ');
            _glyphNameMap.Add("lambda", 'λ');
            _glyphNameMap.Add("nonbreakingspace", '\u00A0');
            _glyphNameMap.Add("nu", 'ν');
            _glyphNameMap.Add("omega", 'ω');
            _glyphNameMap.Add("omicron", 'ο');
            _glyphNameMap.Add("peseta", '₧');
            _glyphNameMap.Add("phi", 'φ');
            _glyphNameMap.Add("pi", 'π');
            _glyphNameMap.Add("quotedblmonospace", '＂');
            _glyphNameMap.Add("quotedblprime", '〞');
            _glyphNameMap.Add("quotedblprimereversed", '〝');
            _glyphNameMap.Add("rho", 'ρ');
            _glyphNameMap.Add("sigma", 'σ');
            _glyphNameMap.Add("theta", 'θ');
            _glyphNameMap.Add("xi", 'ξ');
            _glyphNameMap.Add("zeta", 'ζ');
        }

        /// <summary>
        /// A null font or one with no dictionary leaves every table null, so ToString falls back to
        /// Encoding.Default.
        /// </summary>
        public PdfEncoding(PdfObject fontObject)
        {
            if (fontObject == null || fontObject.Dictionary == null)
                return;

            object encoding = fontObject.GetValue("/Encoding");
            if (encoding != null)
            {
                // A bare name selects a base encoding directly. An encoding dictionary may add
                // /BaseEncoding and /Differences.
                string code = encoding as string;
                if (code != null)
                    SetEncoding(code);
                else if (encoding is PdfObject)
                {
                    PdfObject pdfEncoding = encoding as PdfObject;
                    if (pdfEncoding != null && pdfEncoding.Dictionary != null)
                    {
                        code = pdfEncoding.GetString("/BaseEncoding");
                        if (code != null)
                            SetEncoding(code);

                        // In /Differences, a number sets the next code and each following name
                        // takes that code and then increments it. For [32 /space /exclam], 32 maps
                        // to space and 33 maps to exclam. A repeated code throws from Add, and a
                        // failed number parse resets start to 0.
                        List<object> differences = pdfEncoding.GetValue("/Differences") as List<object>;
                        if (differences != null && differences.Count > 0)
                        {
                            ushort start = 0;
                            string base_enc;
                            _differences = new Dictionary<int, string>();
                            foreach (object item in differences)
                            {
                                base_enc = item.ToString();
                                // A bare "/" with no name is skipped without advancing the code.
                                if (base_enc.Length > 1 && base_enc[0] == '/')
                                {
                                    _differences.Add(start, base_enc.Substring(1));
                                    ++start;
                                }
                                else
                                    ushort.TryParse(base_enc, out start);
                            }
                        }
                    }
                }
            }

            // An optional CMap stream that maps codes to Unicode. When present, it is parsed line
            // by line into _toUnicode.
            PdfObject po_to_unicode = fontObject.GetValue("/ToUnicode") as PdfObject;

            if (po_to_unicode != null)
            {
                bool isBfCharSection = false;
                bool isBfRangeSection = false;

                _toUnicode = new Dictionary<int, ushort[]>();

                // The stream is read as text in the default encoding, and each line is trimmed
                // before its keywords are matched.
                using (MemoryStream ms = new MemoryStream(po_to_unicode.GetStreamData()))
                using (StreamReader streamReader = new StreamReader(ms, Encoding.Default))
                {
                    while (streamReader.Peek() >= 0)
                    {
                        string inputLine = streamReader.ReadLine().Trim();

                        if (inputLine.Equals("begincmap") || inputLine.Equals("endcmap"))
                            continue;

                        // A line ending in beginbfrange or beginbfchar switches the parser into
                        // that section until the matching end keyword appears.
                        if (inputLine.EndsWith("beginbfrange"))
                        {
                            Convert.ToInt32(inputLine.Substring(0, inputLine.Length - 13));
                            isBfRangeSection = true;
                            continue;
                        }
                        if (inputLine.Equals("endbfrange"))
                        {
                            isBfRangeSection = false;
                            continue;
                        }

                        if (inputLine.EndsWith("beginbfchar"))
                        {
                            Convert.ToInt32(inputLine.Substring(0, inputLine.Length - 12));
                            isBfCharSection = true;
                            continue;
                        }
                        if (inputLine.Equals("endbfchar"))
                        {
                            isBfCharSection = false;
                            continue;
                        }

                        if (isBfRangeSection)
                        {
                            // Array form: "<0001> <0003> [<0041> <0042>]" splits into the range
                            // part and the value list, and code 1 gets 0041 and code 2 gets 0042.
                            // Values run out or the range end stops the loop.
                            string[] tokens = inputLine.Split(new[] { "[", "]" }, StringSplitOptions.RemoveEmptyEntries);
                            if (tokens.Length > 1)
                            {
                                string[] range = tokens[0].Split(new[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
                                string[] values = tokens[1].Split(new[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
                                if (range.Length == 2)
                                {
                                    int first = int.Parse(range[0].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                    int last = int.Parse(range[1].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                    // The cast to long keeps first + index from overflowing int
                                    // when the comparison is made.
                                    for (int index = 0; index < values.Length && (long)first + index <= last; index++)
                                    {
                                        int offset = first + index;
                                        AddToUnicodeMap(offset, offset, values[index].Trim(' ', '<', '>'));
                                    }
                                }
                            }
                            else
                            {
                                // Plain form "<10> <12> <0041>" splits into three parts. The codes
                                // are parsed as ushort, so a code above FFFF throws.
                                string[] range = inputLine.Split(new[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
                                if (range.Length == 3)
                                {
                                    ushort first = ushort.Parse(range[0].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                    ushort last = ushort.Parse(range[1].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                    AddToUnicodeMap(first, last, range[2].Trim(' ', '<', '>', '[', ']'));
                                }
                            }
                            continue;
                        }

                        if (isBfCharSection)
                        {
                            // A bfchar line "<03> <0041>" maps the single code 3 to 0041. Lines
                            // that do not split into exactly two parts are ignored.
                            string[] members = inputLine.Split(new[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
                            if (members.Length == 2)
                            {
                                int c = int.Parse(members[0].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                AddToUnicodeMap(c, c, members[1].Trim(' ', '<', '>'));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes in three stages. First it picks a byte-to-char decoder: a FE FF byte-order mark,
        /// a leading zero byte, the font encoding, a one-to-one byte copy when /Differences exists,
        /// or Encoding.Default. Next it replaces characters through /Differences glyph names.
        /// Finally it maps characters through ToUnicode, but only if trimStr is still true.
        /// </summary>
        public string ToString(byte[] bytes)
        {
            string result;
            bool trimStr = true;
            if (bytes.Length > 1 && bytes[0] == 0xFE && bytes[1] == 0xFF) // Big-endian Unicode (from C1Pdf)
            {
                // Clearing trimStr after a byte-order-mark decode means ToUnicode mapping is not
                // applied to this text.
                result = Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length).Trim('\0');
                trimStr = false;
            }
            else if (bytes.Length > 0 && bytes[0] == 0) // Unicode (from TCPDF)
            {
                if (_toUnicode == null)
                    result = GetString(bytes);
                else
                    result = Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length).Trim('\0');
            }
            else if (_encoding != null)
                result = _encoding.GetString(bytes, 0, bytes.Length).Trim('\0');
            else if (_differences != null)
            {
                // Each byte becomes the char with the same value, so the result length equals the
                // byte count.
                StringBuilder sb = new StringBuilder(bytes.Length);
                for (int i = 0; i < bytes.Length; ++i)
                    sb.Append((char)bytes[i]);
                result = sb.ToString();
            }
            else
                result = Encoding.Default.GetString(bytes, 0, bytes.Length).Trim('\0');

            // Whenever /Differences exists, trimStr is cleared here, so ToUnicode mapping never
            // runs together with glyph-name substitution.
            if (_differences != null)
            {
                StringBuilder sb = new StringBuilder(result.Length);
                string code;
                char c;
                char mapped;
                int charCode;
                trimStr = false;
                for (int i = 0; i < result.Length; ++i)
                {
                    c = result[i];
                    // When there is one char per byte, the raw byte is the key. Otherwise, for
                    // example when two bytes decoded to one char, the char value is the key.
                    if (_differences.TryGetValue(result.Length != bytes.Length ? c : (int)bytes[i], out code))
                    {
                        if (_glyphNameMap.TryGetValue(code, out mapped))
                            c = mapped;
                        else if (code.Length > 1 && code.StartsWith("C") && int.TryParse(code.Substring(1), out charCode))
                            c = (char)charCode;
                    }
                    sb.Append(c);
                }
                result = sb.ToString();
            }
            if (trimStr && _toUnicode != null)
            {
                StringBuilder sb = new StringBuilder(result.Length);
                ushort[] value;
                for (int i = 0; i < result.Length; ++i)
                {
                    // Tries the single char as a code first. If that fails, it tries the two-char
                    // code (first << 8) + second and consumes both chars. For chars 0x01, 0x02
                    // with only 0x0102 mapped, one lookup yields the mapping and i skips the
                    // second char.
                    _toUnicode.TryGetValue(result[i], out value);
                    if (value == null && i + 1 < result.Length && _toUnicode.TryGetValue((result[i] << 8) + result[i + 1], out value))
                        ++i;
                    // Unmapped characters pass through unchanged. A mapped one may expand into
                    // several UTF-16 units.
                    if (value != null)
                    {
                        for (int j = 0; j < value.Length; j++)
                            sb.Append((char)value[j]);
                    }
                    else
                        sb.Append(result[i]);
                }
                result = sb.ToString();
            }
            return result;
        }

        /// <summary>
        /// Splits value into four-hex-digit UTF-16 units and assigns them to every code from first
        /// to second. A value whose length is not a multiple of four throws from Substring, and an
        /// empty value adds nothing. Codes already present keep their first mapping.
        /// </summary>
        private void AddToUnicodeMap(int first, int second, string value)
        {
            List<ushort> chars = new List<ushort>();
            for (int offset = 0; offset < value.Length; offset += 4)
            {
                ushort c = ushort.Parse(value.Substring(offset, 4), System.Globalization.NumberStyles.HexNumber);
                chars.Add(c);
            }
            if (chars.Count > 0)
            {
                for (int i = first; i <= second; i++)
                {
                    if (!_toUnicode.ContainsKey(i))
                    {
                        _toUnicode.Add(i, chars.ToArray());
                    }
                    // ToArray is taken before the increment, so each code keeps its own copy.
                    // The last UTF-16 unit steps by one per code, mapped before or not, e.g. range
                    // <10> <12> with <0041> maps 0x10, 0x11 and 0x12 to A, B and C. The increment
                    // wraps from 0xFFFF to 0.
                    chars[chars.Count - 1]++;
                }
            }
        }

        /// <summary>
        /// Names not listed here leave _encoding as it was, so decoding falls through to the later
        /// cases in ToString.
        /// </summary>
        private void SetEncoding(string code)
        {
            switch (code)
            {
                case "/Identity-H":
                case "/Identity-V":
                case "/UniCNS-UCS2-H":
                case "/UniGB-UCS2-H":
                case "/UniJIS-UCS2-H":
                case "/UniKS-UCS2-H":
                    _encoding = Encoding.BigEndianUnicode;
                    break;
                case "/WinAnsiEncoding":
                    // WinAnsi text uses the process default encoding rather than a fixed code
                    // page.
                    _encoding = Encoding.Default;
                    break;
                case "/UniCNS-UTF16-H":
                case "/UniGB-UTF16-H":
                case "/UniKS-UTF16-H":
                case "/UniJIS-UTF16-H":
                    _encoding = Encoding.BigEndianUnicode;
                    break;
                case "/MacExpertEncoding":
                case "/MacRomanEncoding":
                    // Both Mac encodings use the same "macintosh" code page.
                    _encoding = Encoding.GetEncoding("macintosh");
                    break;
            }
        }

        /// <summary>
        /// Decodes bytes without font information. A FE FF mark means big-endian UTF-16, a leading
        /// zero byte selects the substitution path, and anything else goes through
        /// Encoding.Default.
        /// </summary>
        public static string GetString(byte[] bytes)
        {
            int shiftAmount;
            if (bytes.Length > 1 && bytes[0] == 0xFE && bytes[1] == 0xFF) // Big-endian Unicode (from C1Pdf)
                return Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length).Trim('\0');
            if (bytes.Length > 0 && bytes[0] == 0) // Unicode (from TCPDF)
            {
                // On this path, zero bytes are dropped, bytes found in _charMap are replaced, and
                // all other bytes get 29 added with byte wraparound. For example, 0x24 becomes
                // 0x41 and 0xF0 becomes 0x0D. The result is then decoded with Encoding.Default.
                shiftAmount = 29;

                List<byte> chars = new List<byte>();
                byte b;
                foreach (byte c in bytes)
                {
                    if (c != 0)
                    {
                        b = c;
                        // TryGetValue overwrites b with 0 on a miss, which is why the shifted
                        // value is assigned afterwards.
                        if (!_charMap.TryGetValue(c, out b))
                            b = (byte)(c + shiftAmount);
                        chars.Add(b);
                    }
                }

                bytes = chars.ToArray();
                return Encoding.Default.GetString(bytes, 0, bytes.Length).Trim('\0');
            }
            else //Winansii
                return Encoding.Default.GetString(bytes, 0, bytes.Length).Trim('\0');
        }
    }
}
