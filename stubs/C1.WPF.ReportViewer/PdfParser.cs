/*
 * Stand-in for the PDF parser of the viewer assembly (C1.WPF.ReportViewer): PDFsharp reads the
 * file, and its objects are handed to the viewer's own PdfObject, PdfPage and PdfEncoding in the
 * form they read (names and numbers as strings, strings as bytes, arrays as lists, dictionaries,
 * references as PdfObject), streams with their filters, which PdfObject decodes. The content
 * streams that PdfPageElement runs are tokenized here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using PdfSharp.Pdf.IO;

namespace C1.WPF.ReportViewer
{
    internal enum ColorSpace { Gray, RGB, CMYK, Separation, Unsupported }

    internal class PdfParserException : Exception
    {
        public PdfParserException(string message) : base(message) { }
    }

    internal class PdfParser
    {
        /// <summary>
        /// The content stream operators of the PDF format.
        /// </summary>
        internal static readonly Dictionary<string, string> Operators = ("b B b* B* BDC BI BMC BT BX c cm CS cs d d0 d1 Do DP EI EMC ET EX " +
            "f F f* G g gs h i ID j J K k l m M MP n q Q re RG rg ri s S SC sc SCN scn sh T* Tc Td TD Tf Tj TJ TL Tm Tr Ts Tw Tz v w W W* y ' \"")
            .Split(' ').ToDictionary(o => o);

        private const string Delimiters = "()<>[]{}/%";
        private readonly Dictionary<PdfObject, PdfEncoding> encodings = new Dictionary<PdfObject, PdfEncoding>();

        internal PdfObject _encrypt;
        internal List<object> _ID;

        public event EventHandler<NavigateLinkEventArgs> NavigateLink;
        public event EventHandler<TextBlockAddedEventArgs> TextBlockAdded;

        static PdfParser()
        {
            // PdfEncoding asks for the Mac Roman code page, which .NET serves through this provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public PdfParser()
        {
            Pages = new List<PdfPage>();
            Objects = new Dictionary<int, PdfObject>();
        }

        public MemoryStream DocumentStream { get; private set; }
        public List<PdfPage> Pages { get; private set; }
        public Dictionary<int, PdfObject> Objects { get; private set; }

        /// <summary>
        /// Text arrays are shown item by item, not joined into one string.
        /// </summary>
        public bool FastMode { get { return false; } }

        public void Parse(Stream stream)
        {
            DocumentStream = new MemoryStream();
            Util.CopyTo(stream, DocumentStream);
            PdfSharp.Pdf.PdfDocument document = PdfReader.Open(new MemoryStream(DocumentStream.ToArray()), PdfDocumentOpenMode.Import);
            foreach (PdfSharp.Pdf.PdfPage page in document.Pages)
            {
                PdfObject pageObject = page.Reference != null ? (PdfObject)Convert(page.Reference) : Wrap(Convert(page));
                PdfSharp.Pdf.PdfRectangle box = page.MediaBox;
                Pages.Add(new PdfPage(this, Pages.Count, pageObject, new Rect(box.X1, box.Y1, box.Width, box.Height), page.Rotate));
            }
        }

        private object Convert(PdfSharp.Pdf.PdfItem item)
        {
            PdfSharp.Pdf.Advanced.PdfReference reference = item as PdfSharp.Pdf.Advanced.PdfReference;
            if (reference != null)
            {
                PdfObject target;
                if (!Objects.TryGetValue(reference.ObjectNumber, out target))
                {
                    target = new PdfObject(this, reference.ObjectNumber, reference.GenerationNumber);
                    Objects[reference.ObjectNumber] = target;
                    PdfSharp.Pdf.PdfDictionary dictionary = reference.Value as PdfSharp.Pdf.PdfDictionary;
                    if (dictionary != null && dictionary.Stream != null)
                    {
                        target._streamData = dictionary.Stream.Value;
                    }
                    target.Content = Convert(reference.Value);
                }
                return target;
            }
            if (item is PdfSharp.Pdf.PdfDictionary)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                foreach (string key in ((PdfSharp.Pdf.PdfDictionary)item).Elements.Keys)
                {
                    dictionary[key] = Convert(((PdfSharp.Pdf.PdfDictionary)item).Elements[key]);
                }
                return dictionary;
            }
            if (item is PdfSharp.Pdf.PdfArray)
            {
                return ((PdfSharp.Pdf.PdfArray)item).Elements.Select(Convert).ToList();
            }
            if (item is PdfSharp.Pdf.PdfString)
            {
                PdfSharp.Pdf.PdfString text = (PdfSharp.Pdf.PdfString)item;
                return text.Encoding == PdfSharp.Pdf.PdfStringEncoding.Unicode
                    ? new byte[] { 0xFE, 0xFF }.Concat(Encoding.BigEndianUnicode.GetBytes(text.Value)).ToArray()
                    : Encoding.Latin1.GetBytes(text.Value);
            }
            if (item is PdfSharp.Pdf.PdfStringObject)
            {
                return Encoding.Latin1.GetBytes(((PdfSharp.Pdf.PdfStringObject)item).Value);
            }
            if (item is PdfSharp.Pdf.PdfRectangle)
            {
                PdfSharp.Pdf.PdfRectangle box = (PdfSharp.Pdf.PdfRectangle)item;
                return new[] { box.X1, box.Y1, box.X2, box.Y2 }.Select(v => (object)v.ToString("R", CultureInfo.InvariantCulture)).ToList();
            }
            if (item is PdfSharp.Pdf.PdfBoolean)
            {
                return ((PdfSharp.Pdf.PdfBoolean)item).Value ? "true" : "false";
            }
            if (item is PdfSharp.Pdf.PdfReal)
            {
                return ((PdfSharp.Pdf.PdfReal)item).Value.ToString("R", CultureInfo.InvariantCulture);
            }
            if (item == null || item is PdfSharp.Pdf.PdfNull || item is PdfSharp.Pdf.PdfNullObject)
            {
                return null;
            }
            // Names keep their slash; integers are written as in the file.
            return item.ToString();
        }

        private PdfObject Wrap(object content)
        {
            return new PdfObject(this, -1, -1) { Content = content };
        }

        internal PdfObject AsPdfObject(object item)
        {
            return item as PdfObject ?? (item == null ? null : Wrap(item));
        }

        public static string UnquoteString(string s)
        {
            if (s == null || s.Length < 2 || s[0] != '(' || s[s.Length - 1] != ')')
            {
                return s;
            }
            return PdfEncoding.GetString(Unescape(s.Substring(1, s.Length - 2)));
        }

        public static void Throw(string message)
        {
            throw new PdfParserException(message);
        }

        internal string DecodeString(byte[] bytes, PdfObject font)
        {
            PdfEncoding encoding;
            if (!encodings.TryGetValue(font, out encoding))
            {
                encoding = new PdfEncoding(font);
                encodings[font] = encoding;
            }
            return encoding.ToString(bytes);
        }

        internal void OnNavigateLink(Dictionary<string, object> annot, List<PdfPage> pages)
        {
            if (NavigateLink != null)
            {
                NavigateLink(this, new NavigateLinkEventArgs(annot, pages));
            }
        }

        internal void OnTextBlockAdded(TextBlock textBlock)
        {
            if (TextBlockAdded != null)
            {
                TextBlockAdded(this, new TextBlockAddedEventArgs() { TextBlock = textBlock });
            }
        }

        #region Tokens of a content stream

        private static bool IsWhiteSpace(int c)
        {
            return c == 0 || c == 9 || c == 10 || c == 12 || c == 13 || c == 32;
        }

        private static int Peek(BinaryReader br)
        {
            Stream s = br.BaseStream;
            if (s.Position >= s.Length)
            {
                return -1;
            }
            int c = s.ReadByte();
            s.Position--;
            return c;
        }

        /// <summary>
        /// The next token: a delimiter ("[", "&lt;&lt;", "(" and so on), a name with its slash, or a
        /// run of regular characters; null at the end.
        /// </summary>
        public string GetToken(BinaryReader br)
        {
            Stream s = br.BaseStream;
            int c;
            while (true)
            {
                c = s.ReadByte();
                if (c == '%')
                {
                    while (c != -1 && c != '\n' && c != '\r')
                    {
                        c = s.ReadByte();
                    }
                }
                if (c == -1)
                {
                    return null;
                }
                if (!IsWhiteSpace(c))
                {
                    break;
                }
            }
            if ((c == '<' || c == '>') && Peek(br) == c)
            {
                s.ReadByte();
                return new string((char)c, 2);
            }
            StringBuilder token = new StringBuilder().Append((char)c);
            if (Delimiters.IndexOf((char)c) >= 0 && c != '/')
            {
                return token.ToString();
            }
            while ((c = Peek(br)) != -1 && !IsWhiteSpace(c) && Delimiters.IndexOf((char)c) < 0)
            {
                token.Append((char)s.ReadByte());
            }
            return token.ToString();
        }

        /// <summary>
        /// The next object of a content stream, or null at its end.
        /// </summary>
        public object GetObject(BinaryReader br)
        {
            string token = GetToken(br);
            switch (token)
            {
                case "[":
                    List<object> list = new List<object>();
                    for (object o = GetObject(br); o != null && !"]".Equals(o); o = GetObject(br))
                    {
                        list.Add(o);
                    }
                    return list;
                case "<<":
                    return ReadDictionary(br, ">>");
                case "(":
                    StringBuilder literal = new StringBuilder();
                    for (int depth = 1, c = br.BaseStream.ReadByte(); c != -1; c = br.BaseStream.ReadByte())
                    {
                        if (c == '\\')
                        {
                            literal.Append((char)c);
                            c = br.BaseStream.ReadByte();
                        }
                        else if (c == '(')
                        {
                            depth++;
                        }
                        else if (c == ')' && --depth == 0)
                        {
                            break;
                        }
                        literal.Append((char)c);
                    }
                    return Unescape(literal.ToString());
                case "<":
                    StringBuilder hex = new StringBuilder();
                    for (int c = br.BaseStream.ReadByte(); c != -1 && c != '>'; c = br.BaseStream.ReadByte())
                    {
                        if (Uri.IsHexDigit((char)c))
                        {
                            hex.Append((char)c);
                        }
                    }
                    if (hex.Length % 2 == 1)
                    {
                        hex.Append('0');
                    }
                    return System.Convert.FromHexString(hex.ToString());
                default:
                    return token;
            }
        }

        /// <summary>
        /// Keys and values up to the given token: ">>" in a dictionary, "ID" in an inline image.
        /// </summary>
        internal Dictionary<string, object> ReadDictionary(BinaryReader br, string end)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            for (object key = GetObject(br); key != null && !end.Equals(key); key = GetObject(br))
            {
                dictionary[key.ToString()] = GetObject(br);
            }
            return dictionary;
        }

        /// <summary>
        /// The bytes of a literal string's body, with its escapes resolved.
        /// </summary>
        private static byte[] Unescape(string body)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < body.Length; i++)
            {
                char c = body[i];
                if (c != '\\' || i + 1 == body.Length)
                {
                    bytes.Add((byte)c);
                    continue;
                }
                c = body[++i];
                int octal = 0, digits = 0;
                while (digits < 3 && i < body.Length && body[i] >= '0' && body[i] <= '7')
                {
                    octal = octal * 8 + body[i++] - '0';
                    digits++;
                }
                if (digits > 0)
                {
                    bytes.Add((byte)octal);
                    i--;
                    continue;
                }
                switch (c)
                {
                    case 'n': bytes.Add(10); break;
                    case 'r': bytes.Add(13); break;
                    case 't': bytes.Add(9); break;
                    case 'b': bytes.Add(8); break;
                    case 'f': bytes.Add(12); break;
                    case '\r':
                    case '\n':
                        if (c == '\r' && i + 1 < body.Length && body[i + 1] == '\n')
                        {
                            i++;
                        }
                        break;
                    default: bytes.Add((byte)c); break;
                }
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// The data of a stream that follows its dictionary in the file.
        /// </summary>
        public byte[] GetStream(BinaryReader br, Dictionary<string, object> dict)
        {
            if (Peek(br) == '\r')
            {
                br.ReadByte();
            }
            if (Peek(br) == '\n')
            {
                br.ReadByte();
            }
            object length;
            dict.TryGetValue("/Length", out length);
            return br.ReadBytes(int.Parse(PdfObject.Dereference(length).ToString(), CultureInfo.InvariantCulture));
        }

        #endregion
    }

    internal class PdfPage
    {
        private string pageText;

        internal PdfPage(PdfParser parser, int pageIndex, PdfObject pdfObject, Rect pageRectangle, int rotate)
        {
            Parser = parser;
            PageIndex = pageIndex;
            PdfObject = pdfObject;
            PageRectangle = pageRectangle;
            Rotate = rotate;
        }

        public PdfParser Parser { get; private set; }
        public int PageIndex { get; private set; }
        public Rect PageRectangle { get; private set; }
        public int Rotate { get; private set; }

        /// <summary>
        /// The page's dictionary; PdfPageElement puts a form's own here while it runs the form.
        /// </summary>
        public PdfObject PdfObject { get; set; }

        /// <summary>
        /// The page's text as its text blocks index it.
        /// </summary>
        public string PageText
        {
            get
            {
                if (pageText == null)
                {
                    StringBuilder text = new StringBuilder();
                    foreach (KeyValuePair<TextBlock, int> block in new PdfPageElement(this).TextBlockIndex.OrderBy(b => b.Value))
                    {
                        text.Append('\n', Math.Max(block.Value - text.Length, 0)).Append(block.Key.Text);
                    }
                    pageText = text.ToString();
                }
                return pageText;
            }
        }

        public static byte[] GetContentData(PdfObject xObject)
        {
            return xObject.GetStreamData() ?? new byte[0];
        }

        /// <summary>
        /// The page's content streams, one after the other.
        /// </summary>
        public BinaryReader GetContent()
        {
            MemoryStream content = new MemoryStream();
            object contents = PdfObject.GetValue("/Contents");
            foreach (PdfObject part in (PdfObject.AsList(contents) ?? new List<object> { contents }).OfType<PdfObject>())
            {
                byte[] data = GetContentData(part);
                content.Write(data, 0, data.Length);
                content.WriteByte((byte)'\n');
            }
            content.Position = 0;
            return new BinaryReader(content, Encoding.Latin1);
        }

        public PdfObject GetFont(string name)
        {
            Dictionary<string, object> fonts = PdfObject.GetResource("/Font");
            object font = null;
            if (fonts != null)
            {
                fonts.TryGetValue(name, out font);
            }
            return Parser.AsPdfObject(font);
        }

        /// <summary>
        /// An inline image after BI: its dictionary up to ID, then its data up to EI.
        /// </summary>
        public PdfObject ReadInlineImage(BinaryReader br)
        {
            Dictionary<string, object> dictionary = Parser.ReadDictionary(br, "ID");
            br.ReadByte();
            Stream s = br.BaseStream;
            long start = s.Position;
            byte[] all = new byte[s.Length - start];
            s.ReadExactly(all, 0, all.Length);
            int end = 0;
            while (end + 2 < all.Length && !(all[end] == 'E' && all[end + 1] == 'I' && (end == 0 || all[end - 1] <= 32) && all[end + 2] <= 32))
            {
                end++;
            }
            if (end + 2 >= all.Length)
            {
                end = all.Length;
            }
            s.Position = start + Math.Min(end + 2, all.Length);
            PdfObject image = Parser.AsPdfObject(dictionary);
            image._streamData = all.Take(Math.Max(end - 1, 0)).ToArray();
            return image;
        }
    }
}
