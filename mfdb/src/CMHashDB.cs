/*
 * Keeps a hash database's buckets in memory: the constructor reads, for each of the HashSize
 * buckets, qty Int32 record pointers from offset HashPointer, and getPointer then returns them with
 * no further file access.
 */
using System.IO;

namespace mfdb
{
	/// < summary >   							
	///обработчик базы данных с хешированием    	
	/// < /summary >   	
	public class CMHashDB : CHashDB
	{
		protected int[][] rawpointer;

		/// < summary >  	
		///создает обьект необходимо выполнить init 
		/// < /summary >  	
		public CMHashDB() 
		{
			this.inithashptrs();
			this.rawpointer = null;
			this.hashptrs = null;
			this.fname = null;
			this.Reader = null;
		}

		/// < summary >  	
		///Открывает таблицу hdb для чтения
		/// < /summary >  	
		public CMHashDB(string fn) : base(fn)
		{
			// Buckets are read under a lock on this, because the shared Reader is moved for every
			// bucket.
			lock(this)
			{
				this.rawpointer = new int[fhead.HashSize][];
				for (int i = 0; i < fhead.HashSize; i++)
				{
					this.Reader.BaseStream.Seek(this.hashptrs[i].HashPointer, SeekOrigin.Begin);
					this.rawpointer[i] = new int[this.hashptrs[i].qty];
					for (int k = 0; k < this.hashptrs[i].qty; k++)
					{
						this.rawpointer[i][k] = this.Reader.ReadInt32();
					}
				}
			}
			if (fhead.sign != 3721245)
			{
				string s = "mismatch file type(3721245) \n";
				s += fn;
				Dispose();
				throw new InvalidDataException(s);
			}
		}
		
		/// < summary >  	
		///освобождает файл и структуры базы данных с хешированием 
		/// < /summary >  	
		public override void Dispose()
		{
			this.rawpointer = null;
			this.hashptrs = null;
			base.Dispose();
		}

		/// < summary >  	
		///возвращает массив указателей на записи с cловом 	
		///indx слово 						
		///функция SearchItem использует getHIndex()		
		/// < /summary >  	
		public override int getPointer(ref int[] aptr, long indx)
		{
			// An out-of-range bucket returns 0, and an empty bucket returns 0 with aptr unchanged.
			// aptr receives the cached array itself, so any change the caller makes alters the
			// cache.
			if ((indx < 0) || (indx >= fhead.HashSize)) return 0;
			ushort end = this.hashptrs[indx].qty;
			if (end > 0)
				aptr = this.rawpointer[indx];
			return end;
		}

	}
}
