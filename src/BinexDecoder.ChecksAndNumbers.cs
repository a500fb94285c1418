using System.Runtime.CompilerServices;

namespace BRANOVO
{
	public partial class BinexDecoder
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool regular_crc_check(uint mess_length, uint i, byte[] data)
		{
			uint crc = 0U;
			if (mess_length <= 127U)
			{
				// Fails rather than reading past the buffered length when the message plus
				// checksum would reach or pass it.
				if (i + mess_length + 1U >= this._buflength)
				{
					return false;
				}
				// The CRC runs over the message and its trailing checksum bytes, so an intact
				// message leaves a remainder of zero. For example, with i = 10 and mess_length = 5
				// it covers bytes 11 through 16.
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
			if (i + mess_length + 16U >= this._buflength)
			{
				return false;
			}
			byte[] array = new byte[mess_length];
			uint index = 0U;
			// The MD5 digest covers only the message bytes. The 16 bytes after them are compared
			// one by one against the digest.
			for (uint pos = i + 1U; pos <= i + mess_length; pos++)
			{
				array[index] = data[pos];
				index++;
			}
			byte[] array2 = md5(array);
			index = 0U;
			for (uint pos = i + 1U + mess_length; pos <= i + 16U + mess_length; pos++)
			{
				if (array2[index++] != data[pos])
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool enhanced_crc_check(uint mess_length, uint i, byte[] data)
		{
			uint crc = 0U;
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
			byte[] array = new byte[mess_length];
			uint index = 0U;
			for (uint pos = i + 1U; pos <= i + mess_length; pos++)
			{
				array[index] = data[pos];
				index++;
			}
			byte[] array2 = md5(array);
			index = 0U;
			for (uint pos = i + 1U + mess_length; pos <= i + 16U + mess_length; pos++)
			{
				if (array2[index++] != data[pos])
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int link_sint(byte[] shuju, int ww, int shu)
		{
			int num2 = 0;
			for (int num = 0; num < shu; num++)
			{
				num2 += (int)shuju[ww++];
				// Shifts between bytes but not after the last, so the bytes are read big-endian.
				if (num != shu - 1)
				{
					num2 <<= 8;
				}
			}
			// Sign-extends from shu * 8 bits, so shu must be between 1 and 4 to fit an int.
			return (int)get_buma(num2, (uint)(shu * 8));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public double link_real(byte[] shuju, int ww, int shu)
		{
			long num3 = 0L;
			double result = 0.0;
			if (shu == 8)
			{
				for (int num = 0; num < shu; num++)
				{
					num3 += (long)((ulong)shuju[ww++]);
					if (num != shu - 1)
					{
						num3 <<= 8;
					}
				}
				result = System.BitConverter.Int64BitsToDouble(num3);
			}
			if (shu == 4)
			{
				byte[] array = new byte[4];
				// Reverses the four bytes before conversion.
				for (int i = 3; i >= 0; i--)
				{
					array[i] = shuju[ww++];
				}
				result = System.BitConverter.ToSingle(array, 0);
			}
			return result;
		}
	}
}
