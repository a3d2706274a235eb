/*
 * Reads a record file whose header gives a data start offset (DataOffset), a per-record field count
 * (qty) and an order table of Int32 offsets at root. Each record is an Int32 length, a flag byte
 * that must be 0, then qty fields whose type codes come from atype. Reads by offset go through
 * readData and getField, and reads by order number go through readOf and getFieldOf.
 * MappedRawDatabase copies the whole file into memory and sends these reads to that copy.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
namespace mfdb
{

	/// < summary >  	
	///обработчик базы данных с упорядоченными данными
	/// < /summary >  	
	public class CRawDB : CFHead
	{
		/// <summary>
		/// Order table: iptr[i] is the offset, relative to DataOffset, of the record with order
		/// number i. The file constructor fills it once.
		/// </summary>
		protected int[] iptr;


		/// <summary>  	
		///чтение параметра объекта N-й тип и его пропуск в файле
		/// </summary>  	
		protected virtual int skipParam(byte n)// атомарный пропуск псевдонима в файле
		{
			// Returns the field's size or count and moves the stream past it. Codes 1 to 8 are
			// fixed widths of 1, 1, 2, 2, 4, 4, 8 and 8 bytes, and codes 9 and 10 start with an
			// Int32 count. An unknown code returns 0 without moving, which leaves the stream
			// inside the record.
			int k;
			// Seeks and reads share one stream position, so they stay inside a lock on Reader.
			// Callers that already hold the lock simply re-enter it.
			lock (Reader)
			{
				k = 1;
				switch (n)
				{
					case 0x01:
						Reader.BaseStream.Seek(1, SeekOrigin.Current);
						break;
					case 0x02:
						Reader.BaseStream.Seek(1, SeekOrigin.Current);
						break;
					case 0x03:
						k = 2;
						Reader.BaseStream.Seek(2, SeekOrigin.Current);
						break;
					case 0x04:
						k = 2;
						Reader.BaseStream.Seek(2, SeekOrigin.Current);
						break;
					case 0x05:
						k = 4;
						Reader.BaseStream.Seek(4, SeekOrigin.Current);
						break;
					case 0x06:
						k = 4;
						Reader.BaseStream.Seek(4, SeekOrigin.Current);
						break;
					case 0x07:
						k = 8;
						Reader.BaseStream.Seek(8, SeekOrigin.Current);
						break;
					case 0x08:
						k = 8;
						Reader.BaseStream.Seek(8, SeekOrigin.Current);
						break;
					case 0x09:
						k = Reader.ReadInt32();
						Reader.BaseStream.Seek(k, SeekOrigin.Current);
						break;
					case 0x0A:
						k = Reader.ReadInt32();
						Reader.BaseStream.Seek(2 * k + 2, SeekOrigin.Current);
						break;
					default:
						return 0;
				}
			}
			return k;
		}

		protected virtual int readParam(ArrayList d, byte n)
		{
			int k;
			sbyte ci8;
			byte cu8;
			short ci16;
			ushort cu16;
			int ci32;
			uint cu32;
			long ci64;
			ulong cu64;
			byte[] au8;
			char[] au16;
			lock (Reader)
			{
				// Each value is boxed as its exact type (sbyte, ushort, long and so on), so
				// readers must unbox with that same type; TMorph's (int) casts on null-stem fields
				// work only for code 0x05. Returns the byte width or element count, or 0 with
				// nothing added for an unknown code.
				k = 1;
				switch (n)
				{
					case 0x01:
						ci8 = Reader.ReadSByte();
						d.Add(ci8);
						break;
					case 0x02:
						cu8 = Reader.ReadByte();
						d.Add(cu8);
						break;
					case 0x03:
						k = 2;
						ci16 = Reader.ReadInt16();
						d.Add(ci16);
						break;
					case 0x04:
						k = 2;
						cu16 = Reader.ReadUInt16();
						d.Add(cu16);
						break;
					case 0x05:
						k = 4;
						ci32 = Reader.ReadInt32();
						d.Add(ci32);
						break;
					case 0x06:
						k = 4;
						cu32 = Reader.ReadUInt32();
						d.Add(cu32);
						break;
					case 0x07:
						k = 8;
						ci64 = Reader.ReadInt64();
						d.Add(ci64);
						break;
					case 0x08:
						k = 8;
						cu64 = Reader.ReadUInt64();
						d.Add(cu64);
						break;
					case 0x09:
						k = Reader.ReadInt32();
						au8 = Reader.ReadBytes(k);
						d.Add(au8);
						break;
					case 0x0A:
						k = Reader.ReadInt32();
						// Reads k + 1 characters, so the array ends with the stored terminator.
						// The Reader's encoding decides how many bytes each character takes.
						au16 = Reader.ReadChars(k + 1);
						d.Add(au16);
						break;
					default:
						return 0;
				}
			}
			return k;
		}
		public override void Dispose()
		{
			base.Dispose();
		}
		/// < summary >  	
		///Открывает таблицу rdb и индекс root к ней
		/// < /summary >  	
		public CRawDB(string fn) : base(fn)
		{
			if (fhead.sign != 3721246)
			{
				string s = "mismatch file type(3721246) \n";
				s += fn;
				Dispose();
				throw new InvalidDataException(s);
			}
			// Loads the order table of tsize Int32 offsets stored at root, so readOf needs no
			// extra seek into it.
			iptr = new int[fhead.tsize];
			Reader.BaseStream.Seek(fhead.root, SeekOrigin.Begin);
			for (int i = 0; i < fhead.tsize; i++)
				iptr[i] = Reader.ReadInt32();

		}
		/// <summary>
		/// Used by MappedRawDatabase, which opens the file itself and builds no iptr table.
		/// </summary>
		public CRawDB() { }

		/// < summary >  	
		///чтение блока записей в конце есть нулевой байт 
		///файл должен быть открыт
		/// < /summary >  	
		protected virtual int getBlock(Byte[] aptr, long indx)
		{
			int r;
			lock (Reader)
			{
				// The stored length counts its own 4 bytes, so r - 4 bytes follow it.
				Reader.BaseStream.Seek(fhead.DataOffset + indx, SeekOrigin.Begin);
				r = Reader.ReadInt32();
				Reader.Read(aptr, 0, r - 4);
			}
			return r - 4;
		}
		public virtual int readData(ArrayList aptr, long indx)
		{
			int i;
			byte n;
			lock (Reader)
			{
				// indx is an offset from DataOffset, not an order number. The Int32 length is
				// skipped, and the flag byte must be 0 before the fields are read.
				Reader.BaseStream.Seek(fhead.DataOffset + indx, SeekOrigin.Begin);
				Reader.ReadInt32();
				n = Reader.ReadByte();
				if (n != 0x00)
				{
					aptr = null;
					return 0; ;
				}
				for (i = 0; i < fhead.qty; i++)
				{
					readParam(aptr, this.atype[i]);
				}
			}
			return 0;
		}
		/// < summary >  	
		///чтение поля записи в конце есть нулевой байт 
		///файл должен быть открыт
		///num - номер поля в записи необходимой для чтения
		/// < /summary >  	
		protected virtual int getField(ArrayList aptr, long indx, short num)
		{
			int i;
			byte n;
			lock (Reader)
			{
				// num is the 0-based field position. The fields before it are skipped by type code
				// so that the stream lands on field num.
				if ((num < 0) || (num >= fhead.qty))
					return 0; //неверный параметр num - поля нет
				Reader.BaseStream.Seek(fhead.DataOffset + indx, SeekOrigin.Begin);
				Reader.ReadInt32();
				n = Reader.ReadByte();
				if (n != 0x00)
					return 0;
				for (i = 0; i < num; i++)
				{
					skipParam(this.atype[i]);
				}
				return readParam(aptr, this.atype[num]);
			}
		}
		public virtual int readOf(ArrayList aptr, long indx)
		{
			int i;
			byte n;
			lock (Reader)
			{
				// indx is an order number mapped through iptr. Returns 1 after appending all qty
				// fields, or 0 when out of range or when the flag byte is not 0.
				if ((indx < 0) || (indx >= fhead.tsize))
					return 0;
				Reader.BaseStream.Seek(iptr[indx] + fhead.DataOffset, SeekOrigin.Begin);
				Reader.ReadInt32();
				n = Reader.ReadByte();
				if (n != 0x00)
				{
					aptr = null;
					return 0;
				}
				for (i = 0; i < fhead.qty; i++)
				{
					readParam(aptr, this.atype[i]);
				}
			}
			return 1;
		}
		protected virtual int getFieldOf(ArrayList aptr, long indx, short num)
		{
			int i;
			byte n;
			lock (Reader)
			{
				// Joins readOf's order lookup with getField's skipping, and checks the flag byte
				// before reading.
				if ((indx < 0) || (indx >= fhead.tsize))
					return 0;
				if ((num < 0) || (num >= fhead.qty))
					return 0; //неверный параметр num - поля нет
				Reader.BaseStream.Seek(iptr[indx] + fhead.DataOffset, SeekOrigin.Begin);
				Reader.ReadInt32();
				n = Reader.ReadByte();
				if (n != 0x00)
				{
					aptr = null;
					return 0;
				}
				for (i = 0; i < num; i++)
				{
					skipParam(this.atype[i]);
				}
				return readParam(aptr, this.atype[num]);
			}
		}

	}
	/// < summary >  			
	///обработчик компактной базы данных с упорядоченными данными	
	/// < /summary >  					
	public class MappedRawDatabase : CRawDB
	{
		/// <summary>
		/// Reads the in-memory copy held by mp; every read in this class goes through mr, not
		/// Reader.
		/// </summary>
		private BinaryReader mr;
		private Stream mp;
		public MappedRawDatabase(string fn)//файл в памяти
		{
			// Open must set Reader and fhead. The whole file is then read into one byte array, and
			// Encoding.Unicode makes ReadChars take two bytes per character.
			Open(fn);
			Reader.BaseStream.Seek(0, SeekOrigin.Begin);
			Byte[] blk = Reader.ReadBytes((int)Reader.BaseStream.Length);
			mp = new MemoryStream(blk);
			System.Text.Encoding enc = Encoding.Unicode;
			mr = new BinaryReader(mp, enc);
		}

		protected int getorder(long i)//индекс позиции слова под номером i в таблице
		{
			int ci32;
			lock (mr)
			{
				// Reads order entry i straight from the copy at root + 4i: with root 1000, i = 3
				// reads the Int32 at offset 1012.
				mr.BaseStream.Seek(fhead.root + i * 4, SeekOrigin.Begin);
				ci32 = mr.ReadInt32();
			}
			return ci32;
		}
		public override int readData(ArrayList aptr, long indx) //получить значения всех полей by indx
		{
			int i;
			byte n;
			lock (mr)
			{
				mr.BaseStream.Seek(fhead.DataOffset + indx, SeekOrigin.Begin);
				mr.ReadInt32();
				n = mr.ReadByte();
				if (n != 0x00)
				{
					aptr = null;
					return 0; ;
				}
				for (i = 0; i < fhead.qty; i++)
				{
					readParam(aptr, this.atype[i]);
				}
			}
			return 0;
		}
		public override int readOf(ArrayList aptr, long indx) //получить значения всех полей by order index
		{
			int i;
			byte n;
			long indx2;
			lock (mr)
			{
				// The order number is checked against the entry count before it is mapped to a
				// record offset.
				if ((indx < 0) || (indx >= fhead.tsize))
					return 0;
				indx2 = this.getorder(indx);
				mr.BaseStream.Seek(indx2 + fhead.DataOffset, SeekOrigin.Begin);
				mr.ReadInt32();
				n = mr.ReadByte();
				if (n != 0x00)
				{
					aptr = null;
					return 0;
				}
				for (i = 0; i < fhead.qty; i++)
				{
					readParam(aptr, this.atype[i]);
				}
			}
			return 1;
		}
		protected override int skipParam(byte n)
		{
			// Reading the field into a scratch list moves mr past it.
			return readParam(new ArrayList(), n);
		}
		protected override int getField(ArrayList aptr, long indx, short num)
		{
			lock (mr)
			{
				if ((num < 0) || (num >= fhead.qty))
					return 0;
				mr.BaseStream.Seek(fhead.DataOffset + indx, SeekOrigin.Begin);
				mr.ReadInt32();
				if (mr.ReadByte() != 0x00)
					return 0;
				for (int i = 0; i < num; i++)
					skipParam(this.atype[i]);
				return readParam(aptr, this.atype[num]);
			}
		}
		protected override int getFieldOf(ArrayList aptr, long indx, short num)
		{
			// There is no iptr here: the order entry is read from the copy.
			if ((indx < 0) || (indx >= fhead.tsize))
				return 0;
			return getField(aptr, getorder(indx), num);
		}
		public override void Dispose()
		{
			mp = null;
			base.Dispose();
		}
		protected override int readParam(ArrayList d, byte n)
		{
			int k;
			sbyte ci8;
			byte cu8;
			short ci16;
			ushort cu16;
			int ci32;
			uint cu32;
			long ci64;
			ulong cu64;
			byte[] au8;
			char[] au16;
			lock (mr)
			{
				// Same decoding as the base readParam, but from mr and under its lock; readData
				// and readOf here rely on this override, since the base version reads from Reader.
				k = 1;
				switch (n)
				{
					case 0x01:
						ci8 = mr.ReadSByte();
						d.Add(ci8);
						break;
					case 0x02:
						cu8 = mr.ReadByte();
						d.Add(cu8);
						break;
					case 0x03:
						k = 2;
						ci16 = mr.ReadInt16();
						d.Add(ci16);
						break;
					case 0x04:
						k = 2;
						cu16 = mr.ReadUInt16();
						d.Add(cu16);
						break;
					case 0x05:
						k = 4;
						ci32 = mr.ReadInt32();
						d.Add(ci32);
						break;
					case 0x06:
						k = 4;
						cu32 = mr.ReadUInt32();
						d.Add(cu32);
						break;
					case 0x07:
						k = 8;
						ci64 = mr.ReadInt64();
						d.Add(ci64);
						break;
					case 0x08:
						k = 8;
						cu64 = mr.ReadUInt64();
						d.Add(cu64);
						break;
					case 0x09:
						k = mr.ReadInt32();
						au8 = mr.ReadBytes(k);
						d.Add(au8);
						break;
					case 0x0A:
						k = mr.ReadInt32();
						au16 = mr.ReadChars(k + 1);
						d.Add(au16);
						break;
					default:
						return 0;
				}
			}
			return k;
		}
	}

	/// < summary > 
	///Глобальные константы
	/// < /summary> 
	public class GVar
	{

		/// < summary > 
		///Путь запуска приложения
		/// < /summary> 
		public static String appPath;
		/// < summary > 
		///Путь к папке tmp используемый для временных исполняемых файлов
		/// < /summary> 
		public static String tmpPath;
		/// < summary > 
		///Путь к папке sys используемый для системных данных
		/// < /summary> 
		public static String sysPath;
		/// < summary > 
		///Путь к папке doc используемый для документов
		/// < /summary> 
		public static String docPath;
		/// < summary>
		///Имя программы
		/// < /summary> 
		public static String StartupPath;
		/// < summary>
		///ComputerName
		/// < /summary> 
		public static String ComputerName;
		/// < summary>
		///UserName
		/// < /summary>
		public static String UserName;
		/// < summary>
		///OperatingSystem
		/// < /summary> 
		public static System.OperatingSystem OSVersion;
		/// < summary>
		///Время
		/// < /summary> 
		public static System.DateTime dtime;
		/// < summary>
		///Поиск и страницы по реестру выбранного словаря, а не по общему
		/// < /summary>
		public static bool singledict;
		/// < summary>
		///Ширина вертикальной полосы прокрутки
		/// < /summary>
		public static int VerticalScrollBarWidth;
	}
}
