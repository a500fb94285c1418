/*
 * Validates the check bytes that follow a message body in a buffer, and converts big-endian byte
 * runs into signed integers and floating-point numbers. Both check methods pick a check type by
 * body length, read the body from the byte after index i, and test against _buflength before
 * touching data. The number readers take a start index and a byte count and advance no shared
 * position.
 */
namespace BRANOVO
{
	public partial class BinexDecoder
	{
		public bool regular_crc_check(uint mess_length, uint i, byte[] data)
		{
			uint crc = 0U;
			// A running CRC over the body plus its appended check bytes ends at zero when they
			// match; a 100-byte body at i=0 spans bytes 1 through 101, so _buflength must exceed
			// 101.
			if (mess_length <= 127U)
			{
				if (i + mess_length + 1U >= this._buflength)
				{
					return false;
				}
				for (uint pos = i + 1U; pos <= i + mess_length + 1U; pos++)
				{
					crc = crc8(data[pos], crc);
				}
				return crc == 0U;
			}
			if (mess_length <= 4095U)
			{
				if (i + mess_length + 2U >= this._buflength)
				{
					return false;
				}
				for (uint pos = i + 1U; pos <= i + mess_length + 2U; pos++)
				{
					crc = crc16(data[pos], crc);
				}
				return crc == 0U;
			}
			if (mess_length <= 1048575U)
			{
				if (i + mess_length + 4U >= this._buflength)
				{
					return false;
				}
				for (uint pos = i + 1U; pos <= i + mess_length + 4U; pos++)
				{
					crc = crc32(data[pos], crc);
				}
				return crc == 0U;
			}
			// Bodies over 1048575 bytes carry a 16-byte MD5 digest instead, compared byte by byte.
			if (i + mess_length + 16U >= this._buflength)
			{
				return false;
			}
			byte[] message = new byte[mess_length];
			uint index = 0U;
			for (uint pos = i + 1U; pos <= i + mess_length; pos++)
			{
				message[index] = data[pos];
				index++;
			}
			byte[] digest = md5(message);
			index = 0U;
			for (uint pos = i + 1U + mess_length; pos <= i + 16U + mess_length; pos++)
			{
				if (digest[index++] != data[pos])
				{
					return false;
				}
			}
			return true;
		}

		public bool enhanced_crc_check(uint mess_length, uint i, byte[] data)
		{
			uint crc = 0U;
			// Unlike the regular check, short bodies use two CRC16 bytes here, and there is no
			// separate tier up to 4095.
			if (mess_length <= 127U)
			{
				if (i + mess_length + 2U >= this._buflength)
				{
					return false;
				}
				for (uint pos = i + 1U; pos <= i + mess_length + 2U; pos++)
				{
					crc = crc16(data[pos], crc);
				}
				return crc == 0U;
			}
			if (mess_length <= 1048575U)
			{
				if (i + mess_length + 4U >= this._buflength)
				{
					return false;
				}
				for (uint pos = i + 1U; pos <= i + mess_length + 4U; pos++)
				{
					crc = crc32(data[pos], crc);
				}
				return crc == 0U;
			}
			if (i + mess_length + 16U >= this._buflength)
			{
				return false;
			}
			byte[] message = new byte[mess_length];
			uint index = 0U;
			for (uint pos = i + 1U; pos <= i + mess_length; pos++)
			{
				message[index] = data[pos];
				index++;
			}
			byte[] digest = md5(message);
			index = 0U;
			for (uint pos = i + 1U + mess_length; pos <= i + 16U + mess_length; pos++)
			{
				if (digest[index++] != data[pos])
				{
					return false;
				}
			}
			return true;
		}

		public int link_sint(byte[] shuju, int ww, int shu)
		{
			int value = 0;
			for (int n = 0; n < shu; n++)
			{
				// Bytes accumulate most significant first: 0x01,0x02 with shu 2 gives 258, which
				// get_buma then receives with a width of 16.
				value += shuju[ww++];
				if (n != shu - 1)
				{
					value <<= 8;
				}
			}
			return (int)get_buma(value, (uint)(shu * 8));
		}

		public double link_real(byte[] shuju, int ww, int shu)
		{
			long bits = 0L;
			double result = 0.0;
			if (shu == 8)
			{
				for (int n = 0; n < shu; n++)
				{
					bits += shuju[ww++];
					if (n != shu - 1)
					{
						bits <<= 8;
					}
				}
				result = System.BitConverter.Int64BitsToDouble(bits);
			}
			if (shu == 4)
			{
				byte[] bytes = new byte[4];
				// Bytes are stored reversed so that BitConverter, which reads little-endian on
				// common platforms, decodes the big-endian field; any shu other than 4 or 8
				// returns 0.0.
				for (int i = 3; i >= 0; i--)
				{
					bytes[i] = shuju[ww++];
				}
				result = System.BitConverter.ToSingle(bytes, 0);
			}
			return result;
		}
	}
}
