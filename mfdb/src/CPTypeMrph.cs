/*
 * Reads type blocks straight from the file on every call. hashptrs[type-1].HashPointer locates a
 * block holding a part byte, a 16-bit count qty, qty+2 16-bit values, and qty zero-terminated
 * strings starting at fpt. At fpt+ptrs[qty+1]*2 comes a table of qty 9-byte records (flexnum,
 * GrammarCode, FlagValue, Sign). Each seek and the reads after it sit inside lock(this), because
 * the Reader's position is shared and must not move in between. CMPTypeMrph overrides every lookup
 * to use the same layout loaded into memory.
 */
using System.IO;

namespace mfdb
{
	public class CPTypeMrph : CHashMrph		// тип партикул
	{
		public CPTypeMrph(string fn) : base(fn) {}

		public override void Dispose()
		{
			base.Dispose();
		}
 
		/// <summary>
		/// There is no range check: pc.type must lie between 1 and the number of types. Returns the
		/// file position of the block.
		/// </summary>
		public virtual int GetItem( PartClassInfo pc )
		{
          lock (this) {
			Reader.BaseStream.Seek( hashptrs[pc.type-1].HashPointer,SeekOrigin.Begin );
			pc.part = Reader.ReadByte();
			pc.qty = Reader.ReadUInt16();
          }
			return hashptrs[pc.type-1].HashPointer;
		}

		public virtual int SearchFlex( ref PartClassInfo pc,
								       PackedFlex[] flx )
		{
		int j=0;
		char[] fl0 = new char[255];
		char[] fl1 = new char[255];
        long fpt;
        long y;
		ushort[]  ptrs;
		char[][] flxs;
		int i,k,l,m,n,o,p;

			// Only type 0 is rejected; any other value must index hashptrs. The query comes from
			// flx[0].flex, and results overwrite flx from 0 without touching flex.
			if ( pc.type == 0 )
				return 0;
			prepcmp( fl0,flx[0].flex );
        lock (this) {
    		Reader.BaseStream.Seek( hashptrs[pc.type-1].HashPointer,SeekOrigin.Begin );
    		pc.part = Reader.ReadByte();
    		pc.qty = Reader.ReadUInt16();
    		ptrs = new ushort[pc.qty+2];
    		for (i=0;i<(pc.qty+2);i++)
    			ptrs[i] = Reader.ReadUInt16();
    		fpt = Reader.BaseStream.Position;
    		flxs = new char[pc.qty][];
    		for (i=0;i<pc.qty;i++) {
    			// Each string goes into a 255-char buffer, so stored strings must fit it with
    			// their terminator.
    			flxs[i] = new char[255];
    			for (k=0;((flxs[i][k]=Reader.ReadChar())!=0);k++) ;
    		}
        }
		//  Binare search
        l=0;
        m=pc.qty-1;
		while (true)
			{
         	if (l>m) break;
			n = (l+m)/2;
			prepcmp( fl1,flxs[n] );
			o = CompareChars( fl0,fl1 );
			if (o>0)
				{
				l = n+1;
				continue;
				}
			if (o<0)
				{
                (m) = n-1;
				continue;
				}
			// Record n lies 9*n bytes into the record table. With fpt 1000, ptrs[qty+1] 20 and n
			// 3, y is 1000+40+27 = 1067.
			y = fpt+ptrs[pc.qty+1]*2+9*n;
            // The lock is taken again for each seek-and-read pair, since other calls may move the
            // stream between them.
            lock (this) {
    			Reader.BaseStream.Seek( y,SeekOrigin.Begin );
    			flx[j].flexnum = Reader.ReadUInt16();
    			flx[j].GrammarCode = Reader.ReadUInt16();
    			flx[j].FlagValue = Reader.ReadInt32();
    			flx[j].Sign = Reader.ReadByte();
            }
			j++;
			// Equal keys are adjacent, so neighbours are collected leftward to l and then
			// rightward to m, stopping at the first unequal key.
			for (p=n-1;p>=l;p--)
				{
				prepcmp( fl1,flxs[p] );
				if (CompareChars(fl0,fl1) != 0)
					break;
				y = fpt+ptrs[pc.qty+1]*2+9*p;
                lock (this) { 
    				Reader.BaseStream.Seek( y,SeekOrigin.Begin );
    				flx[j].flexnum = Reader.ReadUInt16();
    				flx[j].GrammarCode = Reader.ReadUInt16();
    				flx[j].FlagValue = Reader.ReadInt32();
    				flx[j].Sign = Reader.ReadByte();
                }
				j++;
				}
			for (p=n+1;p<=m;p++)
				{
				prepcmp( fl1,flxs[p] );
				if (CompareChars(fl0,fl1) != 0)
					break;
                y = fpt+ptrs[pc.qty+1]*2+9*p;
                lock (this) {
    				Reader.BaseStream.Seek( y,SeekOrigin.Begin );
    				flx[j].flexnum = Reader.ReadUInt16();
    				flx[j].GrammarCode = Reader.ReadUInt16();
    				flx[j].FlagValue = Reader.ReadInt32();
    				flx[j].Sign = Reader.ReadByte();
                }
				j++;
				};
			break;
			}
		return j;
		}
		
		/// <summary>
		/// Like SearchFlex, but stops at the first matching record whose Sign lacks flx_irareg and
		/// returns that single record. Matches with it set are kept in flx and counted.
		/// </summary>
		public virtual int SearchFlexOrf( ref PartClassInfo pc,
									      PackedFlex[] flx )
		{
		int j=0;
		char[] fl0 = new char[255];
		char[] fl1 = new char[255];
        long fpt;
		long y;
		ushort[]  ptrs;
		char[][] flxs;
		int i,k,l,m,n,o,p;

			if ( pc.type == 0 )
				return 0;
			prepcmp( fl0,flx[0].flex );
            lock (this) {
    			Reader.BaseStream.Seek( hashptrs[pc.type-1].HashPointer,SeekOrigin.Begin );
    			pc.part = Reader.ReadByte();
    			pc.qty = Reader.ReadUInt16();
    			ptrs = new ushort[pc.qty+2];
    			for (i=0;i<(pc.qty+2);i++)
    				ptrs[i] = Reader.ReadUInt16();
    			fpt = Reader.BaseStream.Position;
    			flxs = new char[pc.qty][];
    			for (i=0;i<pc.qty;i++) {
    				flxs[i] = new char[255];
    				k = 0;
    				while ((flxs[i][k]=Reader.ReadChar()) != 0) {
    					k++;
    				}
    			}
    		}
    		//  Binare search
            l=0;
            m=pc.qty-1;
    		while (true)
    			{
             	if (l>m) break;
				n = (l+m)/2;
				prepcmp( fl1,flxs[n] );
				o = CompareChars( fl0,fl1 );
				if (o>0)
					{
					l = n+1;
					continue;
					}
				if (o<0)
					{
					(m) = n-1;
					continue;
					}
				// Every matching record is read into flx[j], but j only advances for a record
				// without flx_irareg, which also ends the call. So the result is 0 or 1. When no
				// such record exists, flx[0] keeps the last flx_irareg record read.
				y = fpt+ptrs[pc.qty+1]*2+9*n;
                lock (this) {

    				Reader.BaseStream.Seek( y,SeekOrigin.Begin );
					flx[j].flexnum = Reader.ReadUInt16();
					flx[j].GrammarCode = Reader.ReadUInt16();
					flx[j].FlagValue = Reader.ReadInt32();
					flx[j].Sign = Reader.ReadByte();
					// A record without flx_irareg ends the search at once with the records gathered
					// so far.
					if ((flx[j].Sign&TMorph.flx_irareg) == 0) {
						j++;
						return j;
						}
					}
				for (p=n-1;p>=l;p--)
					{
					prepcmp( fl1,flxs[p] );
					if (CompareChars(fl0,fl1) != 0)
						break;
					y = fpt+ptrs[pc.qty+1]*2+9*p;
                    lock (this) {
    					Reader.BaseStream.Seek( y,SeekOrigin.Begin );
						flx[j].flexnum = Reader.ReadUInt16();
						flx[j].GrammarCode = Reader.ReadUInt16();
						flx[j].FlagValue = Reader.ReadInt32();
						flx[j].Sign = Reader.ReadByte();
						if ((flx[j].Sign&TMorph.flx_irareg) == 0) {
							j++;
							return j;
							}
                        }
					}
				for (p=n+1;p<=m;p++)
					{
					prepcmp( fl1,flxs[p] );
					if (CompareChars(fl0,fl1) != 0)
						break;
                    y = fpt+ptrs[pc.qty+1]*2+9*p;
                    lock (this) {
    					Reader.BaseStream.Seek( y,SeekOrigin.Begin );
    					flx[j].flexnum = Reader.ReadUInt16();
    					flx[j].GrammarCode = Reader.ReadUInt16();
    					flx[j].FlagValue = Reader.ReadInt32();
    					flx[j].Sign = Reader.ReadByte();
    					if ((flx[j].Sign&TMorph.flx_irareg) == 0) {
    						j++;
    						return j;
    						}
                        }
					}
				break;
			}
			return j;
		}

		public virtual int GetFlex( PartClassInfo pc,
								    PackedFlex[] flx )
		{
		ushort[] ptrs;
		int i, j, k;
		long fpt;

    		// Reads the strings straight into flx[i].flex, then the record table into the same
    		// slots. flx needs qty slots. There is no type check, and the result is always 1.
    		lock (this) {        
    			Reader.BaseStream.Seek( hashptrs[pc.type-1].HashPointer,SeekOrigin.Begin );
    			pc.part = Reader.ReadByte();
    			pc.qty = Reader.ReadUInt16();
    			ptrs = new ushort[pc.qty+2];
    			for (i=0;i<(pc.qty+2);i++)
    				ptrs[i] = Reader.ReadUInt16();
    			fpt = Reader.BaseStream.Position;
	   		    for (i=0;i<pc.qty;i++)
	    			for (j=0;((flx[i].flex[j]=Reader.ReadChar())!=0);j++) ;
    			Reader.BaseStream.Seek( fpt+ptrs[pc.qty+1]*2,SeekOrigin.Begin );
	    		for (k=0;k<pc.qty;k++)
	    			{
				    flx[k].flexnum = Reader.ReadUInt16();
				    flx[k].GrammarCode = Reader.ReadUInt16();
				    flx[k].FlagValue = Reader.ReadInt32();
				    flx[k].Sign = Reader.ReadByte();
			     }
		    }
			return 1;
		}

		// получить по флективному номеру
		public virtual int GetFlexNum( ref PartClassInfo pc,PackedFlex flx )
		{
		int i,retcode=0;
		char[][] flxs;
		long fpt;
		ushort[]  ptrs;
		short fl;

        lock (this) {
    		Reader.BaseStream.Seek( hashptrs[pc.type-1].HashPointer,SeekOrigin.Begin );
    		pc.part = Reader.ReadByte();
    		pc.qty = Reader.ReadUInt16();
    		ptrs = new ushort[pc.qty+2];
    		for (i=0;i<(pc.qty+2);i++)
    			ptrs[i] = Reader.ReadUInt16();
    		fpt = Reader.BaseStream.Position;
		
    		flxs = new char[pc.qty][];
    		for (i=0;i<pc.qty;i++)
    			{
    					flxs[i] = new char[255];
    					int j=0;
         			  while ((flxs[i][j]=Reader.ReadChar())!=0)
    					j++;
    			}
    		// Records are scanned linearly from the start of the table. flexnum is read as a
    		// signed 16-bit value for the comparison.
    		Reader.BaseStream.Seek( fpt+ptrs[pc.qty+1]*2,SeekOrigin.Begin );
    		for (i=0;i<pc.qty;i++)
    			{
    				fl = Reader.ReadInt16();
    				if (flx.flexnum == fl)
    					{
    		    			flx.GrammarCode = Reader.ReadUInt16();
    		    			flx.FlagValue = Reader.ReadInt32();
    		    			flx.Sign = Reader.ReadByte();          
    						retcode++;
    						break;
    					}
    				// Skips GrammarCode, FlagValue and Sign (2+4+1 bytes) of a record that does
    				// not match.
    				Reader.BaseStream.Seek( 7,SeekOrigin.Current );
    			}
         }
				// After the break, i still indexes the matched entry, so its string is copied.
				// Without a match flx is unchanged and 0 is returned.
				if (retcode > 0)
					CopyChars( ref flx.flex,flxs[i] );

				return retcode;
			}

			// получить то что нужно по грамматическим признакам
		public virtual int GetFlexGram( ref PartClassInfo pc,PackedFlex[] flx  )
		{
		int i,j;
		int retcode=0,k;
		ushort recnum,l;
		char[][] flxs;
		ushort[]  ptrs;
		short[] fls;
		char[] buf;
		long fpt;

			// Type 0 clears flx[0] and returns 0 without reading.
			if (pc.type == 0) {
				flx[0].flexnum = 0;
				flx[0].GrammarCode = 0;
				flx[0].FlagValue = 0;
				flx[0].Sign = 0;
				flx[0].flex[0] = (char)0;
				return 0;
				}
lock (this) {   		
    		Reader.BaseStream.Seek( hashptrs[pc.type-1].HashPointer,SeekOrigin.Begin );
    		pc.part = Reader.ReadByte();
    		pc.qty = Reader.ReadUInt16();
    		ptrs = new ushort[pc.qty+2];
    		for (i=0;i<(pc.qty+2);i++)
    			ptrs[i] = Reader.ReadUInt16();
    		fpt = Reader.BaseStream.Position;
    		flxs = new char[pc.qty][];
    		for (i=0;i<pc.qty;i++)
    			{
    				j=0;
                flxs[i] = new char[255];
    	         while ((flxs[i][j]=Reader.ReadChar())!=0)
                    j++;
    			}
    		Reader.BaseStream.Seek( fpt+ptrs[pc.qty+1]*2,SeekOrigin.Begin );
    		l = 0;
    		// fls collects the entry index of each match in ascending order, in step with
    		// flx[retcode].
    		fls = new short[100];
    		for (i=0;i<pc.qty;i++)
    			{
    				recnum = Reader.ReadUInt16();
    				l = Reader.ReadUInt16();
    				// flx[0] may already hold the first match here, but it carries the same
    				// GrammarCode, so later comparisons are unaffected.
    				if (flx[0].GrammarCode != l)
    				 	{
    						// Skips FlagValue and Sign (5 bytes) of a record whose GrammarCode does
    						// not match.
    						Reader.BaseStream.Seek( 5,SeekOrigin.Current );
    						continue;
    						}
    				fls[retcode] = (short)i;
    				flx[retcode].flexnum = recnum;
    				flx[retcode].GrammarCode = l;
    			  	flx[retcode].FlagValue = Reader.ReadInt32();
			    	flx[retcode].Sign = Reader.ReadByte();
    				retcode++;
    				}
	            if (retcode == 0) {
				k = 0;
			}
			else {
    			//  сейчас надо собрать все флексии
    			Reader.BaseStream.Seek( fpt,SeekOrigin.Begin );
    			k = 0;
    			buf = new char[255];
                   for (i=0;i<pc.qty;i++) 
    			{
                       if (i!=fls[k]) {
    						j=0;
    						while ((buf[j]=Reader.ReadChar())!=0)
    							j++;
                              
                            continue;
                       }
                       j=0;
                       while ((flx[k].flex[j]=Reader.ReadChar())!=0)
                              j++;
                       k++;
                       // Returns as soon as the last match's string is read; the remaining strings
                       // are not read.
                       if (k == retcode)
    						return k;
    				}
   			}
             }
		return k;
		}

		// первое окончание
		public virtual int GetFirstFlex( ref PartClassInfo pc,PackedFlex flx )
		{
		int i;
		ushort[]  ptrs;
		ushort fi;
		long fpt1,fpt;
		
            lock (this) {
    			Reader.BaseStream.Seek( hashptrs[pc.type-1].HashPointer,SeekOrigin.Begin );
    			pc.part = Reader.ReadByte();
    			pc.qty = Reader.ReadUInt16();
    			ptrs = new ushort[pc.qty+2];
    			for (i=0;i<(pc.qty+2);i++)
    				ptrs[i] = Reader.ReadUInt16();
    			// ptrs[qty] is the index of the first entry. Its string begins ptrs[fi]*2 bytes
    			// past fpt, and its record is 9*fi bytes into the table.
    			fi = ptrs[pc.qty];
    			fpt = Reader.BaseStream.Position;
    			fpt1 = fpt + ptrs[fi]*2;
    			Reader.BaseStream.Seek( fpt1,SeekOrigin.Begin );
    			i = 0;
    			while ((flx.flex[i]=Reader.ReadChar()) != 0) {
    				i++;
    			}
    			Reader.BaseStream.Seek( fpt+ptrs[pc.qty+1]*2+9*ptrs[pc.qty],SeekOrigin.Begin );
    			flx.flexnum = Reader.ReadUInt16();
    			flx.GrammarCode = Reader.ReadUInt16();
    			flx.FlagValue = Reader.ReadInt32();
    			flx.Sign = Reader.ReadByte();
            }
			// Always returns 1; no type check is made.
			return 1;
		}
	}
}
