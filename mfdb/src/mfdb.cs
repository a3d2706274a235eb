/*
 * Reads a binary dictionary file through a Unicode BinaryReader. CFHead opens the file and parses
 * its header: fixed 32-bit fields, an optional type byte table, and paired small and capital
 * letter tables. It also provides case mapping and helpers for zero-terminated char arrays.
 * WordHashReader and CIhashMrph use fhead.HashSize with chash or lhash to pick a bucket, seek to
 * that bucket's HashPointer offset and scan its qty records. InMemoryWordHash and CMIhashMrph read
 * every bucket once in their constructors, drop hashptrs and then search arrays instead. All stream
 * reads share one Reader position, so each seek and the reads after it happen under lock(this).
 */
using System;
using System.Text;
using System.IO;

namespace mfdb
{
	/// <summary>
	/// Caller-owned result slot filled by the word searches. wbase starts as a 255-char buffer
	/// because GetItem copies a zero-terminated stem into it.
	/// </summary>
	public class wbpar {
		public int WordId;      // the universal number of the basic word
		public int Nominal;     // ordinal number of the set of grammatical meanings
		public Int16 typeinfl;  // type inflection - index in the table types
		public Int16 typeacc;   // type of the stress (not used)
		public Byte part;       // the part of speech - index in the table parts
		public Byte OwnerCode;  // additional information about the base
		public Byte homonym;    // homonym number

		public Char[] wbase;    // truncated grammatical basis (upto 256 CHARs)
		public wbpar() {wbase=new Char[255];}
	}

	/// <summary>
	/// In-memory copy of one stem record. Unlike wbpar, InMemoryWordHash sizes wbase exactly to the
	/// stem plus its terminator.
	/// </summary>
	public class ManagedWordEntry {
		public int WordId;     // the universal number of the basic word
		public int Nominal;    // ordinal number of the set of grammatical meanings
		public Int16 typeinfl; // type inflection - index in the table types
		public Int16 typeacc;  // type of the stress (not used)
		public Byte part;      // the part of speech - index in the table parts
		public Byte OwnerCode; // additional information about the base
		public Byte homonym;   // homonym number

		public Char[] wbase;   // truncated grammatical basis (upto 256 CHARs)
		public ManagedWordEntry() {}
	}

	/// <summary>
	/// One bucket held in memory; InMemoryWordHash sets qty and awbs.Length to the same record
	/// count.
	/// </summary>
	public class WordBucket {
		public UInt16 qty; 
		public ManagedWordEntry[] awbs;
		public WordBucket() {}
	}

	public class atype{
		public Byte part;
		public UInt16 qty;
		public aflex[] FlexEntries;
		public atype() {}
	}

	public class aflex{
		public UInt16 flexnum; // номер окончания
		public UInt16 GrammarCode; // its grammatical meaning   
		public int FlagValue;
		public Byte Sign;           // type of void inflection
		public Char[] FlexChars;    // inflection
		public aflex() {}
	}

	public class PackedFlex{
		public UInt16 flexnum;     // index in the inflections table
		public UInt16 GrammarCode; // its grammatical meaning   
		public Byte Sign;          // type of void inflection
		public int FlagValue;
		public Byte flen;          // length inflection
		public Char[] flex;        // inflection (up to 256 CHARs)
		public PackedFlex() {flex=new Char[255];}
	}

	public class WordForm {
		public int WordId;     // the universal number of the basic word
		public int Order;      // ordinal number of the set of grammatical meanings
		public Byte homonym;   // homonym number
		public Int16 type;     // inflection type, index in the table types
		public Byte part;      // the part of speech - index in the parts table
		public Int16 typeacc;  // type of the stress (this field is not used)
		public int Accent;     // absolute index (in the file) forming words
		public UInt16 qty;     // number of forming words
		public UInt16 GrammarCode; // current grammatical meaning
		public UInt16 flexnum; // index in the inflections table
		public Byte OwnerCode; // additional information about the base
		public Byte Sign;      // type of null inflections
    public int  FlagValue;
		public Char[] WordChars;   // formed word (up to 256 CHARs)
		public WordForm() {WordChars=new Char[255];}
	}

	public class t_word{
		public UInt16 GrammarCode;
		public Byte part;
		public int WordId;
		public String Word;
		public t_word() {}
	}
	//==============================================file morph===========================================================
	public class CFHead : IDisposable {
		//head of the dictionary file
		protected string   fname;
		/// <summary>
		/// Reader wraps fstream with Encoding.Unicode, so each ReadChar consumes a two-byte UTF-16
		/// unit; deprov closes both.
		/// </summary>
		protected System.IO.Stream fstream;
		protected System.IO.BinaryReader Reader; 

		public fhead_ fhead;
		/// <summary>
		/// Raw type bytes, read only when the header sign differs from 3721244; otherwise they stay
		/// null.
		/// </summary>
		public byte[] atype;

		/// <summary>
		/// Leaves the object unopened; Open must run before any reading or letter method, since
		/// those use Reader and the fhead letter arrays.
		/// </summary>
		public CFHead(){
			fhead.cletter=null; fhead.sletter=null; 
			atype=null;
			fname = null; Reader = null;
		}

		/// <summary>
		/// Opens at construction, so a missing or unreadable file throws from this constructor.
		/// </summary>
		public CFHead(string fn){
			fhead.cletter=null; fhead.sletter=null;
			atype=null;
			fname=null;
			Open(fn);
		}

		public virtual void Dispose(){deprov();}

		/// <summary>
		/// Closes any earlier file first, opens for shared read and parses the header at once,
		/// returning 1 on success.
		/// </summary>
		public virtual int Open(string fn){
			if (fname != null) { deprov(); }
			fname = fn;
			try
			{
				fstream = new FileStream(fname, FileMode.Open,FileAccess.Read,
				  FileShare.Read); // so we can access file from other processes
				Encoding u = Encoding.Unicode;
				Reader = new BinaryReader(fstream, u);
			}
			catch (Exception e)
			{
				// fname is the opened flag that Open tests, so it is cleared when opening fails
				// before the exception is rethrown.
				fname = null; Reader = null;
				throw e;
			}
			readFHeading(ref fhead);
			return 1;
		}

		/// <summary>
		/// Releases the reader before its stream and clears the cached tables, so a later Open
		/// starts from nothing; both handles are null-checked, so repeated calls do nothing more.
		/// </summary>
		public virtual void deprov(){
			fhead.cletter=null; fhead.cletter=null;
			atype=null;
			fname=null;
			if (Reader != null) {Reader.Close(); Reader = null;}
			if (fstream != null) { fstream.Close(); fstream = null; }
		}

		/// <summary>
		/// Reads in file order, since each read advances the shared stream. The order is 22 Int32
		/// fields, then a UInt16 count, a UInt16 index and count type bytes (only when sign is not
		/// 3721244). Then come the language id, the letter count, interleaved small and capital
		/// char pairs, and 11 Date chars.
		/// </summary>
		public virtual void readFHeading(ref fhead_ fh){
			fh.sign = Reader.ReadInt32();
			fh.VersionPart1 = Reader.ReadInt32();
			fh.VersionPart2 = Reader.ReadInt32();
			fh.VersionPart3 = Reader.ReadInt32();
			fh.VersionPart4 = Reader.ReadInt32();
			fh.fsize = Reader.ReadInt32();
			fh.root = Reader.ReadInt32();
			fh.tsize = Reader.ReadInt32();
			fh.HashSize = Reader.ReadInt32();
			fh.DataOffset = Reader.ReadInt32();
			fh.Reserved03 = Reader.ReadInt32();
			fh.Reserved04 = Reader.ReadInt32();
			fh.Reserved05 = Reader.ReadInt32();
			fh.Reserved06 = Reader.ReadInt32();
			fh.Reserved07 = Reader.ReadInt32();
			fh.Reserved08 = Reader.ReadInt32();
			fh.Reserved09 = Reader.ReadInt32();
			fh.Reserved10 = Reader.ReadInt32();
			fh.Reserved11 = Reader.ReadInt32();
			fh.Reserved12 = Reader.ReadInt32();
			fh.Reserved13 = Reader.ReadInt32();
			fh.Reserved14 = Reader.ReadInt32();
			if (fh.sign != 3721244) {fh.qty = Reader.ReadUInt16(); fh.index = Reader.ReadUInt16(); atype = Reader.ReadBytes(fh.qty);}
			fh.lang_id = Reader.ReadInt32();
			fh.cntletter = Reader.ReadInt32();
			// Two spare slots leave room for the terminator written below, which IndexOfChar and
			// the case methods need to stop scanning; for example, cntletter 33 gives 35-element
			// arrays with index 33 set to '\0'.
			fh.cletter = new char[fh.cntletter+2];
			fh.sletter = new char[fh.cntletter+2];
			// Each pair is stored small first, then capital, so sletter[i] and cletter[i] are the
			// two cases of one letter.
			for(int i=0; i<fh.cntletter; i++){
				fh.sletter[i] = Reader.ReadChar();
				fh.cletter[i] = Reader.ReadChar();
			}
			fh.sletter[fh.cntletter]='\0'; fh.cletter[fh.cntletter]='\0';
			fh.Date = Reader.ReadChars(11);
		}

		public virtual byte[] GetArrayType(){return atype;}
		public virtual long GetLen(){return fhead.tsize;}
		public virtual UInt16 GetNParameter(){ return fhead.qty;}
		public virtual UInt16 GetNIndex(){ return fhead.index;}
		/// <summary>
		/// Maps n from 1 to 14 onto HashSize, DataOffset and Reserved03 through Reserved14, widened
		/// to long; any other n, including 0, gives 0.
		/// </summary>
		public virtual long GetVar(byte n){
			switch(n){
			case 1: return fhead.HashSize;
			case 2: return fhead.DataOffset;
			case 3: return fhead.Reserved03;
			case 4: return fhead.Reserved04;
			case 5: return fhead.Reserved05;
			case 6: return fhead.Reserved06;
			case 7: return fhead.Reserved07;
			case 8: return fhead.Reserved08;
			case 9: return fhead.Reserved09;
			case 10: return fhead.Reserved10;
			case 11: return fhead.Reserved11;
			case 12: return fhead.Reserved12;
			case 13: return fhead.Reserved13;
			case 14: return fhead.Reserved14;
			}
			return 0;
		}
		public virtual long GetRoot(){return fhead.root;}

		/// <summary>
		/// Encodes olds into news as letter codes: a small or capital letter becomes its table
		/// index plus 1, so both cases share one code and no letter becomes '\0'. Chars outside the
		/// alphabet are dropped when sign is 3721244; otherwise they are copied unchanged and
		/// counted in the return value. Example: with 'a' at sletter[0] and 'A' at cletter[0],
		/// "A-a" gives {1,'-',1,'\0'} and returns 1.
		/// </summary>
		public virtual int prepcmp(char[] news, char[] olds){
			int curc, qtmark=0;
			int j=0;
			news[0]='\0';
			for(int i=0; olds[i]!='\0'; i++){
				if((curc=IndexOfChar(fhead.sletter, olds[i]))!=-1){
					news[j] = (char)(curc+1);
					j++;
				} else
				if((curc=IndexOfChar(fhead.cletter, olds[i]))!=-1){
					news[j] = (char)(curc+1); j++;
				}else
				if(fhead.sign!=3721244){
					news[j] = olds[i]; j++; qtmark++;
				}
			}
			news[j]='\0';
			return qtmark;
		}
		/// <summary>
		/// Returns the first matching index by a linear scan; str must contain '\0', or the scan
		/// runs past the end with IndexOutOfRangeException.
		/// </summary>
		public int IndexOfChar(char[] str, char s){
			int i=0;
			while(str[i]!='\0'){
				if(str[i]==s) return i;
				i++;
			}
			return -1;
		}
		/// <summary>
		/// res is never reallocated, so the caller's array must hold str's length plus one for the
		/// terminator.
		/// </summary>
		public void CopyChars(ref char[] res, char[] str){
			int i=0;
			while(str[i]!='\0'){
				res[i] = str[i];
				i++;
			}
			res[i]='\0';
		}
		/// <summary>
		/// Same as the char-array overload but bounded by str.Length, so str needs no terminator
		/// while res still gets one.
		/// </summary>
		public void CopyChars(ref char[] res, string str){
			int i=0;
			while(i<str.Length){
				res[i] = str[i];
				i++;
			}
			res[i]='\0';
		}
		public int wcslen(char[] str){
			int i=0;
			while(str[i]!='\0') i++;
			return i;
		}
		/// <summary>
		/// Stops at the first difference or at a shared terminator and returns -1, 0 or 1 in the
		/// manner of wcscmp; a prefix compares lower because '\0' is the smallest char.
		/// </summary>
		public int CompareChars(char[] str1, char[] str2){
			int i=0, diff;
			while (((diff=str1[i]-str2[i])==0)&&(str1[i] != '\0')) i++;
			if(diff<0) diff=-1; else
				if(diff>0) diff=1;
			return diff;
		}
		/// <summary>
		/// Lowers in place only chars found in cletter; chars outside the file's alphabet are left
		/// as they are.
		/// </summary>
		public virtual void ToSmallLetters(char[] s){
			int curc;
			for(int i=0; s[i]!=0; i++){
				if((curc=IndexOfChar(fhead.cletter, s[i]))!=-1)
					s[i]=fhead.sletter[curc];
			}
		}
		public virtual void ToCapLetters(char[] s)
		{
		    for (int i = 0; s[i] != 0; i++)
			{
			    int curc;

				if((curc=IndexOfChar(fhead.sletter, s[i]))!=-1)
					s[i]=fhead.cletter[curc];
			}
		}
		/// <summary>
		/// Builds a tagged text dump of the header; Date and the letter tables are printed only up
		/// to their first '\0'.
		/// </summary>
		public virtual void getinfo(out string s){
			s="<dict>\r\n";
				s+="<sign>\r\n";s+=fhead.sign;s+="\r\n</sign>\r\n";
				s+="<ver>\r\n";s+=fhead.VersionPart1;s+=".";s+=fhead.VersionPart2;s+=".";
				s+=fhead.VersionPart3;s+=".";s+=fhead.VersionPart4;s+="\r\n</ver>\r\n";
				s+="<time>\r\n";s+=new string(fhead.Date, 0, wcslen(fhead.Date));s+="\r\n</time>\r\n";
				s+="<fsize>\r\n";s+=fhead.fsize;s+="\r\n</fsize>\r\n";
				s+="<tsize>\r\n";s+=fhead.tsize;s+="\r\n</tsize>\r\n";
				s+="<lang_id>\r\n";s+=fhead.lang_id;s+="\r\n</lang_id>\r\n";
				s+="<qty_letter>\r\n";s+=fhead.cntletter;s+="\r\n</qty_letter>\r\n";
				s+="<letter>\r\n";
					s+="<cap_letter>\r\n";s+=new string(fhead.cletter, 0, wcslen(fhead.cletter));s+="\r\n</cap_letter>\r\n";
					s+="<small_letter>\r\n";s+=new string(fhead.sletter, 0, wcslen(fhead.sletter));s+="\r\n</small_letter>\r\n";
				s+="</letter>\r\n";
			s+="</dict>\r\n";
		}
		public virtual string getfname(){ return fname;}
		public virtual short getQParam(){ return 0;}
		public virtual byte[] getTypes(){
			return atype;
		}
		public int getLangID(){
			return fhead.lang_id;
		}
	}
	//=================================================file Base-hash=========================================
	public class WordHashReader:CHashMrph {
		public WordHashReader(string fn):base(fn){}
		public override void Dispose(){
			base.Dispose();
		}
		/// <summary>
		/// Each record is a zero-terminated stem followed by 15 bytes: Int32 WordId, Int16
		/// typeinfl, byte part, Int16 typeacc, Int32 Nominal, byte OwnerCode, byte homonym. Stems
		/// are lowered before comparing and x is not, so keys must already be in small letters.
		/// Matches fill awb[0], awb[1] and so on, so awb must hold enough preallocated wbpar
		/// objects; the match count is returned.
		/// </summary>
		public virtual int SearchItem(Char[] x, wbpar[] awb){
		    int        hp = chash(x, fhead.HashSize);
			UInt16     qty=0;
			int        i, t;
		    char[]     s;
		    char[]     ws;
			
			// The lock keeps the seek and the reads after it together, since every method moves
			// the same Reader position.
			lock(this){
				Reader.BaseStream.Seek(hashptrs[hp].HashPointer, SeekOrigin.Begin);
				ws=new Char[255];
				s = new char[255];
				for(i=0; i < hashptrs[hp].qty; i++){
					t=0;
					while((s[t]=Reader.ReadChar())!=0) t++;
					CopyChars(ref ws, s);
					ToSmallLetters(ws);
					if(CompareChars(ws, x)==0){
						awb[qty].WordId=Reader.ReadInt32();
						awb[qty].typeinfl=Reader.ReadInt16();
						awb[qty].part=Reader.ReadByte();
						awb[qty].typeacc=Reader.ReadInt16();
						awb[qty].Nominal=Reader.ReadInt32();
						awb[qty].OwnerCode=Reader.ReadByte();
						awb[qty].homonym=Reader.ReadByte();
						qty++;
					}else Reader.BaseStream.Seek(15, SeekOrigin.Current);// skip shift uni+typeinfl+part+typeacc+nom+own+homonym
				}//i-loop
			}//lock
			return qty;
		}//SearchItem
		/// <summary>
		/// Same record walk as SearchItem, but it stops at the first match, so it returns 0 or 1
		/// and writes only awb[0].
		/// </summary>
		public virtual int SearchFirst(Char[] x, wbpar[] awb){
		    int        hp = chash(x, fhead.HashSize);
			UInt16     qty=0;
			int        i, t;
		    char[]     s;
		    char[]     ws;
			
			lock(this){
				Reader.BaseStream.Seek(hashptrs[hp].HashPointer, SeekOrigin.Begin);
				ws=new char[255];
				s = new char[255];
				for(i=0; i < hashptrs[hp].qty; i++){
					t=0;
					while((s[t]=Reader.ReadChar())!=0) t++;
					CopyChars(ref ws, s);
					ToSmallLetters(ws);
					if(CompareChars(ws, x)==0){
						awb[qty].WordId=Reader.ReadInt32();
						awb[qty].typeinfl=Reader.ReadInt16();
						awb[qty].part=Reader.ReadByte();
						awb[qty].typeacc=Reader.ReadInt16();
						awb[qty].Nominal=Reader.ReadInt32();
						awb[qty].OwnerCode=Reader.ReadByte();
						awb[qty].homonym=Reader.ReadByte();
						qty++;
						break;
					}//CompareChars
					// Reached only for non-matching records, because a match consumes its 15 bytes
					// and breaks first.
					Reader.BaseStream.Seek(15, SeekOrigin.Current);// skip shift uni+typeinfl+part+typeacc+nom+own+homonym
				}//i-loop
			}//lock
			return qty;
		}//SearchFirst
		/// <summary>
		/// Looks a record up by WordId inside the bucket the caller names, not by stem. On a match
		/// it copies the stem into awb.wbase, fills the other fields and returns 1; otherwise it
		/// returns 0.
		/// </summary>
		public virtual int GetItem(int hashptr, wbpar awb){
			UInt16  qty=0;
			int  rn;  //ret number
			int  i, t;
			char[]  s = new char[255];

			lock(this){
				Reader.BaseStream.Seek(hashptrs[hashptr].HashPointer, SeekOrigin.Begin);
				for(i=0; i<hashptrs[hashptr].qty; i++){
					t=0;
					while((s[t]=Reader.ReadChar())!=0) t++;
					rn = Reader.ReadInt32();
					if(rn == awb.WordId){
						CopyChars(ref awb.wbase, s);
						awb.typeinfl=Reader.ReadInt16();
						awb.part=Reader.ReadByte();
						awb.typeacc=Reader.ReadInt16();
						awb.Nominal=Reader.ReadInt32();
						awb.OwnerCode=Reader.ReadByte();
						awb.homonym=Reader.ReadByte();
						qty++;
						break;
					}else Reader.BaseStream.Seek(11, SeekOrigin.Current);// skip shift typeinfl+part+typeacc+nom+own+homonym
				}//i-loop
			}//lock
			return qty;
		}//GetItem
	}//WordHashReader
	//=================================file Base-hash in memory==============================================
	public class InMemoryWordHash:WordHashReader {
		/// <summary>
		/// One bucket per hash value, loaded by the constructor so lookups never touch the stream.
		/// </summary>
		public WordBucket[]  wbarray;

		/// <summary>
		/// Loads HashSize buckets from hashptrs in order, trimming each stem to its length plus
		/// terminator; for example, a 5-char stem gets a 6-char array.
		/// </summary>
		public InMemoryWordHash(string fn):base(fn){
			char[] s=new Char[255];
			int i,j,t,l;
			wbarray=new WordBucket[fhead.HashSize]; // hash length (divisor)
			lock(this){
				for(i=0; i<fhead.HashSize; i++){
					wbarray[i] = new WordBucket();
					wbarray[i].qty = hashptrs[i].qty;
					Reader.BaseStream.Seek(hashptrs[i].HashPointer, SeekOrigin.Begin);
					wbarray[i].awbs = new ManagedWordEntry[wbarray[i].qty];
					for(j=0; j<wbarray[i].qty; j++){
						wbarray[i].awbs[j] = new ManagedWordEntry();
						t=0;
						while((s[t]=Reader.ReadChar())!=0) t++;
						wbarray[i].awbs[j].wbase = new char[t+1];
						// The copy includes the terminator because each char is assigned before
						// the loop tests it.
						l=0;while((wbarray[i].awbs[j].wbase[l]=s[l])!=0) l++;
						wbarray[i].awbs[j].WordId=Reader.ReadInt32();
						wbarray[i].awbs[j].typeinfl=Reader.ReadInt16();
						wbarray[i].awbs[j].part=Reader.ReadByte();
						wbarray[i].awbs[j].typeacc=Reader.ReadInt16();
						wbarray[i].awbs[j].Nominal=Reader.ReadInt32();
						wbarray[i].awbs[j].OwnerCode=Reader.ReadByte();
						wbarray[i].awbs[j].homonym=Reader.ReadByte();
					}
				}
			}
			// With hashptrs dropped, lookups go only through the overrides below, which read
			// wbarray.
			hashptrs=null;
		}//constructor
		public override void Dispose(){
			wbarray=null;
			base.Dispose();
		}
		/// <summary>
		/// Same matching and output rules as the stream version, read from the preloaded bucket.
		/// </summary>
		public override int SearchItem(Char[] x, wbpar[] awb){
			int        hp=chash(x, fhead.HashSize);
			UInt16     qty=0;
			Char[]     ws=new Char[255];

			for(int i=0; i < wbarray[hp].qty; i++){
				CopyChars(ref ws, wbarray[hp].awbs[i].wbase);
				ToSmallLetters(ws);
				if(CompareChars(ws, x)==0){
					awb[qty].WordId   =wbarray[hp].awbs[i].WordId;
					awb[qty].typeinfl =wbarray[hp].awbs[i].typeinfl;
					awb[qty].part     =wbarray[hp].awbs[i].part;
					awb[qty].typeacc  =wbarray[hp].awbs[i].typeacc;
					awb[qty].Nominal  =wbarray[hp].awbs[i].Nominal;
					awb[qty].OwnerCode=wbarray[hp].awbs[i].OwnerCode;
					awb[qty].homonym  =wbarray[hp].awbs[i].homonym;
					qty++;
				}//CompareChars
			}//i-loop
			return qty;
		}//SearchItem
		public override int SearchFirst(Char[] x, wbpar[] awb){
			int        hp=chash(x, fhead.HashSize);
			UInt16     qty=0;
			Char[]     ws=new Char[255];
			for(int i=0; i < wbarray[hp].qty; i++){
				CopyChars(ref ws, wbarray[hp].awbs[i].wbase);
				ToSmallLetters(ws);
				if(CompareChars(ws, x)==0){
					awb[qty].WordId   =wbarray[hp].awbs[i].WordId;
					awb[qty].typeinfl =wbarray[hp].awbs[i].typeinfl;
					awb[qty].part     =wbarray[hp].awbs[i].part;
					awb[qty].typeacc  =wbarray[hp].awbs[i].typeacc;
					awb[qty].Nominal  =wbarray[hp].awbs[i].Nominal;
					awb[qty].OwnerCode=wbarray[hp].awbs[i].OwnerCode;
					awb[qty].homonym  =wbarray[hp].awbs[i].homonym;
					qty++;
					break;
				}//CompareChars
			}//i-loop
			return qty;
		}//SearchFirst
		/// <summary>
		/// Same contract as the stream GetItem; hashptr indexes wbarray, so it must be below
		/// HashSize.
		/// </summary>
		public override int GetItem(int hashptr, wbpar awb){
			UInt16  qty=0;
			int  i;

			lock(this){
				for(i=0; i<wbarray[hashptr].qty; i++){
					if(wbarray[hashptr].awbs[i].WordId==awb.WordId){
						CopyChars(ref awb.wbase, wbarray[hashptr].awbs[i].wbase);
						awb.typeinfl = wbarray[hashptr].awbs[i].typeinfl;
						awb.part     = wbarray[hashptr].awbs[i].part;
						awb.typeacc  = wbarray[hashptr].awbs[i].typeacc;
						awb.Nominal  = wbarray[hashptr].awbs[i].Nominal;
						awb.OwnerCode= wbarray[hashptr].awbs[i].OwnerCode;
						awb.homonym  = wbarray[hashptr].awbs[i].homonym;
						qty++;
						break;
					}
				}//i-loop
			}//lock
			return qty;
		}//GetItem
	}//InMemoryWordHash
	//=================================================file hash (Index)=========================================
	public class CIhashMrph:CHashMrph{
		public CIhashMrph(string fn):base(fn){}
		public override void Dispose(){
			base.Dispose();
		}
		/// <summary>
		/// Index buckets hold qty pairs of Int32 key and Int32 value, read whole into aIt under the
		/// lock and then scanned. Every value whose key equals x goes into pt in order, so pt must
		/// be large enough. Example: bucket {5,100, 7,200, 5,300} with x=5 gives pt={100,300} and
		/// returns 2.
		/// </summary>
		public virtual int SearchItem(int x, int[] pt){
			int ret=0;
			long hp=lhash(x, fhead.HashSize);
			int[] aIt = null;
			lock(this){
				Reader.BaseStream.Seek(hashptrs[hp].HashPointer, SeekOrigin.Begin);
				aIt = new int[hashptrs[hp].qty*2];
				for(int j=0; j < hashptrs[hp].qty*2; j++)
					aIt[j]=Reader.ReadInt32();
			}
			for(int i=0; i < hashptrs[hp].qty; i++){
				if(aIt[i*2]==x){
					pt[ret]=aIt[i*2+1];
					ret++;
				}//x
			}//i-loop
			return ret;
		}//SearchItem
		/// <summary>
		/// Sets pt to the first matching value and returns 1; otherwise it returns 0 and leaves pt
		/// unchanged.
		/// </summary>
		public virtual int SearchFirst(int x, ref int pt){
			long hp=lhash(x, fhead.HashSize);
			int[] aIt = null;

			lock(this)
			{
				Reader.BaseStream.Seek(hashptrs[hp].HashPointer, SeekOrigin.Begin);
				aIt = new int[hashptrs[hp].qty*2];
				for(int j=0; j < hashptrs[hp].qty*2; j++)
					aIt[j]=Reader.ReadInt32();
			}
			for(int i=0; i < hashptrs[hp].qty; i++){
				if(aIt[i*2]==x){
					pt=aIt[i*2+1];
					return 1;
				}//x
			}//i-loop
			return 0;
		}//SearchFirst
	}//CIhashMrph
	//=================================file hash of Index in memory===========================================
	public class CMIhashMrph:CIhashMrph{
		/// <summary>
		/// One array of key and value pairs per bucket, indexed by the same lhash value as the file
		/// buckets.
		/// </summary>
		private ihash[][] hashITable;
		struct ihash{
			public int Key;
			public int point;
		}
		/// <summary>
		/// The bucket count comes from hashptrs.Length rather than HashSize, and hashptrs is
		/// dropped once every pair is loaded.
		/// </summary>
		public CMIhashMrph(string fn):base(fn){
			hashITable=new ihash[hashptrs.Length][];
			for(int i=0;i<hashptrs.Length;i++){
				hashITable[i]=new ihash[hashptrs[i].qty];
				Reader.BaseStream.Seek(hashptrs[i].HashPointer, SeekOrigin.Begin);
				for(int j=0; j < hashptrs[i].qty; j++){
					hashITable[i][j].Key = Reader.ReadInt32();  
					hashITable[i][j].point = Reader.ReadInt32(); 
				}
			}
			hashptrs=null;
		}//constructor
		public override void Dispose(){
			hashITable=null;
			base.Dispose();
		}
		/// <summary>
		/// Same output rules as the stream SearchItem, scanning the preloaded pairs instead of
		/// reading the file.
		/// </summary>
		public override int SearchItem(int x, int[] pt){
			int ret=0;
			long hp=lhash(x, fhead.HashSize);
			lock(this){
				for(int j=0; j < hashITable[hp].Length; j++){
					if(hashITable[hp][j].Key==x){
						pt[ret]=hashITable[hp][j].point;
						ret++;
					}
				}
			}//lock
			return ret;
		}//SearchItem
		public override int SearchFirst(int x, ref int pt){
			long hp=lhash(x, fhead.HashSize);
			lock(this){
				for(int i=0; i < hashITable[hp].Length; i++){
					if(hashITable[hp][i].Key==x){
						pt=hashITable[hp][i].point;
						return 1;
					}
				}//i-loop
			}//lock
			return 0;
		}//SearchFirst
	}//CMIhashMrph
}
