/*
 * Stand-ins for the image helpers of the viewer assembly (C1.WPF.ReportViewer): the LZW filter
 * hands on to PDFsharp's; the PNG stream writes the chunks of a PNG file around the zlib data that
 * PngCodec gives it. The CCITT fax decoders are not rebuilt: no served package decodes fax
 * images, so such an image stays blank.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace C1.WPF.ReportViewer
{
    internal class LZWDecoder
    {
        public void Decode(byte[] data, MemoryStream output)
        {
            byte[] decoded = new PdfSharp.Pdf.Filters.LzwDecode().Decode(data, (PdfSharp.Pdf.Filters.FilterParms)null);
            output.Write(decoded, 0, decoded.Length);
        }
    }

    internal class TIFFFaxDecompressor
    {
        public int fails;

        public void SetOptions(int fillOrder, int compression, int t4Options, int t6Options) { }

        public void DecodeRaw(byte[] buffer, byte[] compressedData, int width, int height) { }
    }

    internal class TIFFFaxDecoder
    {
        public TIFFFaxDecoder(int fillOrder, int width, int height) { }

        public void DecodeT6(byte[] buffer, byte[] compressedData, int startX, int height, int tiffT6Options) { }
    }

    /// <summary>
    /// A PNG file of 8 bits per sample. Without a zlib header the data is the Bitmap's buffer,
    /// rows of stored deflate blocks with four bytes a pixel, which is compressed here.
    /// </summary>
    internal class PngStream : MemoryStream
    {
        public PngStream(byte[] data, byte[] header, int width, int height, byte colorType, bool useChecksum)
        {
            byte[] zlib;
            if (header != null)
            {
                zlib = new byte[header.Length + data.Length];
                header.CopyTo(zlib, 0);
                data.CopyTo(zlib, header.Length);
            }
            else
            {
                int rowLength = (width << 2) + Bitmap._rowExtra;
                MemoryStream compressed = new MemoryStream();
                using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Fastest, true))
                {
                    for (int row = 0; row < height; row++)
                    {
                        z.Write(data, row * rowLength + Bitmap._rowExtra - 1, rowLength - Bitmap._rowExtra + 1);
                    }
                }
                zlib = compressed.ToArray();
            }
            Write(PngCodec.Signature, 0, PngCodec.Signature.Length);
            byte[] ihdr = new byte[13];
            BigEndian(width).CopyTo(ihdr, 0);
            BigEndian(height).CopyTo(ihdr, 4);
            ihdr[8] = 8;
            ihdr[9] = colorType;
            Chunk(PngCodec.IHDR, ihdr);
            Chunk(PngCodec.IDAT, zlib);
            Chunk(PngCodec.IEND, new byte[0]);
            Position = 0;
        }

        private static byte[] BigEndian(int value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private void Chunk(string type, byte[] data)
        {
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            Write(BigEndian(data.Length), 0, 4);
            Write(typeAndData, 0, typeAndData.Length);
            Write(BigEndian((int)Crc32.GetCrc(typeAndData)), 0, 4);
        }
    }
}
