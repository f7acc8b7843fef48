/*
 * Gzips a byte array and restores it, entirely in memory.
 */
using System.IO;
using System.IO.Compression;

namespace UniversalLib
{
    public static class Utils
    {
        public static byte[] CompressGzip(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
                {
                    gzip.Write(data, 0, data.Length);
                }

                // The array is taken after the gzip stream is disposed, since disposing writes the
                // final block and trailer. Reading it inside the inner using would give truncated
                // data.
                return output.ToArray();
            }
        }

        public static byte[] DecompressGzip(byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
