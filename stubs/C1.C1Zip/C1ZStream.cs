/*
 * Stand-in for the zlib streams of C1.C1Zip: reading and writing hand on to
 * System.IO.Compression's DeflateStream and ZLibStream.
 */
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
    public enum CompressionLevelEnum { NoCompression, DefaultCompression }

    /// <summary>
    /// Inflates a stream; with zip and header false, as the viewer opens it, the data is raw
    /// deflate without a zlib header.
    /// </summary>
    public class C1ZStreamReader : DeflateStream
    {
        public C1ZStreamReader(Stream baseStream, bool zip, bool header)
            : base(baseStream, CompressionMode.Decompress, true)
        {
        }
    }

    /// <summary>
    /// Writes zlib data, with header and checksum, to the base stream.
    /// </summary>
    public class C1ZStreamWriter : Stream
    {
        private readonly ZLibStream zlib;

        public C1ZStreamWriter(Stream baseStream, CompressionLevelEnum level)
        {
            zlib = new ZLibStream(baseStream, level == CompressionLevelEnum.NoCompression ? CompressionLevel.NoCompression : CompressionLevel.Optimal, true);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        public override void Flush() { zlib.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long value) { throw new System.NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { zlib.Write(buffer, offset, count); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                zlib.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
