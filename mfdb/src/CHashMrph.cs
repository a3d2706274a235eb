/*
 * Hashed dictionary files. After the CFHead header, the bucket table at fhead.root holds HashSize
 * entries of Int32 HashPointer, UInt16 qty and UInt16 Length (the bucket's byte size). The hash
 * functions need no open file, so whatever writes these files calls them too.
 */
using System;
using System.IO;

namespace mfdb
{
	public class CHashMrph : CFHead
	{
		public hashpointmrph[] hashptrs;

		protected CHashMrph() { inithashptrs(); }

		public CHashMrph(string fn) : base(fn) { inithashptrs(); }

		/// <summary>
		/// Reads the bucket table of the open file; with no file open the table is empty.
		/// </summary>
		public void inithashptrs()
		{
			hashptrs = new hashpointmrph[fhead.HashSize];
			if (Reader == null) return;
			lock (this)
			{
				Reader.BaseStream.Seek(fhead.root, SeekOrigin.Begin);
				for (int i = 0; i < fhead.HashSize; i++)
				{
					hashptrs[i].HashPointer = Reader.ReadInt32();
					hashptrs[i].qty = Reader.ReadUInt16();
					hashptrs[i].Length = Reader.ReadUInt16();
				}
			}
		}

		/// <summary>
		/// Bucket of a zero-terminated text; the text is hashed as given, so callers fold case first.
		/// </summary>
		public int chash(char[] s, int n)
		{
			uint h = 0;
			for (int i = 0; i < s.Length && s[i] != '\0'; i++)
				h = h * 31 + s[i];
			return (int)(h % (uint)n);
		}

		public int whash(string s, int n)
		{
			return chash(s.ToCharArray(), n);
		}

		/// <summary>
		/// Bucket of an integer key such as a WordId.
		/// </summary>
		public long lhash(long x, int n)
		{
			return (x % n + n) % n;
		}

		public override void Dispose()
		{
			hashptrs = null;
			base.Dispose();
		}
	}

	/// <summary>
	/// Index of a record file: each bucket holds qty Int32 record offsets.
	/// </summary>
	public class CHashDB : CHashMrph
	{
		public CHashDB() { }

		public CHashDB(string fn) : base(fn) { }

		public long ihash(long k, int n)
		{
			return lhash(k, n);
		}

		public virtual int getPointer(ref int[] aptr, long indx)
		{
			if ((indx < 0) || (indx >= fhead.HashSize)) return 0;
			ushort end = hashptrs[indx].qty;
			if (end > 0)
			{
				aptr = new int[end];
				lock (this)
				{
					Reader.BaseStream.Seek(hashptrs[indx].HashPointer, SeekOrigin.Begin);
					for (int k = 0; k < end; k++)
						aptr[k] = Reader.ReadInt32();
				}
			}
			return end;
		}
	}
}
