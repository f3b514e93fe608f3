/*
 * Turns the stream of a PDF image, or of an image mask, into a WPF ImageSource. GetImage first
 * checks that every filter on the stream is one that GetStreamData decodes. It then offers the
 * decoded bytes to the RGB, indexed, monochrome and gray decoders in that order. Each decoder
 * returns null unless the byte length or colour space fits it, and the first non-null result wins.
 * If a filter is outside the list, or no decoder fits, the stream bytes go to
 * Util.CreateImageSource instead. Every decoder paints pixels one at a time into a Bitmap through
 * the three small wrappers at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF.ReportViewer
{
    internal static class PdfImageDecoder
    {
        /// <summary>
        /// Cached placeholder image, filled on the first read of ImageNotAvailable.
        /// </summary>
        static ImageSource _imgNotAvailable;
        /// <summary>
        /// colorSpaceDict resolves a /ColorSpace given by name, which only the indexed decoder
        /// needs. Any exception thrown on the way, such as a missing /Width or a malformed palette,
        /// is swallowed and gives null rather than the fallback.
        /// </summary>
        public static ImageSource GetImage(Dictionary<string, object> colorSpaceDict, PdfObject obj)
        {
            var data = obj.GetStreamData();
            // ms stays at position 0 for the fallback at the end, because the gray decoder is
            // handed its own MemoryStream and never advances this one.
            var ms = new MemoryStream(data);
            try
            {
                // supported starts true and is ANDed once per filter, so a stream with no /Filter
                // counts as supported, and one unknown name in a filter array sends the whole
                // image to the fallback.
                bool supported = true;
                var filter = obj.GetString("/Filter");
                if (filter != null)
                    supported &= (filter == "/FlateDecode" || filter == "/LZWDecode" || filter == "/CCITTFaxDecode" || filter == "/ASCII85Decode");
                else
                {
                    // With an array such as [/ASCII85Decode /FlateDecode], every entry must be one
                    // of the four names.
                    var list = obj.GetValue("/Filter") as List<object>;
                    if (list != null)
                        foreach (var l in list)
                        {
                            filter = l as string;
                            supported &= (filter == "/FlateDecode" || filter == "/LZWDecode" || filter == "/CCITTFaxDecode" || filter == "/ASCII85Decode");
                        }
                }

                if (supported)
                {
                    // /W and /H are the abbreviated keys used by inline images. When both
                    // spellings are missing, int.Parse throws, and the catch turns that into a
                    // null result.
                    int width = int.Parse(obj.GetString("/Width") ?? obj.GetString("/W"));
                    int height = int.Parse(obj.GetString("/Height") ?? obj.GetString("/H"));

                    // 1. RGB
                    ImageSource img = GetImageRGB(obj, width, height, data);

                    // 2. Indexed, before monochrome: a two-colour palette also has one bit a pixel
                    if (img == null)
                        img = GetImageIndexed(colorSpaceDict, obj, width, height, data);

                    // 3. Monochrome
                    if (img == null)
                        img = GetImageMonochrome(obj, width, height, data);

                    // 4. DEVICEGRAY
                    if (img == null)
                        img = GetImageDeviceGray(obj, width, height, new MemoryStream(data), false);

                    if (img != null)
                        return img;
                }

                // Reached when a filter is outside the list or no decoder accepted the data. For
                // filters that Decode leaves alone, such as /DCTDecode, the bytes are still in
                // their encoded form at this point.
                return Util.CreateImageSource(ms);
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Only a single /FlateDecode or /CCITTFaxDecode filter, or no filter at all, is accepted.
        /// The colour space must also be the name /DeviceGray, which GetImageDeviceGray checks.
        /// Each gray value becomes the alpha of a white pixel, so 0 is fully transparent and 255
        /// fully opaque. Exceptions give null.
        /// </summary>
        public static ImageSource GetImageMask(PdfObject obj)
        {
            var data = obj.GetStreamData();
            var ms = new MemoryStream(data);
            try
            {
                var filter = obj.GetString("/Filter");
                if (filter == "/FlateDecode" || filter == "/CCITTFaxDecode" || filter == null)
                {
                    int width = obj.GetInt("/Width");
                    int height = obj.GetInt("/Height");
                    return GetImageDeviceGray(obj, width, height, new MemoryStream(data), true);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Loads the first embedded resource whose name ends in ImageNotAvailable.png and caches
        /// it. If no such resource exists, the property returns null and repeats the search on
        /// every read.
        /// </summary>
        public static ImageSource ImageNotAvailable
        {
            get
            {
                if (_imgNotAvailable == null)
                {
                    var assembly = typeof(PdfImageDecoder).Assembly;
                    foreach (var resource in assembly.GetManifestResourceNames())
                        if (resource.EndsWith("ImageNotAvailable.png"))
                        {
                            var s = assembly.GetManifestResourceStream(resource);
                            _imgNotAvailable = Util.CreateImageSource(s);
                            break;
                        }
                }
                return _imgNotAvailable;
            }
        }

        /// <summary>
        /// Accepts the data only when it holds exactly three bytes per pixel, so a 4x2 image needs
        /// exactly 24 bytes. Anything else returns null so the next decoder can try. The long cast
        /// keeps width*height*3 from overflowing int.
        /// </summary>
        private static ImageSource GetImageRGB(PdfObject obj, int width, int height, byte[] data)
        {
            if (width > 0 && height > 0 && data.Length == (long)width * height * 3)
            {
                byte[] rgbMask = null;
                // A /Mask given as six numbers is read as inclusive colour-key ranges [rmin rmax
                // gmin gmax bmin bmax]. byte.Parse throws for numbers outside 0..255, which makes
                // GetImage return null. A /Mask that is not a list is ignored here.
                var mask = obj.GetValue("/Mask")as List<object>;
                if (mask != null && mask.Count == 6)
                {
                    rgbMask = new byte[6];
                    for (int i = 0; i < 6; i++)
                        rgbMask[i] = byte.Parse(mask[i].ToString());
                }

                var bmp = CreateBitmap(width, height);
                int pos = 0;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var r = data[pos];
                        var g = data[pos + 1];
                        var b = data[pos + 2];
                        var a = GetAlpha(r, g, b, rgbMask);
                        SetPixel(bmp, x, y, Color.FromArgb(a, r, g, b));
                        pos += 3;
                    }
                }
                return GetImageSource(bmp);
            }

            return null;
        }

        /// <summary>
        /// A pixel becomes transparent only when all three components fall inside their inclusive
        /// ranges. With mask [0 10 0 10 200 255], the pixel (5,3,220) gets alpha 0 and (5,3,100)
        /// gets 255. Without a mask, alpha is always 255.
        /// </summary>
        private static byte GetAlpha(byte r, byte g, byte b, byte[] rgbMask)
        {
            bool mask = rgbMask != null &&
				( r >= rgbMask[0] && r <= rgbMask[1]) &&
				( g >= rgbMask[2] && g <= rgbMask[3]) &&
				( b >= rgbMask[4] && b <= rgbMask[5]);
            return (byte)(mask ? 0 : 255);
        }

        private static ImageSource GetImageMonochrome(PdfObject obj, int width, int height, byte[] data)
        {
            // With width 10, pad is 6, so each row takes 16 bits, or 2 bytes, and a 10x4 image
            // must be exactly 8 bytes long. Only the byte length decides, not /BitsPerComponent.
            int pad = (8 - width % 8) % 8; // pad scan lines to byte boundary
            if (width > 0 && height > 0 && data.Length == ((long)width + pad) * height / 8)
            {
                var bmp = CreateBitmap(width, height);
                int pos = 0;
                // By default 0 bits paint black, and 1 bits paint white, or transparent for an
                // image mask. Decode values are stored as strings, so a /Decode starting with "1"
                // swaps the two: 0 bits take the white or transparent colour and 1 bits paint
                // black.
                Color back = Colors.Black;
                Color fore;
                if (object.Equals(obj.GetValue("/ImageMask") ?? obj.GetValue("/IM"), "true"))
                    fore = Colors.Transparent;
                else
                    fore = Colors.White;
                var decode = (obj.GetValue("/Decode") ?? obj.GetValue("/D")) as List<object>; // D[1,0]
                if (decode != null)
                    if (object.Equals(decode[0], "1"))
                    {
                        back = fore;
                        fore = Colors.Black;
                    }
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x += 8)
                    {
                        // Each byte covers eight pixels, read most significant bit first. The x +
                        // i < width test skips the padding bits in a row's last byte.
                        var bits = data[pos++];
                        for (int i = 0; i < 8; i++)
                        {
                            if (x + i < width)
                            {
                                int b = (bits >> (7 - i)) & 1;
                                var color = b == 0 ? back : fore;
                                SetPixel(bmp, x + i, y, color);
                            }
                        }
                    }
                }
                return GetImageSource(bmp);
            }
            return null;
        }

        /// <summary>
        /// Decodes palette images, where each pixel is an index into a lookup table. The colour
        /// space is an array [/Indexed base hival lookup], and the lookup table is either a stream
        /// object or a byte string.
        /// </summary>
        private static ImageSource GetImageIndexed(Dictionary<string, object> colorSpaceDict, PdfObject obj, int width, int height, byte[] data)
        {
            // A colour space given by name is looked up in colorSpaceDict. An unknown name leaves
            // colorSpace null, and the method returns null.
            var colorSpace = obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS");
            if (colorSpace is string)
                colorSpaceDict.TryGetValue(colorSpace as string, out colorSpace);
            var arr = PdfObject.AsList(colorSpace);
            int bitsPerComponent = 8;
            var bpc = (obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")) as string;
            if (bpc != null)
                bitsPerComponent = int.Parse(bpc);
            if (arr != null && arr.Count>=4 && arr[0].ToString() == "/Indexed")
            {
                int hival = int.Parse(arr[2].ToString());

                byte[] pal;
                var o = arr[3] as PdfObject;
                if (o != null)
                    pal = o.GetStreamData();
                else
                    pal = arr[3] as byte[];

                // Each row starts on a byte boundary: width 5 at 4 bits is 20 bits, which rounds
                // up to 3 bytes per row. Data shorter than rowBytes * height returns null before
                // any pixel is read.
                long rowBytes = ((long)width * bitsPerComponent + 7) / 8;
                if (width <= 0 || height <= 0 || bitsPerComponent <= 0 || data.Length < rowBytes * height)
                    return null;

                // The base colour space is a name, or an ICC profile (also by reference) whose
                // component count gives the device space.
                var baseObj = PdfObject.Dereference(arr[1]);
                var baseCS = baseObj as string;
                var iccBased = baseObj as List<object>;
                // For an ICC-based base space, /N of 1 maps to gray and 4 to CMYK; any other value
                // is treated as RGB. If the second element is not a PdfObject, the cast throws,
                // and GetImage returns null.
                if (iccBased != null && iccBased.Count > 1 && object.Equals(iccBased[0], "/ICCBased"))
                {
                    var n = ((PdfObject)iccBased[1]).GetString("/N");
                    baseCS = n == "1" ? "/DeviceGray" : n == "4" ? "/DeviceCMYK" : "/DeviceRGB";
                }

                var bmp = CreateBitmap(width, height);
                int pos = 0;
                for (int y = 0; y < height; y++)
                {
                    // The bit buffer is reset at each row, so any leftover bits in a row's last
                    // byte are dropped.
                    int bitBuf = 0;
                    int bits = 0;
                    for (int x = 0; x < width; x++)
                    {
                        if (bits < bitsPerComponent)
                        {
                            bitBuf <<= 8;
                            bitBuf |= data[pos++];
                            bits += 8;
                        }
                        // Takes the top bitsPerComponent of the unread bits, and the XOR then
                        // clears them. At 4 bits, the byte 0xA3 gives index 10, leaves 3 in bitBuf
                        // with 4 bits counted, and the next pixel reads 3 without loading another
                        // byte.
                        int palIndex = (bitBuf >> (bits - bitsPerComponent));
                        bitBuf ^= palIndex << (bits - bitsPerComponent);
                        bits -= bitsPerComponent;

                        var color = GetPaletteColor(pal, baseCS, palIndex);
                        SetPixel(bmp, x, y, color);
                    }
                }
                return GetImageSource(bmp);
            }
            return null;
        }

        /// <summary>
        /// Each table entry is one, three or four bytes, depending on the base space. A missing
        /// table or an index past the end gives default(Color), with every channel zero, which is
        /// transparent. A base name outside the three handled ones also ends with default(Color).
        /// </summary>
        private static Color GetPaletteColor(byte[] pal, string baseCS, int palIndex)
        {
            int components = baseCS == "/DeviceRGB" ? 3 : (baseCS == "/DeviceCMYK" ? 4 : 1);
            if (pal == null || palIndex < 0 || ((long)palIndex + 1) * components > pal.Length)
                return new Color();
            switch (baseCS)
            {
                case "/DeviceGray":
                    return Color.FromArgb(255, pal[palIndex], pal[palIndex], pal[palIndex]);
                case "/DeviceRGB":
                    return Color.FromArgb(255, pal[palIndex * 3], pal[palIndex * 3 + 1], pal[palIndex * 3 + 2]);
                case "/DeviceCMYK":
                    double c = pal[palIndex * 4] / 255.0, m = pal[palIndex * 4 + 1] / 255.0, y = pal[palIndex * 4 + 2] / 255.0, k = pal[palIndex * 4 + 3] / 255.0;
                    // (c*(k-1)+1-k) equals (1-c)*(1-k). For example, c = 0.5 and k = 0.5 give
                    // 0.25, and the channel becomes 63.
                    return Color.FromArgb(255, (byte)((c * (k - 1) + 1 - k) * 255), (byte)((m * (k - 1) + 1 - k) * 255), (byte)((y * (k - 1) + 1 - k) * 255));
            }
            return new Color();
        }

        /// <summary>
        /// Scales each channel by alpha and packs the result as 0xAARRGGBB. For example, a = 128
        /// and r = 200 give a red channel of 100.
        /// </summary>
        private static int GetColor(byte a, byte r, byte g, byte b)
        {
            // color components are pre-multiplied:
            // http://msdn.microsoft.com/en-us/library/aa940334.aspx
            if (a != 255)
            {
                r = (byte)(r * (a / 255.0));
                g = (byte)(g * (a / 255.0));
                b = (byte)(b * (a / 255.0));
            }
            return a << 24 | r << 16 | g << 8 | b;
        }

        /// <summary>
        /// Runs only when /ColorSpace is the plain name /DeviceGray; arrays such as an ICC-based
        /// space return null. Reading starts at the stream's current position, and the length check
        /// counts only the bytes that remain after it.
        /// </summary>
        private static ImageSource GetImageDeviceGray(PdfObject obj, int width, int height, Stream data, bool mask)
        {
            string colorSpace = ((obj.GetValue("/ColorSpace") ?? obj.GetValue("/CS")) as string);
            int bitsPerComponent = 8;
            var bpc = (obj.GetValue("/BitsPerComponent") ?? obj.GetValue("/BPC")) as string;
            if (bpc != null)
                bitsPerComponent = int.Parse(bpc);
            if (colorSpace == "/DeviceGray")
            {
                long rowBytes = ((long)width * bitsPerComponent + 7) / 8;
                if (width <= 0 || height <= 0 || bitsPerComponent <= 0 || data.Length - data.Position < rowBytes * height)
                    return null;
                var bmp = CreateBitmap(width, height);
                for (int y = 0; y < height; y++)
                {
                    int bitBuf = 0;
                    int bits = 0;
                    for (int x = 0; x < width; x++)
                    {
                        if (bits < bitsPerComponent)
                        {
                            bitBuf <<= 8;
                            bitBuf |= data.ReadByte();
                            bits += 8;
                        }
                        byte gray = (byte)(bitBuf >> (bits - bitsPerComponent));
                        bitBuf ^= gray << (bits - bitsPerComponent);
                        bits -= bitsPerComponent;
                        // Fewer bits than eight are scaled to 0..255.
                        if (bitsPerComponent < 8)
                            gray = (byte)(gray * 255 / ((1 << bitsPerComponent) - 1));

                        var color = mask 
                            ? Color.FromArgb(gray, 255, 255, 255)
                            : Color.FromArgb(255, gray, gray, gray);

                        SetPixel(bmp, x, y, color);
                    }
                }

                return GetImageSource(bmp);
            }
            return null;
        }

        /// <summary>
        /// Every Bitmap in this class is made, painted and converted only through these three
        /// wrappers.
        /// </summary>
        private static Bitmap CreateBitmap(int width, int height)
        {
            return new Bitmap(width, height);
        }

        private static void SetPixel(Bitmap bmp, int x, int y, Color color)
        {
            bmp.SetPixel(x, y, color);
        }

        private static ImageSource GetImageSource(Bitmap bmp)
        {
            return bmp.ImageSource;
        }
    }
}
