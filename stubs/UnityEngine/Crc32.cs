// Part of the stand-in engine: the CRC-32 checksum, for stable name hashes (Animator.StringToHash,
// Shader.PropertyToID) and for the chunks of the PNG files that Texture2D writes.
using System.Text;

namespace UnityEngine
{
	internal static class Crc32
	{
		private static readonly uint[] Table = MakeTable();

		private static uint[] MakeTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[n] = c;
			}
			return table;
		}

		internal static uint Compute(byte[] data, int offset, int count)
		{
			uint crc = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
			{
				crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}

		// The same name always gives the same id, in every run.
		internal static int OfName(string name)
		{
			var bytes = Encoding.UTF8.GetBytes(name ?? "");
			return (int)Compute(bytes, 0, bytes.Length);
		}
	}
}
