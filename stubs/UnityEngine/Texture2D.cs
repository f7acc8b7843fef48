// Stand-in for Unity's UnityEngine.Texture2D: a blank image of a given size. Nothing is rendered, so
// ReadPixels reads a blank screen and EncodeToPNG writes a valid PNG of a blank image of its size.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		[SerializeField]
		private TextureFormat m_Format = TextureFormat.RGBA32;

		// A blank 1x1 texture (what the engine gives an unset texture reference).
		private Texture2D() : this(1, 1)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			SetSize(width, height);
			m_Format = textureFormat;
		}

		// The screen holds nothing drawn, so the pixels stay blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		// There is no GPU copy to upload to.
		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			int channels;
			byte colorType;
			switch (m_Format)
			{
				case TextureFormat.Alpha8:
					channels = 1;
					colorType = 0;
					break;
				case TextureFormat.RGB24:
					channels = 3;
					colorType = 2;
					break;
				default:
					channels = 4;
					colorType = 6;
					break;
			}
			using (var png = new MemoryStream())
			{
				png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
				var header = new byte[13];
				WriteBigEndian(header, 0, width);
				WriteBigEndian(header, 4, height);
				header[8] = 8;
				header[9] = colorType;
				WriteChunk(png, "IHDR", header);
				using (var pixels = new MemoryStream())
				{
					using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
					{
						// Each row: filter type 0, then blank pixels.
						var row = new byte[1 + width * channels];
						for (int y = 0; y < height; y++)
						{
							zlib.Write(row, 0, row.Length);
						}
					}
					WriteChunk(png, "IDAT", pixels.ToArray());
				}
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		private static void WriteBigEndian(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static void WriteChunk(Stream png, string type, byte[] data)
		{
			var length = new byte[4];
			WriteBigEndian(length, 0, data.Length);
			png.Write(length, 0, 4);
			var body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
			{
				body[i] = (byte)type[i];
			}
			data.CopyTo(body, 4);
			png.Write(body, 0, body.Length);
			var crc = new byte[4];
			WriteBigEndian(crc, 0, (int)Crc32.Compute(body, 0, body.Length));
			png.Write(crc, 0, 4);
		}
	}
}
