/*
 * Looks up records by one key column, using a hash index file to find candidate record offsets and
 * a raw record store to read them. The constructors open the hash store and either open the raw
 * store or take one from the caller, then read the key column's type code from the hash header.
 * Each lookup hashes the key (strings through ToCapLetters and chash, integers through ihash) and
 * asks getPointer for the offsets in that bucket. It then reads each record with readData and
 * compares its key column to the search key, because a bucket can also hold other keys. Dispose
 * releases the hash store, and the raw store only when this object opened it.
 */
using System;
using System.Collections;

namespace mfdb
{
	public class CDataIndex : IDisposable
	{
		public CRawDB RawStore;
		public CHashDB HashStore;
		/// <summary>
		/// Type code of the key column, taken from HashStore.atype at the header's index field; 10
		/// selects the string path and 1 to 8 select integer widths in every lookup and in getIKey.
		/// </summary>
		protected byte ktype;
		/// <summary>
		/// Set to true only by the constructor that opens the raw store itself, so Dispose leaves a
		/// caller-supplied raw store open.
		/// </summary>
		private bool rdbload;

		public CDataIndex()
		{
			HashStore = null;
			RawStore = null;
		}

		public CDataIndex(string fnd, string fni, int pload)
		{
			HashStore = null;
			RawStore = null;
			rdbload = true;

			try
			{
				// pload is a pair of bit flags: for example, 3 opens CMHashDB and
				// MappedRawDatabase, while 0 opens CHashDB and CRawDB.
				if ((pload & 1) > 0)
					HashStore = new CMHashDB(fni);
				else
					HashStore = new CHashDB(fni);
				
				if ((pload & 2) > 0)
					RawStore = new MappedRawDatabase(fnd);
				else
					RawStore = new CRawDB(fnd);
			}
			catch (Exception e)
			{
				// Releases whichever store was already opened before the failure, then rethrows.
				Dispose();
				throw e;
			}

			// Read after the try block, so HashStore has been opened by the time atype is indexed.
			ktype = HashStore.atype[HashStore.fhead.index];
		}

		/// <summary>
		/// Shares the caller's raw store; rdbload stays false, so Dispose, including the one in the
		/// catch block, frees only HashStore.
		/// </summary>
		public CDataIndex(CRawDB rdb, string fni, int pload)
		{
			HashStore = null;

			try
			{
				if ((pload & 1) > 0)
					HashStore = new CMHashDB(fni);
				else
					HashStore = new CHashDB(fni);

				this.RawStore = rdb;
			}
			catch (Exception e)
			{
				Dispose();
				throw e;
			}

			ktype = HashStore.atype[HashStore.fhead.index];
		}

		/// <summary>
		/// Returns the number of matches; ar receives every record in the bucket, and the first cnt
		/// entries of indxok are positions in ar that match. For example, with 3 offsets where
		/// records 0 and 2 match, ar has length 3, indxok is {0,2,0} and the result is 2. On an
		/// empty bucket, ar and indxok are left unchanged and 0 is returned.
		/// </summary>
		public int searchParam(object key, ref ArrayList[] ar, ref int[] indxok)
		{
			long k = 0;
			int i;
			char[] ckey = new char[255];
			char[] ckey2 = new char[255];
			char[] ckeyDat = new char[255];
			long hashp;

			if (ktype == 10)
			{
				// ckey keeps the key as given, and ckey2 is upper-cased before hashing, so "abc"
				// and "ABC" land in the same bucket.
				i = ((string)key).Length; // Key string 받아들이고
				ckey = new char[i + 1]; // 수동처리
				ckey2 = new char[i + 1]; // 수동처리

				for (int j = 0; j < i; j++)
				{
					ckey[j] = ((string)key)[j];
					ckey2[j] = ckey[j];
				}

				ckey[i] = '\0';
				ckey2[i] = '\0';

				HashStore.ToCapLetters(ckey2); // UpperCase로 만들기.
				hashp = HashStore.chash(ckey2, HashStore.fhead.HashSize); // 해쉬포인트 얻기.
			}
			else // 정수타입
			{
				// The boxed key must be exactly the type for ktype, or unboxing throws
				// InvalidCastException; any other code leaves k at 0.
				switch (ktype)
				{
					case 1: // int8
						k = (sbyte)key;
						break;
					case 2: // in8
						k = (byte)key;
						break;
					case 3: // int16
						k = (short)key;
						break;
					case 4: // in16
						k = (ushort)key; // cast
						break;
					case 5: // int32
						k = (int)key;
						break;
					case 6: // int32
						k = (uint)key; // cast
						break;
					case 7: // int64
						k = (long)key;
						break;
					case 8: // int64
						k = (long)key; // cast
						break;
				}

				hashp = HashStore.ihash(k, HashStore.fhead.HashSize); // 해쉬포인트 얻기
			}

			int[] dptr = null;

			// 해쉬포인트에 맞는 데이터 포인터 읽기
			i = HashStore.getPointer(ref dptr, hashp);

			// Counts matches and is also the next free slot in indxok.
			int cnt = 0;

			// 데이터 읽기
			if (i > 0)
			{
				ar = new ArrayList[i];
				indxok = new int[i];
			}

			for (int j = 0; j < i; j++)
			{
				ar[j] = new ArrayList();
				RawStore.readData(ar[j], dptr[j]);

				ArrayList p = ar[j];

				if (ktype == 10)
				{
					// The stored key is upper-cased too, so the match against ckey2 ignores case.
					HashStore.CopyChars(ref ckeyDat, (char[])p[HashStore.fhead.index]);
					HashStore.ToCapLetters(ckeyDat);

					if (HashStore.CompareChars(ckeyDat, ckey2) == 0)
					{
						indxok[cnt] = j;
						cnt++;
					}
				}
				else
				{
					long _k = 0;
					getIKey(p[HashStore.fhead.index], ref _k);

					if (_k == k)
					{
						indxok[cnt] = j;
						cnt++;
					}
				}
			}

			return cnt;
		}

		/// <summary>
		/// Same as searchParam, except that string keys match case-sensitively. The bucket still
		/// comes from the upper-cased hash, so "abc" searches the bucket of "ABC" but matches only
		/// records stored as "abc".
		/// </summary>
		public int searchParam2(object key, ref ArrayList[] ar, ref int[] indxok)
		{
			long k = 0;
			int i;
			char[] ckey = new char[255];
			char[] ckey2 = new char[255];
			char[] ckeyDat = new char[255];
			long hashp;

            if (ktype == 10)
            {
                i = ((string) key).Length; // Key string 받아들이고
                ckey = new char[i + 1]; // 수동처리
                ckey2 = new char[i + 1]; // 수동처리

                for (int j = 0; j < i; j++)
                {
                    ckey[j] = ((string) key)[j];
                    ckey2[j] = ckey[j];
                }

                ckey[i] = '\0';
                ckey2[i] = '\0';

                HashStore.ToCapLetters(ckey2); // UpperCase로 만들기.
                hashp = HashStore.chash(ckey2, HashStore.fhead.HashSize); // 해쉬포인트 얻기.
            }
            else // 정수타입
            {
                switch (ktype)
                {
                    case 1: // int8
                        k = (sbyte) key;
                        break;
                    case 2: // in8
                        k = (byte) key;
                        break;
                    case 3: // int16
                        k = (short) key;
                        break;
                    case 4: // in16
                        k = (ushort) key; // cast
                        break;
                    case 5: // int32
                        k = (int) key;
                        break;
                    case 6: // int32
                        k = (uint) key; // cast
                        break;
                    case 7: // int64
                        k = (long) key;
                        break;
                    case 8: // int64
                        k = (long) key; // cast
                        break;
                }

                hashp = HashStore.ihash(k, HashStore.fhead.HashSize); // 해쉬포인트 얻기
            }

			int[] dptr = null;

			// 해쉬포인트에 맞는 데이터 포인터 읽기
			i = HashStore.getPointer(ref dptr, hashp);

			int cnt = 0;

			// 데이터 읽기
			if (i > 0)
			{
				ar = new ArrayList[i];
				indxok = new int[i];
			}

			for (int j = 0; j < i; j++)
			{
				ar[j] = new ArrayList();
				RawStore.readData(ar[j], dptr[j]);

				ArrayList p = ar[j];

				if (ktype == 10)
				{
					HashStore.CopyChars(ref ckeyDat, (char[])p[HashStore.fhead.index]);

					if (HashStore.CompareChars(ckeyDat, ckey) == 0)
					{
						indxok[cnt] = j;
						cnt++;
					}
				}
				else
				{
					long _k = 0;
					getIKey(p[HashStore.fhead.index], ref _k);


					if (_k == k)
					{
						indxok[cnt] = j;
						cnt++;
					}
				}
			}

			return cnt;
		}

		/// <summary>
		/// Runs the same case-insensitive lookup as searchParam but returns true at the first
		/// matching record, without handing back any records.
		/// </summary>
		public bool existkey(object key)
		{
			long k = 0;
			int i;
			char[] ckey = new char[255];
			char[] ckey2 = new char[255];
			char[] ckeyDat = new char[255];
			long hashp;

	
			if (ktype == 10)
			{
				i = ((string)key).Length; // Key string 받아들이고
				ckey = new char[i + 1]; // 수동처리
				ckey2 = new char[i + 1]; // 수동처리

				for (int j = 0; j < i; j++)
				{
					ckey[j] = ((string)key)[j];
					ckey2[j] = ckey[j];
				}

				ckey[i] = '\0';
				ckey2[i] = '\0';

				HashStore.ToCapLetters(ckey2); // UpperCase로 만들기.
				hashp = HashStore.chash(ckey2, HashStore.fhead.HashSize); // 해쉬포인트 얻기.
			}
			else // 정수타입
			{
				switch (ktype)
				{
					case 1: //int8
						k = (sbyte)key;
						break;
					case 2: // in8
						k = (byte)key;
						break;
					case 3: // int16
						k = (short)key;
						break;
					case 4: // in16
						k = (ushort)key; // cast
						break;
					case 5: // int32
						k = (int)key;
						break;
					case 6: // int32
						k = (uint)key; // cast
						break;
					case 7: // int64
						k = (long)key;
						break;
					case 8: // int64
						k = (long)key; // cast
						break;
				}

				hashp = HashStore.ihash(k, HashStore.fhead.HashSize); // 해쉬포인트 얻기
			}

			int[] dptr = null;

			// 해쉬포인트에 맞는 데이터 포인터 읽기
			i = HashStore.getPointer(ref dptr, hashp);

			// An empty bucket means no record can hold the key.
			if (i <= 0)
				return false;

			// 데이터 읽기
			for (int j = 0; j < i; j++)
			{
				ArrayList p = new ArrayList();
				RawStore.readData(p, dptr[j]);

				if (ktype == 10)
				{
					HashStore.CopyChars(ref ckeyDat, (char[])p[HashStore.fhead.index]);
					HashStore.ToCapLetters(ckeyDat);

					if (HashStore.CompareChars(ckeyDat, ckey2) == 0)
						return true;
				}
				else
				{
					long _k = 0;
					getIKey(p[HashStore.fhead.index], ref _k);

					if (_k == k)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Unboxes the key value as the record reader boxed it, with the signedness searchParam
		/// gives the caller's key.
		/// </summary>
		public void getIKey(object key, ref long r)
		{
			// Converts a record's key value to long for comparison with k; a ktype outside 1 to 8
			// leaves r unchanged.
			switch (ktype)
			{
				case 1:
					r = (sbyte)key;
					break;
				case 2:
					r = (byte)key;
					break;
				case 3:
					r = (short)key;
					break;
				case 4:
					r = (ushort)key;
					break;
				case 5:
					r = (int)key;
					break;
				case 6:
					r = (uint)key;
					break;
				case 7:
					r = (long)key;
					break;
				case 8:
					// The stored value is unboxed as ulong, and values above long.MaxValue wrap to
					// negative; for example, ulong.MaxValue becomes -1.
					r = (long)(ulong)key;
					break;
			}
		}

		/// <summary>
		/// Both fields are set to null after release, so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (rdbload && RawStore != null)
			{
				RawStore.Dispose();
				RawStore = null;
			}

			if (HashStore != null)
			{
				HashStore.Dispose();
				HashStore = null;
			}
		}
	}
}
