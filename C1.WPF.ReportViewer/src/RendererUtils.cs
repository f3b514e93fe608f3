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
	/// Drawing state for one save level. Path holds points, with a NaN X marking a figure break.
	/// Clone gives each level its own Path but shares Canvas, brushes and the dash collection.
	/// </summary>
	internal class GraphicsState
	{
		public SolidColorBrush Fill = PdfPageElement._brBlack;
		public SolidColorBrush Stroke = PdfPageElement._brBlack;
		public double StrokeThickness = 1.0;
		public PenLineCap StrokeLineCap;
		public PenLineJoin StrokeLineJoin = PenLineJoin.Bevel;
		public double StrokeMiterLimit = 10.0;
        public double StrokeDashOffset { get; set; }
        public DoubleCollection StrokeDashArray = new DoubleCollection();
		public ColorSpace FillColorSpace { get; set; }
		public ColorSpace StrokeColorSpace { get; set; }

        public Canvas Canvas;
		public Matrix Matrix;

        public List<Point> Path = new List<Point>();

		public GraphicsState Clone()
		{
			// MemberwiseClone is shallow, so Path must be copied or points added after a save
			// would reach the saved state. Matrix is a struct and is copied anyway.
			var ret = (GraphicsState)this.MemberwiseClone();
			ret.Path = new List<Point>(this.Path);
			return ret;
		}

		/// <summary>
		/// Clipping nests a new Canvas clipped to the current path and sends later drawing into it,
		/// so each clip narrows the ones already applied. Restoring an earlier clone returns
		/// drawing to the outer canvas.
		/// </summary>
		public void SetClippingPath(FillRule rule)
		{
			var geometry = BuildGeometryProgrammatically(rule);
			// The path points are untransformed, so the current Matrix is attached to the clip
			// geometry.
			geometry.Transform = new MatrixTransform { Matrix = Matrix };

			var c = new Canvas();
			c.Clip = geometry;
			Canvas.Children.Add(c);
			Canvas = c;
		}

		public System.Windows.Shapes.Path BuildXamlPath(FillRule rule)
		{
			var sb = new StringBuilder("<Path xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' Data='");

			// "F1" selects the nonzero rule in the path markup; without it WPF uses even-odd.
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
				// Invariant culture keeps '.' as the decimal separator, since a comma culture
				// would corrupt the "x,y" pairs. The float cast shortens the text, e.g. a point
				// (1.5, 2) after a break gives "M1.5,2 ".
				sb.Append(((float)pt.X).ToString(System.Globalization.CultureInfo.InvariantCulture));
				sb.Append(',');
				sb.Append(((float)pt.Y).ToString(System.Globalization.CultureInfo.InvariantCulture));
				sb.Append(' ');
			}

			sb.Append("' />");
			return PlatformIndependent.C1LoadXaml<System.Windows.Shapes.Path>(sb.ToString());
		}

		/// <summary>
		/// Same figure rules as BuildXamlPath, without XAML parsing. Figures are left open, and
		/// fills close them implicitly. An empty Path yields a geometry with no figures.
		/// </summary>
		public Geometry BuildGeometryProgrammatically(FillRule rule)
		{
			var result = new PathGeometry { FillRule = rule };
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
					var f = new PathFigure();
					f.StartPoint = pt;
					result.Figures.Add(f);
				}
				else
				{
					var f = result.Figures[result.Figures.Count - 1];
					f.Segments.Add(new LineSegment { Point = pt });
				}
			}
			return result;
		}

		/// <summary>
		/// An identity Matrix leaves the element untouched. Only an existing MatrixTransform is
		/// combined; any other RenderTransform type is not kept, and the new transform starts from
		/// an identity matrix.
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
	internal class NavigateLinkEventArgs : EventArgs
    {
        /// <summary>
        /// PageIndex stays -1 unless a destination matches a page. /A may be inline or an indirect
        /// object; /URI sets Uri and /D sets the page.
        /// </summary>
        internal NavigateLinkEventArgs(Dictionary<string, object> annot, List<PdfPage> pages)
        {
            PageIndex = -1;

            Dictionary<string, object> a = null;
            object o;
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
                    if (a.TryGetValue("/URI", out o2) && o2 is byte[])
                        Uri = PdfParser.UnquoteString(PdfEncoding.GetString(o2 as byte[]));
                    if (a.TryGetValue("/D", out o2) && o2 is List<object>)
                        SetDestination(annot, o2 as List<object>, pages);
                }
            }

            // /Dest is read after /A, so a matching /Dest overrides the page from /D. A /Dest that
            // is not an array is ignored.
            object dest;
            annot.TryGetValue("/Dest", out dest);
            if (dest != null)                   
                SetDestination(annot, dest as List<object>, pages);
        }

        /// <summary>
        /// Only the first array element, the page object, is used; the rest of the destination is
        /// ignored. No matching page leaves PageIndex unchanged.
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
    internal class PdfEncoding
    {
        private Encoding _encoding;
        private Dictionary<int, ushort[]> _toUnicode;
        private Dictionary<int, string> _differences;
        /// <summary>
        /// Byte replacements used only by the zero-prefixed path in GetString; bytes not listed
        /// here get the fixed shift.
        /// </summary>
        private static Dictionary<int, byte> _charMap = new Dictionary<int,byte>();
        /// <summary>
        /// Glyph names used by /Differences. Add throws on a repeated name, which would fail the
        /// static constructor and make the whole type unusable.
        /// </summary>
        private static Dictionary<string, char> _lgtMap = new Dictionary<string, char>();

        static PdfEncoding()
        {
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

            _lgtMap.Add("A", 'A');
            _lgtMap.Add("AE", 'Æ');
            _lgtMap.Add("Aacute", 'Á');
            _lgtMap.Add("Acircumflex", 'Â');
            _lgtMap.Add("Adieresis", 'Ä');
            _lgtMap.Add("Agrave", 'À');
            _lgtMap.Add("Aring", 'Å');
            _lgtMap.Add("Atilde", 'Ã');
            _lgtMap.Add("B", 'B');
            _lgtMap.Add("C", 'C');
            _lgtMap.Add("Ccedilla", 'Ç');
            _lgtMap.Add("D", 'D');
            _lgtMap.Add("E", 'E');
            _lgtMap.Add("Eacute", 'É');
            _lgtMap.Add("Ecircumflex", 'Ê');
            _lgtMap.Add("Edieresis", 'Ë');
            _lgtMap.Add("Egrave", 'È');
            _lgtMap.Add("Eth", 'Ð');
            _lgtMap.Add("Euro1", '€');
            _lgtMap.Add("F", 'F');
            _lgtMap.Add("G", 'G');
            _lgtMap.Add("H", 'H');
            _lgtMap.Add("I", 'I');
            _lgtMap.Add("Iacute", 'Í');
            _lgtMap.Add("Icircumflex", 'Î');
            _lgtMap.Add("Idieresis", 'Ï');
            _lgtMap.Add("Igrave", 'Ì');
            _lgtMap.Add("J", 'J');
            _lgtMap.Add("K", 'K');
            _lgtMap.Add("L", 'L');
            _lgtMap.Add("Lslash", 'Ł');
            _lgtMap.Add("M", 'M');
            _lgtMap.Add("N", 'N');
            _lgtMap.Add("Ntilde", 'Ñ');
            _lgtMap.Add("O", 'O');
            _lgtMap.Add("OE", 'Œ');
            _lgtMap.Add("Oacute", 'Ó');
            _lgtMap.Add("Ocircumflex", 'Ô');
            _lgtMap.Add("Odieresis", 'Ö');
            _lgtMap.Add("Ograve", 'Ò');
            _lgtMap.Add("Oslash", 'Ø');
            _lgtMap.Add("Otilde", 'Õ');
            _lgtMap.Add("P", 'P');
            _lgtMap.Add("Q", 'Q');
            _lgtMap.Add("R", 'R');
            _lgtMap.Add("S", 'S');
            _lgtMap.Add("Scaron", 'Š');
            _lgtMap.Add("T", 'T');
            _lgtMap.Add("Thorn", 'Þ');
            _lgtMap.Add("U", 'U');
            _lgtMap.Add("Uacute", 'Ú');
            _lgtMap.Add("Ucircumflex", 'Û');
            _lgtMap.Add("Udieresis", 'Ü');
            _lgtMap.Add("Ugrave", 'Ù');
            _lgtMap.Add("V", 'V');
            _lgtMap.Add("W", 'W');
            _lgtMap.Add("X", 'X');
            _lgtMap.Add("Y", 'Y');
            _lgtMap.Add("Yacute", 'Ý');
            _lgtMap.Add("Ydieresis", 'Ÿ');
            _lgtMap.Add("Z", 'Z');
            _lgtMap.Add("Zcaron", 'Ž');
            _lgtMap.Add("a", 'a');
            _lgtMap.Add("aacute", 'á');
            _lgtMap.Add("acircumflex", 'â');
            _lgtMap.Add("acute", '´');
            _lgtMap.Add("adieresis", 'ä');
            _lgtMap.Add("ae", 'æ');
            _lgtMap.Add("agrave", 'à');
            _lgtMap.Add("ampersand", '&');
            _lgtMap.Add("aring", 'å');
            _lgtMap.Add("asciicircum", '^');
            _lgtMap.Add("asciitilde", '~');
            _lgtMap.Add("asterisk", '*');
            _lgtMap.Add("at", '@');
            _lgtMap.Add("atilde", 'ã');
            _lgtMap.Add("b", 'b');
            _lgtMap.Add("backslash", '\\');
            _lgtMap.Add("bar", '|');
            _lgtMap.Add("braceleft", '{');
            _lgtMap.Add("braceright", '}');
            _lgtMap.Add("bracketleft", '[');
            _lgtMap.Add("bracketright", ']');
            _lgtMap.Add("breve", '˘');
            _lgtMap.Add("brokenbar", '¦');
            _lgtMap.Add("bullet", '•');
            _lgtMap.Add("c", 'c');
            _lgtMap.Add("caron", 'ˇ');
            _lgtMap.Add("ccedilla", 'ç');
            _lgtMap.Add("cedilla", '¸');
            _lgtMap.Add("cent", '¢');
            _lgtMap.Add("circumflex", 'ˆ');
            _lgtMap.Add("colon", ':');
            _lgtMap.Add("comma", ',');
            _lgtMap.Add("copyright", '©');
            _lgtMap.Add("currency", '¤');
            _lgtMap.Add("d", 'd');
            _lgtMap.Add("dagger", '†');
            _lgtMap.Add("daggerdbl", '‡');
            _lgtMap.Add("degree", '°');
            _lgtMap.Add("dieresis", '¨');
            _lgtMap.Add("divide", '÷');
            _lgtMap.Add("dollar", '$');
            _lgtMap.Add("dotaccent", '˙');
            _lgtMap.Add("dotlessi", 'ı');
            _lgtMap.Add("e", 'e');
            _lgtMap.Add("eacute", 'é');
            _lgtMap.Add("ecircumflex", 'ê');
            _lgtMap.Add("edieresis", 'ë');
            _lgtMap.Add("egrave", 'è');
            _lgtMap.Add("eight", '8');
            _lgtMap.Add("ellipsis", '…');
            _lgtMap.Add("emdash", '—');
            _lgtMap.Add("endash", '–');
            _lgtMap.Add("equal", '=');
            _lgtMap.Add("eth", 'ð');
            _lgtMap.Add("exclam", '!');
            _lgtMap.Add("exclamdown", '¡');
            _lgtMap.Add("f", 'f');
            _lgtMap.Add("fi", 'ﬁ');
            _lgtMap.Add("five", '5');
            _lgtMap.Add("fl", 'ﬂ');
            _lgtMap.Add("florin", 'ƒ');
            _lgtMap.Add("four", '4');
            _lgtMap.Add("fraction", '⁄');
            _lgtMap.Add("g", 'g');
            _lgtMap.Add("germandbls", 'ß');
            _lgtMap.Add("grave", '`');
            _lgtMap.Add("greater", '>');
            _lgtMap.Add("guillemotleft", '«');
            _lgtMap.Add("guillemotright", '»');
            _lgtMap.Add("guilsinglleft", '‹');
            _lgtMap.Add("guilsinglright", '›');
            _lgtMap.Add("h", 'h');
            _lgtMap.Add("hungarumlaut", '˝');
            _lgtMap.Add("hyphen", '-');
            _lgtMap.Add("i", 'i');
            _lgtMap.Add("iacute", 'í');
            _lgtMap.Add("icircumflex", 'î');
            _lgtMap.Add("idieresis", 'ï');
            _lgtMap.Add("igrave", 'ì');
            _lgtMap.Add("j", 'j');
            _lgtMap.Add("k", 'k');
            _lgtMap.Add("l", 'l');
            _lgtMap.Add("less", '<');
            _lgtMap.Add("logicalnot", '¬');
            _lgtMap.Add("lslash", 'ł');
            _lgtMap.Add("m", 'm');
            _lgtMap.Add("macron", '¯');
            _lgtMap.Add("minus", '−');
            _lgtMap.Add("mu", 'µ');
            _lgtMap.Add("multiply", '×');
            _lgtMap.Add("n", 'n');
            _lgtMap.Add("nine", '9');
            _lgtMap.Add("ntilde", 'ñ');
            _lgtMap.Add("numbersign", '#');
            _lgtMap.Add("o", 'o');
            _lgtMap.Add("oacute", 'ó');
            _lgtMap.Add("ocircumflex", 'ô');
            _lgtMap.Add("odieresis", 'ö');
            _lgtMap.Add("oe", 'œ');
            _lgtMap.Add("ogonek", '˛');
            _lgtMap.Add("ograve", 'ò');
            _lgtMap.Add("one", '1');
            _lgtMap.Add("onehalf", '½');
            _lgtMap.Add("onequarter", '¼');
            _lgtMap.Add("onesuperior", '¹');
            _lgtMap.Add("ordfeminine", 'ª');
            _lgtMap.Add("ordmasculine", 'º');
            _lgtMap.Add("oslash", 'ø');
            _lgtMap.Add("otilde", 'õ');
            _lgtMap.Add("p", 'p');
            _lgtMap.Add("paragraph", '¶');
            _lgtMap.Add("parenleft", '(');
            _lgtMap.Add("parenright", ')');
            _lgtMap.Add("percent", '%');
            _lgtMap.Add("period", '.');
            _lgtMap.Add("periodcentered", '·');
            _lgtMap.Add("perthousand", '‰');
            _lgtMap.Add("plus", '+');
            _lgtMap.Add("plusminus", '±');
            _lgtMap.Add("q", 'q');
            _lgtMap.Add("question", '?');
            _lgtMap.Add("questiondown", '¿');
            _lgtMap.Add("quotedbl", '"');
            _lgtMap.Add("quotedblbase", '„');
            _lgtMap.Add("quotedblleft", '“');
            _lgtMap.Add("quotedblright", '”');
            _lgtMap.Add("quoteleft", '‘');
            _lgtMap.Add("quoteright", '’');
            _lgtMap.Add("quotesinglbase", '‚');
            _lgtMap.Add("quotesingle", '\'');
            _lgtMap.Add("r", 'r');
            _lgtMap.Add("registered", '®');
            _lgtMap.Add("ring", '˚');
            _lgtMap.Add("s", 's');
            _lgtMap.Add("scaron", 'š');
            _lgtMap.Add("section", '§');
            _lgtMap.Add("semicolon", ';');
            _lgtMap.Add("seven", '7');
            _lgtMap.Add("six", '6');
            _lgtMap.Add("slash", '/');
            _lgtMap.Add("space", ' ');
            _lgtMap.Add("sterling", '£');
            _lgtMap.Add("t", 't');
            _lgtMap.Add("thorn", 'þ');
            _lgtMap.Add("three", '3');
            _lgtMap.Add("threequarters", '¾');
            _lgtMap.Add("threesuperior", '³');
            _lgtMap.Add("tilde", '˜');
            _lgtMap.Add("trademark", '™');
            _lgtMap.Add("two", '2');
            _lgtMap.Add("twosuperior", '²');
            _lgtMap.Add("u", 'u');
            _lgtMap.Add("uacute", 'ú');
            _lgtMap.Add("ucircumflex", 'û');
            _lgtMap.Add("udieresis", 'ü');
            _lgtMap.Add("ugrave", 'ù');
            _lgtMap.Add("underscore", '_');
            _lgtMap.Add("v", 'v');
            _lgtMap.Add("w", 'w');
            _lgtMap.Add("x", 'x');
            _lgtMap.Add("y", 'y');
            _lgtMap.Add("yacute", 'ý');
            _lgtMap.Add("ydieresis", 'ÿ');
            _lgtMap.Add("yen", '¥');
            _lgtMap.Add("z", 'z');
            _lgtMap.Add("zcaron", 'ž');
            _lgtMap.Add("zero", '0');
            _lgtMap.Add("alpha", 'α');
            _lgtMap.Add("arrowdown", '↓');
            _lgtMap.Add("arrowleft", '←');
            _lgtMap.Add("arrowright", '→');
            _lgtMap.Add("arrowup", '↑');
            _lgtMap.Add("beta", 'β');
            _lgtMap.Add("delta", 'δ');
            _lgtMap.Add("eta", 'η');
            _lgtMap.Add("euro", '€');
            _lgtMap.Add("infinity", '∞');
            _lgtMap.Add("integral", '∫');
            _lgtMap.Add("kappa", 'κ');
            _lgtMap.Add("lambda", 'λ');
            _lgtMap.Add("nonbreakingspace", '\u00A0');
            _lgtMap.Add("nu", 'ν');
            _lgtMap.Add("omega", 'ω');
            _lgtMap.Add("omicron", 'ο');
            _lgtMap.Add("peseta", '₧');
            _lgtMap.Add("phi", 'φ');
            _lgtMap.Add("pi", 'π');
            _lgtMap.Add("quotedblmonospace", '＂');
            _lgtMap.Add("quotedblprime", '〞');
            _lgtMap.Add("quotedblprimereversed", '〝');
            _lgtMap.Add("rho", 'ρ');
            _lgtMap.Add("sigma", 'σ');
            _lgtMap.Add("theta", 'θ');
            _lgtMap.Add("xi", 'ξ');
            _lgtMap.Add("zeta", 'ζ');
        }

        /// <summary>
        /// With no font or no font dictionary every table stays null, and ToString uses only the
        /// prefix checks and the ANSI code page.
        /// </summary>
        public PdfEncoding(PdfObject fontObject)
        {
            if (fontObject == null || fontObject.Dictionary == null)
                return;

            object encoding = fontObject.GetValue("/Encoding");
            if (encoding != null)
            {
                string code = encoding as string;
                if (code != null)
                    SetEncoding(code);
                else if (encoding is PdfObject)
                {
                    PdfObject pdfEncoding = encoding as PdfObject;
                    if (pdfEncoding != null && pdfEncoding.Dictionary != null)
                    {
                        // The base encoding is set first; the differences are applied on top of
                        // its output in ToString.
                        code = pdfEncoding.GetString("/BaseEncoding");
                        if (code != null)
                            SetEncoding(code);

                        List<object> differences = pdfEncoding.GetValue("/Differences") as List<object>;
                        if (differences != null && differences.Count > 0)
                        {
                            // /Differences mixes numbers and names. A number sets the next code,
                            // and each name takes the following code, so [32 /space /exclam] gives
                            // 32 to space and 33 to exclam. A token that does not parse, including
                            // a bare "/", resets start to 0. A repeated code makes Add throw, and
                            // start wraps from 65535 to 0.
                            ushort start = 0;
                            string base_enc;
                            _differences = new Dictionary<int, string>();
                            foreach (object item in differences)
                            {
                                base_enc = item.ToString();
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

            PdfObject po_to_unicode = fontObject.GetValue("/ToUnicode") as PdfObject;

            if (po_to_unicode != null)
            {
                bool isBfCharSection = false;
                bool isBfRangeSection = false;

                _toUnicode = new Dictionary<int, ushort[]>();

                // The CMap is read with the ANSI code page; only its ASCII keywords and hex digits
                // are used.
                using (MemoryStream ms = new MemoryStream(po_to_unicode.GetStreamData()))
                using (StreamReader streamReader = new StreamReader(ms, Encoding.Default))
                {
                    while (streamReader.Peek() >= 0)
                    {
                        // Each line is parsed on its own, so the CMap is expected to hold one
                        // entry or keyword per line.
                        string inputLine = streamReader.ReadLine().Trim();

                        if (inputLine.Equals("begincmap") || inputLine.Equals("endcmap"))
                            continue;

                        if (inputLine.EndsWith("beginbfrange"))
                        {
                            // The count before the keyword is parsed only as a check: the result
                            // is discarded, but a missing or non-numeric count throws. 13 is the
                            // length of " beginbfrange", so "2 beginbfrange" yields "2".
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
                            // Same check as above; 12 is the length of " beginbfchar".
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
                            // Array form, e.g. "<01> <03> [<0041> <0042> <0043>]": splitting on
                            // the brackets leaves the range in tokens[0] and one destination per
                            // code in tokens[1].
                            string[] tokens = inputLine.Split(new[] { "[", "]" }, StringSplitOptions.RemoveEmptyEntries);
                            if (tokens.Length > 1)
                            {
                                // Entries are split only on "><" and "> <", so tokens separated by
                                // other whitespace do not split and the line fails the length
                                // checks.
                                string[] range = tokens[0].Split(new[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
                                string[] values = tokens[1].Split(new[] { "><", "> <" }, StringSplitOptions.RemoveEmptyEntries);
                                if (range.Length == 2)
                                {
                                    int first = int.Parse(range[0].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                    int last = int.Parse(range[1].Trim(' ', '<', '>'), System.Globalization.NumberStyles.HexNumber);
                                    // The long cast keeps first + index from overflowing before
                                    // the compare. Mapping stops at whichever runs out first, the
                                    // codes in the range or the listed values.
                                    for (int index = 0; index < values.Length && (long)first + index <= last; index++)
                                    {
                                        int offset = first + index;
                                        AddToUnicodeMap(offset, offset, values[index].Trim(' ', '<', '>'));
                                    }
                                }
                            }
                            else
                            {
                                // Plain form, e.g. "<20> <7E> <0020>": the destination is
                                // incremented for each code in the range. Codes are parsed as
                                // ushort, so a code above FFFF throws.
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
        /// Decoding runs in three passes: a base decoder chosen from the prefix or font encoding,
        /// then /Differences glyph names, then the ToUnicode map. The later passes rely on result
        /// still holding the codes produced by the first.
        /// </summary>
        public string ToString(byte[] bytes)
        {
            string result;
            bool trimStr = true;
            if (bytes.Length > 1 && bytes[0] == 0xFE && bytes[1] == 0xFF) // Big-endian Unicode (from C1Pdf)
            {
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
                // Each byte becomes the char of the same value, so result[i] lines up with
                // bytes[i] for the /Differences lookup.
                StringBuilder sb = new StringBuilder(bytes.Length);
                for (int i = 0; i < bytes.Length; ++i)
                    sb.Append((char)bytes[i]);
                result = sb.ToString();
            }
            else
                result = Encoding.Default.GetString(bytes, 0, bytes.Length).Trim('\0');

            if (_differences != null)
            {
                StringBuilder sb = new StringBuilder(result.Length);
                string code;
                char c;
                char mapped;
                int charCode;
                // Clearing trimStr here skips the ToUnicode pass below, so a font with
                // /Differences never uses its ToUnicode map.
                trimStr = false;
                for (int i = 0; i < result.Length; ++i)
                {
                    c = result[i];
                    // When the decoder produced fewer chars than there are bytes (a multi-byte
                    // encoding), the char value is the /Differences key; otherwise the raw byte
                    // is, so a byte above 0x7F still matches even if the ANSI code page turned it
                    // into another char.
                    if (_differences.TryGetValue(result.Length != bytes.Length ? c : (int)bytes[i], out code))
                    {
                        if (_lgtMap.TryGetValue(code, out mapped))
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
                    _toUnicode.TryGetValue(result[i], out value);
                    // A char missing from the map is retried as a two-byte code built from it and
                    // the next char, e.g. 0x01 then 0x02 gives 0x0102; on a hit both chars are
                    // consumed. Chars that are still unmapped pass through unchanged.
                    if (value == null && i + 1 < result.Length && _toUnicode.TryGetValue((result[i] << 8) + result[i + 1], out value))
                        ++i;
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

        private void AddToUnicodeMap(int first, int second, string value)
        {
            List<ushort> chars = new List<ushort>();
            // The value is read as 4-hex-digit UTF-16 units, e.g. "00660069" gives 0x0066 and
            // 0x0069. A length that is not a multiple of 4 makes Substring throw, and an empty
            // value adds nothing.
            for (int offset = 0; offset < value.Length; offset += 4)
            {
                ushort c = ushort.Parse(value.Substring(offset, 4), System.Globalization.NumberStyles.HexNumber);
                chars.Add(c);
            }
            if (chars.Count > 0)
            {
                for (int i = first; i <= second; i++)
                {
                    // The first mapping for a code wins; later bfchar or bfrange lines for the
                    // same code are ignored.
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
        /// Unrecognised names leave _encoding as it was, so ToString falls through to the
        /// /Differences or ANSI paths. A later call overwrites an earlier one.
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
                    _encoding = Encoding.GetEncoding("macintosh");
                    break;
            }
        }

        /// <summary>
        /// Decodes without font data: an FE FF prefix as UTF-16BE, a leading zero byte through the
        /// _charMap and shift path, anything else with the ANSI code page. An empty array takes the
        /// last path and returns an empty string.
        /// </summary>
        public static string GetString(byte[] bytes)
        {
            int shiftAmount;
            if (bytes.Length > 1 && bytes[0] == 0xFE && bytes[1] == 0xFF) // Big-endian Unicode (from C1Pdf)
                return Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length).Trim('\0');
            if (bytes.Length > 0 && bytes[0] == 0) // Unicode (from TCPDF)
            {
                shiftAmount = 29;

                List<byte> chars = new List<byte>();
                byte b;
                foreach (byte c in bytes)
                {
                    if (c != 0)
                    {
                        b = c;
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
