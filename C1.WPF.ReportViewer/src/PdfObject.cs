/*
 * Models one indirect object of a parsed PDF: its number, its generation and its Offset in the
 * document stream, from which the content is parsed the first time Content is read. The accessors
 * look up dictionary keys and follow references to other objects through Dereference, and
 * GetResource climbs parent links to find inherited resources. GetStreamData returns the stream
 * bytes after optional AES decryption, keyed from the parser's /Encrypt dictionary. It then runs
 * each /Filter in order through Decode, and undoes predictors with DecodePredictor. Load seeks in
 * the parser's shared document stream and restores the position afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Media;
using C1.C1Zip;
using System.Linq;

namespace C1.WPF.ReportViewer
{
    internal class PdfObject
    {
        PdfParser _parser;
        object _content;
        /// <summary>
        /// Raw stream bytes as the parser read them. GetStreamData decrypts and decodes from these
        /// on every call and keeps no decoded copy.
        /// </summary>
        internal byte[] _streamData;
        internal ImageSource ImageSource;
        /// <summary>
        /// Fallback parent that GetResource climbs to when the object has no /Parent entry.
        /// </summary>
        internal PdfObject PageParentForXObject;

        /// <summary>
        /// An Offset of -1 means the object has no position in the file. Load then does nothing,
        /// and the content can only come from the Content setter.
        /// </summary>
        internal PdfObject(PdfParser parser, int id, int generation)
        {
            _parser = parser;
            ID = id;
            Generation = generation;
            Offset = -1;

        }

        public int ID { get; set; }
        public int Generation { get; set; }
        public int Offset { get; set; }

        /// <summary>
        /// Every read calls Load, which returns at once when _content is already set. So parsing
        /// happens once, unless it failed and left _content null, in which case the next read tries
        /// again.
        /// </summary>
        public object Content
        {
            get
            {
                Load();
                return _content;
            }
            set
            {
                _content = value;
            }
        }
        /// <summary>
        /// Null when the content is not a dictionary, for example an array or a number.
        /// </summary>
        public Dictionary<string, object> Dictionary { get { return Content as Dictionary<string, object>; } }

        /// <summary>
        /// Keys include the leading slash, as in "/Filter". The value comes back as stored, so a
        /// reference arrives as a PdfObject; callers follow it with Dereference, AsList or AsDict.
        /// </summary>
        public object GetValue(string key)
        {
            object obj = null;
            var dict = Dictionary;
            if (dict != null)
                dict.TryGetValue(key, out obj);
            return obj;
        }
        public PdfObject GetPdfObject(string key)
        {
            return GetValue(key) as PdfObject;
        }
        public Dictionary<string, object> GetDictionary(string key)
        {
            var o = GetValue(key);
            return AsDict(o);
        }
        /// <summary>
        /// Looks for key in this object's /Resources and climbs /Parent links, then
        /// PageParentForXObject, until one holds it. A page without its own /Resources therefore
        /// gets the /Font entry of its page-tree parent, for example.
        /// </summary>
        public Dictionary<string, object> GetResource(string key)
        {
            var o = this;
            while (true)
            {
                var resources = o.GetDictionary("/Resources");
                object obj;
                if (resources != null && resources.TryGetValue(key, out obj))
                    return AsDict(obj);
                var parent = o.GetPdfObject("/Parent");
                if (parent == null)
                    parent = o.PageParentForXObject;
                if (parent == null)
                    break;
                o = parent;
            }
            return null;
        }
        public List<object> GetList(string key)
        {
            var o = GetValue(key);
            return AsList(o);
        }
        internal static List<object> AsList(object obj)
        {
            return Dereference(obj) as List<object>;
        }
        /// <summary>
        /// Follows one level only. A reference whose content is itself a PdfObject returns that
        /// object, not its content.
        /// </summary>
        internal static object Dereference(object obj)
        {
            var po = obj as PdfObject;
            if (po == null)
                return obj;
            return po.Content;
        }
        internal static Dictionary<string, object> AsDict(object obj)
        {
            return Dereference(obj) as Dictionary<string, object>;
        }
        /// <summary>
        /// Byte strings are decoded through PdfEncoding, names and other strings pass through as
        /// they are, and the result is then unquoted.
        /// </summary>
        public string GetString(string key)
        {
            var o = Dereference(GetValue(key));
            var s = o is byte[] ? PdfEncoding.GetString((byte[])o) : o as string;
            return PdfParser.UnquoteString(s);
        }
        /// <summary>
        /// int.Parse throws when the key is missing or its value is not an integer.
        /// </summary>
        public int GetInt(string key)
        {
            var s = GetString(key);
            return int.Parse(s);
        }
        public byte[] GetStreamData()
        {
            Load();
            var data = _streamData;
            // Decryption key. MD5 runs over a fixed 32-byte table, the /O entry, the low-to-high
            // bytes of /P and the first /ID string. The digest is then hashed 50 more times.
            if (_parser._encrypt != null)
            {
                var h = MD5.Create();
                var padding = new byte[]{ 0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
						0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A };
                h.TransformBlock(padding, 0, padding.Length, null, 0);
                var o = (byte[])_parser._encrypt.GetValue("/O");
                h.TransformBlock(o, 0, o.Length, null, 0);
                var p = _parser._encrypt.GetInt("/P");
                var pArr = new byte[] { (byte)p, (byte)(p >> 8), (byte)(p >> 16), (byte)(p >> 24) };
                h.TransformBlock(pArr, 0, pArr.Length, null, 0);
                if (_parser._ID != null && _parser._ID.Count > 0)
                {
                    var id = (byte[])_parser._ID[0];
                    h.TransformBlock(id, 0, id.Length, null, 0);
                }

                h.TransformFinalBlock(new byte[0], 0, 0);
                byte[] key = h.Hash;

                // keyLength exceeds the 16-byte MD5 digest, so each round hashes the whole
                // previous digest.
                var keyLength = 128;
                for (int i = 0; i < 50; i++)
                {
                    h.Initialize();
                    key = h.ComputeHash(key, 0, Math.Min(keyLength, key.Length));
                }

                h.Initialize();
                h.TransformBlock(key, 0, key.Length, null, 0);
                // The per-object key hashes the document key, the low three bytes of the object
                // number, the low two bytes of the generation and a fixed four-byte suffix. The
                // 16-byte result keys AES-128.
                var objArr = new byte[] { (byte)this.ID, (byte)(this.ID >> 8), (byte)(this.ID >> 16), (byte)this.Generation, (byte)(this.Generation >> 8) };
                h.TransformBlock(objArr, 0, objArr.Length, null, 0);
                var sAlTArr = new byte[] { 0x73, 0x41, 0x6C, 0x54 };
                h.TransformFinalBlock(sAlTArr, 0, sAlTArr.Length);
                
                // The first block of the stream, 16 bytes, is the IV. The rest is ciphertext and
                // is decrypted with the AesManaged defaults, CBC mode with PKCS7 padding.
                var aes = new AesManaged();
                aes.Key = h.Hash;
                aes.IV = data.Take(aes.BlockSize / 8).ToArray();
                data = aes.CreateDecryptor().TransformFinalBlock(data, aes.BlockSize / 8, data.Length - aes.BlockSize / 8);
            }

            // /DP is the abbreviated key used by inline images.
            var decodeParms = GetValue("/DecodeParms") ?? GetValue("/DP");
            var filter = GetString("/Filter");
            if (filter != null)
                data = Decode(filter, Dereference(decodeParms) as Dictionary<string, object>, data);
            else
            {
                var filters = GetValue("/Filter") as List<object>;
                if (filters != null)
                {
                    // A /DecodeParms array pairs with the filters by index. Without one, every
                    // filter runs with no parameters, so no predictor is undone.
                    var arr = decodeParms as List<object>;
                    if (arr == null)
                        for (int i = 0; i < filters.Count; i++)
                            data = Decode(filters[i] as string, null, data);
                    else
                        for (int i = 0; i < filters.Count; i++)
                            data = Decode(filters[i] as string, Dereference(arr[i]) as Dictionary<string, object>, data);
                }
            }
            return data;
        }
        /// <summary>
        /// Undoes one filter. An unknown filter name, such as /DCTDecode, returns the data
        /// unchanged.
        /// </summary>
        private byte[] Decode(string filter, Dictionary<string, object> decodeParms, byte[] data)
        {
            if (filter == "/FlateDecode")
            {

                // Skips the two-byte zlib header that comes before the deflate data.
                using (var ms = new MemoryStream(data, 2, data.Length - 2))
                {
                    using (var z = new C1ZStreamReader(ms, false, false))
                    {
                        using (var ms2 = new MemoryStream())
                        {
                            Util.CopyTo(z, ms2);
                            data = ms2.ToArray();
                        }
                    }
                }
                if (decodeParms != null)
                    data = DecodePredictor(data, decodeParms);
            }
            if (filter == "/LZWDecode")
            {
                System.IO.MemoryStream msdecompressed = new System.IO.MemoryStream();

                C1.WPF.ReportViewer.LZWDecoder lzd = new C1.WPF.ReportViewer.LZWDecoder();
                lzd.Decode(data, msdecompressed);

                data = msdecompressed.ToArray();
                if (decodeParms != null)
                    data = DecodePredictor(data, decodeParms);
            }
            else if (filter == "/ASCII85Decode")
                data = ASCII85Decode(new MemoryStream(data));
            else if (filter == "/CCITTFaxDecode")
            {
                var w = GetInt("/Width");
                var h = GetInt("/Height");
                int k = 0;
                bool blackIs1 = false;
                bool align = false;
                object o;
                if (decodeParms != null)
                {
                    if (decodeParms.TryGetValue("/K", out o))
                        int.TryParse(o.ToString(), out k);
                    if (decodeParms.TryGetValue("/BlackIs1", out o))
                        bool.TryParse(o.ToString(), out blackIs1);
                    if (decodeParms.TryGetValue("/EncodedByteAlign", out o))
                        bool.TryParse(o.ToString(), out align);
                }

                // The output holds one bit per pixel, with each row padded to a byte: width 10 and
                // height 3 need 2*3 = 6 bytes. The long arithmetic rejects sizes that would not
                // fit in int.
                if (w <= 0 || h <= 0 || ((long)w + 7) / 8 * h > int.MaxValue)
                    throw new ArgumentException("Invalid image size in CCITTFaxDecode");
                int decodedSize = (int)(((long)w + 7) / 8 * h);
                var decodedData = new byte[decodedSize];
                var fax = new TIFFFaxDecompressor();

                // Following the PDF meaning of /K, zero or a positive value goes to DecodeRaw, and
                // a negative value goes to the T6 decoder.
                if (k == 0 || k > 0)
                {
                    var options = k > 0 ? 1 : 0;
                    options |= align ? 0x4 : 0;
                    fax.SetOptions(1, 3, options, 0);
                    fax.DecodeRaw(decodedData, data, w, h);
                    // When decoding reports failures, it retries with the second SetOptions
                    // argument at 2. The retry's output is kept only if it reports fewer failures.
                    if (fax.fails > 0)
                    {
                        var tmp = new byte[decodedSize];
                        int savedFails = fax.fails;
                        fax.SetOptions(1, 2, options, 0);
                        fax.DecodeRaw(tmp, data, w, h);
                        if (fax.fails < savedFails)
                        {
                            decodedData = tmp;
                        }
                    }
                }
                else
                {
                    var t6Decoder = new TIFFFaxDecoder(1, w, h);
                    t6Decoder.DecodeT6(decodedData, data, 0, h, 0);
                }
                // /BlackIs1 defaults to false, and in that case every decoded byte is inverted.
                if (!blackIs1)
                {
                    int count = decodedData.Length;
                    for (int i = 0; i < count; i++)
                        decodedData[i] ^= 0xff;
                }

                data = decodedData;
            }

            return data;
        }

        /// <summary>
        /// Decodes ASCII base-85 text into bytes.
        /// </summary>
        public static byte[] ASCII85Decode(Stream inp)
        {
            MemoryStream ms = new MemoryStream();
            int state = 0;
            int[] chars = new int[5];
            while (true)
            {
                int r = inp.ReadByte();
                // Decoding stops at end of input or at '~', the start of the "~>" end marker.
                if (r == -1 || r == '~')
                    break;
                if (char.IsWhiteSpace((char)r))
                    continue;
                // 'z' stands for four zero bytes only at the start of a group. Anywhere else it
                // fails the '!'..'u' test below and throws.
                if (r == 'z' && state == 0)
                {
                    ms.WriteByte(0);
                    ms.WriteByte(0);
                    ms.WriteByte(0);
                    ms.WriteByte(0);
                    continue;
                }
                if (r < '!' || r > 'u')
                {
                    throw new ArgumentException("Illegal character in ASCII85decode");
                }
                chars[state] = r - '!';
                ++state;
                if (state == 5)
                {
                    state = 0;
                    int d = 0;
                    // Five characters form a big-endian base-85 number; "!!!!!" gives four zero
                    // bytes. Values above int.MaxValue wrap in the default unchecked arithmetic,
                    // but the low 32 bits the shifts read stay correct.
                    for (int k = 0; k < 5; ++k)
                        d = d * 85 + chars[k];
                    ms.WriteByte((byte)(d >> 24));
                    ms.WriteByte((byte)(d >> 16));
                    ms.WriteByte((byte)(d >> 8));
                    ms.WriteByte((byte)(d));
                }
            }
            // A trailing group of two, three or four characters yields one, two or three bytes.
            // Fixed terms fill in the missing places before the top bytes are taken. A single
            // leftover character yields nothing.
            int count = 0;
            if (state == 2)
            {
                count = chars[0] * 85 * 85 * 85 * 85 + chars[1] * 85 * 85 * 85 + 85 * 85 * 85 + 85 * 85 + 85;
                ms.WriteByte((byte)(count >> 24));
            }
            else if (state == 3)
            {
                count = chars[0] * 85 * 85 * 85 * 85 + chars[1] * 85 * 85 * 85 + chars[2] * 85 * 85 + 85 * 85 + 85;
                ms.WriteByte((byte)(count >> 24));
                ms.WriteByte((byte)(count >> 16));
            }
            else if (state == 4)
            {
                count = chars[0] * 85 * 85 * 85 * 85 + chars[1] * 85 * 85 * 85 + chars[2] * 85 * 85 + chars[3] * 85 + 85;
                ms.WriteByte((byte)(count >> 24));
                ms.WriteByte((byte)(count >> 16));
                ms.WriteByte((byte)(count >> 8));
            }
            return ms.ToArray();
        }


        internal PdfParser Parser
        {
            get { return _parser; }
        }
        /// <summary>
        /// Wraps the parser's document stream in a new BinaryReader on each call.
        /// </summary>
        internal void Load()
        {
            var br = new BinaryReader(Parser.DocumentStream);
            Load(br, true);
        }
        /// <summary>
        /// Seeks to Offset, parses the object, and seeks back so a caller in the middle of parsing
        /// keeps its place. With readHeader true, the text "id generation obj" must agree with any
        /// known ID and Generation (values above -1), and "endobj" must follow. With readHeader
        /// false, the content is parsed directly at Offset.
        /// </summary>
        internal void Load(BinaryReader br, bool readHeader)
        {
            if (_content != null)
                return;
            if (Offset < 0)
                return;
            var stream = br.BaseStream;
            var old = stream.Position;
            stream.Seek(Offset, SeekOrigin.Begin);
            try
            {
                if (readHeader)
                {
                    var id = int.Parse(Parser.GetToken(br));
                    var generation = int.Parse(Parser.GetToken(br));
                    var obj = Parser.GetToken(br);
                    if (ID > -1 && id != ID || (Generation > -1 && generation != Generation || obj != "obj"))
                        PdfParser.Throw("inconsistent object id/generation info");
                    ID = id;
                    Generation = generation;
                }
                _content = Parser.GetObject(br);
                var token = Parser.GetToken(br);
                if (token == "stream")
                {
                    var dict = Dictionary;
                    _streamData = Parser.GetStream(br, dict);
                    token = Parser.GetToken(br);
                }
                if (readHeader && token != "endobj")
                    PdfParser.Throw("missing 'endobj' token");
            }
            catch (PdfParserException)
            {
            }
            stream.Seek(old, SeekOrigin.Begin);
        }
        /// <summary>
        /// Undoes a predictor on decompressed data. It reads /Predictor, /Columns, /Colors and
        /// /BitsPerComponent, defaulting to 1, 1 and 8, and returns the data untouched when
        /// /Predictor is absent or not a number.
        /// </summary>
        internal static byte[] DecodePredictor(byte[] data, Dictionary<string, object> decodeParameters)
        {
            object obj;
            if (!decodeParameters.TryGetValue("/Predictor", out obj))
                return data;
            var p = 0;
            if (!int.TryParse(obj.ToString(), out p))
                return data;

            int columns = 1;
            if (decodeParameters.TryGetValue("/Columns", out obj))
                int.TryParse(obj.ToString(), out columns);

            int colors = 1;
            if (decodeParameters.TryGetValue("/Colors", out obj))
                int.TryParse(obj.ToString(), out colors);

            int bitsPerComponent = 8;
            if (decodeParameters.TryGetValue("/BitsPerComponent", out obj))
                int.TryParse(obj.ToString(), out bitsPerComponent);

            // TIFF predictor, done in place byte by byte. Each row is columns*colors bytes, and
            // every byte after the first pixel adds the byte colors places earlier, wrapping
            // modulo 256. With colors 3 and columns 2, row 0 covers bytes 0..5, and bytes 3..5 add
            // bytes 0..2.
            if (p == 2)
            {
                for (int j = 0; j < data.Length / (columns * colors); j++)
                {
                    int k = colors * (j * columns + 1);
                    for (int l = colors; l < columns * colors; l++)
                    {
                        data[k] += data[k - colors];
                        k++;
                    }
                }
            }
            // Values up to 10, including 2 after its pass above, return here. Larger values use
            // the PNG row filters below.
            if (p <= 10)
                return data;
            // For example, 3 colours at 8 bits over 100 columns give 3 bytes per pixel and 300
            // bytes per row. Each row in the input is led by one filter-type byte, which the
            // output leaves out.
            int bytesPerPixel = (colors * bitsPerComponent + 7) / 8;
            int bytesPerRow = (colors * columns * bitsPerComponent + 7) / 8;
            var curr = new byte[bytesPerRow];
            var prev = new byte[bytesPerRow];
            using (var msi = new MemoryStream(data))
            {
                using (var br = new BinaryReader(msi))
                {
                    using (var ms = new MemoryStream())
                    {
                        while (true)
                        {
                            int filterType;
                            try
                            {
                                // End of data, a short final row or a read exception returns the
                                // rows decoded so far.
                                if (br.PeekChar() < 0)
                                    return ms.ToArray();
                                filterType = br.ReadByte();
                                int offset = 0;
                                while (offset < bytesPerRow)
                                {
                                    int num = br.Read(curr, offset, bytesPerRow - offset);
                                    if (num <= 0)
                                        return ms.ToArray();
                                    offset += num;
                                }
                            }
                            catch
                            {
                                return ms.ToArray();
                            }
                            // PNG filter types: 0 None, 1 Sub, 2 Up, 3 Average, 4 Paeth. For the
                            // first pixel of a row, the left and upper-left neighbours count as
                            // zero, and prev starts as a zero row.
                            switch (filterType)
                            {
                                case 0:
                                    break;
                                case 1:
                                    for (int i = bytesPerPixel; i < bytesPerRow; i++)
                                        curr[i] += curr[i - bytesPerPixel];
                                    break;
                                case 2:
                                    for (int i = 0; i < bytesPerRow; i++)
                                        curr[i] += prev[i];
                                    break;
                                case 3:
                                    for (int i = 0; i < bytesPerPixel; i++)
                                        curr[i] += (byte)(prev[i] / 2);
                                    for (int i = bytesPerPixel; i < bytesPerRow; i++)
                                        curr[i] += (byte)(((curr[i - bytesPerPixel] & 0xff) + (prev[i] & 0xff)) / 2);
                                    break;
                                case 4:
                                    for (int i = 0; i < bytesPerPixel; i++)
                                        curr[i] += prev[i]; // PaethPredictor(0, prev[i], 0)=prev[i]
                                    for (int i = bytesPerPixel; i < bytesPerRow; i++)
                                    {
                                        int a = curr[i - bytesPerPixel] & 0xff;
                                        int b = prev[i] & 0xff;
                                        int c = prev[i - bytesPerPixel] & 0xff;
                                        // Paeth picks whichever of a, b and c is closest to a+b-c,
                                        // preferring a and then b on ties. With a=10, b=20 and
                                        // c=15, the estimate is 15, so pa=5, pb=5 and pc=0, and c
                                        // is chosen.
                                        int value = a + b - c;
                                        int pa = Math.Abs(value - a);
                                        int pb = Math.Abs(value - b);
                                        int pc = Math.Abs(value - c);
                                        curr[i] += (byte)((pa <= pb && pa <= pc) ? a : (pb <= pc ? b : c));
                                    }
                                    break;
                                default:
                                    // An unknown filter type returns the whole input undecoded and
                                    // drops any rows already decoded.
                                    return data;
                            }
                            ms.Write(curr, 0, curr.Length);
                            // Swapping buffers keeps the row just written as prev for the next row
                            // without allocating.
                            var tmp = prev;
                            prev = curr;
                            curr = tmp;
                        }
                    }
                }
            }
        }
    }
}
