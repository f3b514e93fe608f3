/*
 * Computes the CRC-32 used by PNG and zip, using a 256-entry table for the reflected polynomial
 * 0xEDB88320 that is built on first use.
 */
namespace C1.WPF.ReportViewer
{
	internal class Crc32
	{
		private long _crc;
		private static uint[] _crcTable;

		public uint Value
		{
			get { return (uint)_crc; }
		}

		public void UpdateCrc(byte[] data)
		{
			UpdateCrc(data, 0, data.Length);
		}

		public void UpdateCrc(byte[] data, int offset, int count)
		{
			// Inverting before and after each call makes successive UpdateCrc calls yield the CRC
			// of the concatenated data; a new instance starts from zero.
			_crc ^= 0xFFFFFFFF;

			for (int i = offset; i < offset + count; i++)
			{
				_crc = CrcTable[((int)_crc ^ data[i]) & 0xff] ^ (_crc >> 8);
			}

			_crc ^= 0xFFFFFFFF;
		}

		public static uint GetCrc(byte[] data)
		{
			var crc = new Crc32();
			crc.UpdateCrc(data);
			return crc.Value;
		}

		private static uint[] CrcTable
		{
			get
			{
				if (_crcTable == null)
				{
					_crcTable = new uint[0x100];

					uint crc;
					for (int i = 0; i < 0x100; i++)
					{
						crc = (uint)i;
						for (int j = 0; j < 8; j++)
						{
							crc = (crc & 1) > 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
						}
						_crcTable[i] = crc;
					}
				}
				return _crcTable;
			}
		}
	}
}
