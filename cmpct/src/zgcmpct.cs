/*
 * Gzip-compresses byte arrays in memory and decompresses them, checking the output length against
 * the size stored in the gzip trailer.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace cmpct
{
	public class zgcmpct
	{
		public static byte[] gzmdecomp(byte[] b)
		{
			MemoryStream ms = null;
			GZipStream zip = null;
			byte[] ret = null;
			try
			{
				byte[] buffer;
				ms = new MemoryStream(b);
				zip = new GZipStream(ms, CompressionMode.Decompress, true);
				buffer = new byte[4];

				// The final four bytes of a gzip stream hold the uncompressed length; the position
				// is reset afterwards so decompression starts at the header.
				int n = (int) ms.Length - 4;
				ms.Position = n;
				ms.Read(buffer, 0, 4);
				ms.Position = 0;

				int bufsize = BitConverter.ToInt32(buffer, 0);

				int p = 0;

				using (MemoryStream outms = new MemoryStream())
				{
					byte[] chunk = new byte[100];
					while (true)
					{
						int r;
						r = zip.Read(chunk, 0, chunk.Length);
						if (r == 0) break;

						outms.Write(chunk, 0, r);
						p += r;
					}

					// This exception is not an ApplicationException, so the handler below does not
					// catch it and it reaches the caller.
					if (bufsize < 0 || bufsize != p)
					{
						throw new InvalidDataException("Stored size does not match the decompressed data.");
					}

					// 250 decompressed bytes give a 350-byte result ending in 100 zero bytes.
					ret = new byte[bufsize+100];
					Array.Copy(outms.GetBuffer(), 0, ret, 0, p);
				}

			}
			catch (ApplicationException e)
			{
				Console.WriteLine(e.Message);
			}
			finally
			{
				if (ms != null)
				{
					ms.Close();
				}

				if (zip != null)
				{
					zip.Close();
				}
			}
			return ret;
		}

		public static byte[] gzmcomp(byte[] buffer)
		{
			MemoryStream ms = null;
			GZipStream zip = null;

			ms = new MemoryStream();
			zip = new GZipStream(ms, CompressionMode.Compress, true);
			zip.Write(buffer, 0, buffer.Length);
			// Closing writes the final block and trailer into ms, so it must come before ToArray.
			zip.Close();
			byte[] comp = ms.ToArray();
			return comp;
		}
	}
}
