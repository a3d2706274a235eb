/*
 * Loads every type block of the morphology file into memory once, then answers the same lookups as
 * CPTypeMrph from arrays instead of seeking in the file. The constructor runs after the base
 * constructor has filled hashptrs. It walks each type's block into mtype and then drops hashptrs.
 * Each lookup takes a 1-based pc.type, returns 0 for values outside 1..mtype.Length, fills pc.part
 * and pc.qty, and copies fields from atype.FlexEntries into the caller's PackedFlex buffers.
 */
using System.IO;

namespace mfdb
{
  public class CMPTypeMrph : CPTypeMrph	{ // тип партикул - используется для оперативной обработки текстов
		/// <summary>
		/// Indexed by type minus one. Each atype keeps its entries in stored order, and the binary
		/// searches below rely on that order being sorted by prepcmp/CompareChars.
		/// </summary>
		public atype[] mtype;

		public CMPTypeMrph(string fn) : base(fn)
        		{
        		int i;
        		ushort[] ptrs;
        		int j,k,l;

            	lock (this) {        		
            		// fhead.HashSize is used as the number of types; mtype[t-1] holds type t.
            		mtype = new atype[fhead.HashSize];
            		for (i=0;i<fhead.HashSize;i++)
            			{
            				mtype[i] = new atype();
            				// The entry count is taken from hashptrs rather than from the block
            				// itself.
            				mtype[i].qty = this.hashptrs[i].qty;
            				Reader.BaseStream.Seek( this.hashptrs[i].HashPointer,SeekOrigin.Begin );
            				mtype[i].part = Reader.ReadByte();
            				// Skips the 16-bit count that CPTypeMrph reads with ReadUInt16 right
            				// after part; qty is already known from hashptrs.
            				Reader.BaseStream.Seek( 2,SeekOrigin.Current );
            				// These are qty string offsets, then at qty the index of the first
            				// entry, then at qty+1 the end of the string area, as CPTypeMrph uses
            				// them for its seeks.
            				ptrs = new ushort[mtype[i].qty+2];
            				for (j=0;j<(mtype[i].qty+2);j++)
            					ptrs[j] = Reader.ReadUInt16();
            				mtype[i].FlexEntries = new aflex[mtype[i].qty];
            				for (j=0;j<mtype[i].qty;j++)
            					{
            					mtype[i].FlexEntries[j] = new aflex();
            					// Each buffer is the gap to the next offset plus one slot for the
            					// zero terminator. The last entry measures its gap to ptrs[qty+1],
            					// the end of the string area. With offsets 0 and 3, the first
            					// buffer gets 4 chars.
            					if (j==mtype[i].qty-1) 
            						mtype[i].FlexEntries[j].FlexChars = new char[ptrs[j+2]-ptrs[j]+1];
            					else
            						mtype[i].FlexEntries[j].FlexChars = new char[ptrs[j+1]-ptrs[j]+1];
         			  			k=0;
         			  			// Reads one zero-terminated string and stores the terminator too,
         			  			// so the copy loops below can stop on 0.
         			  			while ((mtype[i].FlexEntries[j].FlexChars[k]=Reader.ReadChar())!=0)
         			  				k++;
            					}
            				// The 9-byte records are read straight after the last string, not by
            				// seeking to fpt+ptrs[qty+1]*2 as CPTypeMrph does, so they are taken
            				// in entry order.
            				for (j=0,l=mtype[i].qty;j<l;j++)
            					{
            				    	mtype[i].FlexEntries[j].flexnum = Reader.ReadUInt16();
            				        	mtype[i].FlexEntries[j].GrammarCode = Reader.ReadUInt16();
            				        	mtype[i].FlexEntries[j].FlagValue = Reader.ReadInt32();
            				        	mtype[i].FlexEntries[j].Sign = Reader.ReadByte();
            					}
                        	}
                	}
                	// Every override below reads only mtype, so the pointer table is not kept.
                	this.hashptrs = null;
        	}

        	public override void Dispose()
        		{
			// Drops the loaded tables before base.Dispose runs.
			mtype = null;
			base.Dispose();
        		}

        	/// <summary>
        	/// Returns pc.type on success, unlike the base, which returns the file position of the
        	/// block. 0 means the type is out of range.
        	/// </summary>
        	public override int GetItem( PartClassInfo pc  )
        	{
			
            	if ((pc.type<1) || (pc.type>(mtype.Length)))
                		return 0;
            	pc.part = mtype[pc.type-1].part;
            	pc.qty = mtype[pc.type-1].qty;
            	return pc.type;
        	}

  		/// <summary>
  		/// The query is taken from flx[0].flex, and results overwrite flx from index 0, so flx[0]
  		/// is both input and output. Only flexnum, GrammarCode, FlagValue and Sign are written,
  		/// never flex. flx needs a slot for every equal entry.
  		/// </summary>
  		public override int SearchFlex( ref PartClassInfo pc,
  								        PackedFlex[] flx )
  		{
            	int j = 0;
            	int i,n;
            	int l,m,o;
            	char[] fl0 = new char[255];
            	char[] fl1 = new char[255];
  			
            	if ((pc.type<1) || (pc.type>(mtype.Length)))
                return 0;
            	prepcmp( fl0,flx[0].flex );
            	pc.part = mtype[pc.type-1].part;
            	pc.qty = mtype[pc.type-1].qty;
            	l=0;
            	// A type with qty 0 gives m = -1, so the loop exits at once and 0 is returned.
            	m=pc.qty-1;
            	while (true)
            		{
            	 	if (l>m) break;
            		n = (l+m)/2;
  				prepcmp( fl1,mtype[pc.type-1].FlexEntries[n].FlexChars );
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
            		// Equal keys are adjacent in the sorted array, so after the hit at n the loops
            		// below extend left to l and right to m. For keys a,b,b,b,c and query b, entry
            		// 2 is stored first, then 1, then 3, and 3 is returned.
            		flx[j].flexnum = mtype[pc.type-1].FlexEntries[n].flexnum;
            		flx[j].GrammarCode = mtype[pc.type-1].FlexEntries[n].GrammarCode;
            		flx[j].FlagValue = mtype[pc.type-1].FlexEntries[n].FlagValue;
            		flx[j].Sign = mtype[pc.type-1].FlexEntries[n].Sign;
  			j++;
            		for (i=n-1;i>=l;i--)
            			{
            			prepcmp( fl1,mtype[pc.type-1].FlexEntries[i].FlexChars );
            			if (CompareChars(fl0,fl1) != 0)
            				break;
            			flx[j].flexnum = mtype[pc.type-1].FlexEntries[i].flexnum;
            			flx[j].GrammarCode = mtype[pc.type-1].FlexEntries[i].GrammarCode;
            			flx[j].FlagValue = mtype[pc.type-1].FlexEntries[i].FlagValue;
            			flx[j].Sign = mtype[pc.type-1].FlexEntries[i].Sign;
  				j++;
            			}
            		for (i=n+1;i<=m;i++)
            			{
            			prepcmp( fl1,mtype[pc.type-1].FlexEntries[i].FlexChars );
            			if (CompareChars(fl0,fl1) != 0)
            				break;
            			flx[j].flexnum = mtype[pc.type-1].FlexEntries[i].flexnum;
            			flx[j].GrammarCode = mtype[pc.type-1].FlexEntries[i].GrammarCode;
            			flx[j].FlagValue = mtype[pc.type-1].FlexEntries[i].FlagValue;
            			flx[j].Sign = mtype[pc.type-1].FlexEntries[i].Sign;
  				j++;
            			}
            		// Only one run of equal keys is collected; the loop never goes on after a
            		// match.
            		break;
  		    	}
            	return j;
  		}

  		/// <summary>
  		/// Returns only the first matching record whose Sign lacks flx_irareg. Unlike the
  		/// file-based version, matches with it set are never written to flx.
  		/// </summary>
  		public override int SearchFlexOrf( ref PartClassInfo pc,
  							      PackedFlex[] flx )
  		{
            	int j = 0;
            	int i,n;
            	int l,m,o;
            	char[] fl0 = new char[255];
           		char[] fl1 = new char[255];

            	if ((pc.type<1) || (pc.type>(mtype.Length)))
                		return 0;
            	prepcmp( fl0,flx[0].flex );
            	pc.part = mtype[pc.type-1].part;
            	pc.qty = mtype[pc.type-1].qty;
            	l=0;
            	m=pc.qty-1;
            	while (true)
            		{
             		if (l>m) break;
  				n = (l+m)/2;
  				prepcmp( fl1,mtype[pc.type-1].FlexEntries[n].FlexChars );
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
  				// Checks the probe first, then its left neighbours, then its right ones. The first
  				// equal entry without flx_irareg is copied into flx[0] and 1 is returned.
  				if ((mtype[pc.type-1].FlexEntries[n].Sign&TMorph.flx_irareg)==0) {
            			flx[j].flexnum = mtype[pc.type-1].FlexEntries[n].flexnum;
            			flx[j].GrammarCode = mtype[pc.type-1].FlexEntries[n].GrammarCode;
            			flx[j].FlagValue = mtype[pc.type-1].FlexEntries[n].FlagValue;
            			flx[j].Sign = mtype[pc.type-1].FlexEntries[n].Sign;
  					j++;
  					return j;
  				}
  				// Skipped flx_irareg entries leave flx untouched, so j stays 0 until a usable
  				// entry turns up.
  				for (i=n-1;i>=l;i--)
  					{
  					prepcmp( fl1,mtype[pc.type-1].FlexEntries[i].FlexChars );
  					if (CompareChars(fl0,fl1) != 0)
  						break;
  					if ((mtype[pc.type-1].FlexEntries[i].Sign&TMorph.flx_irareg) == 0) {
            				flx[j].flexnum = mtype[pc.type-1].FlexEntries[i].flexnum;
            				flx[j].GrammarCode = mtype[pc.type-1].FlexEntries[i].GrammarCode;
            				flx[j].FlagValue = mtype[pc.type-1].FlexEntries[i].FlagValue;
            				flx[j].Sign = mtype[pc.type-1].FlexEntries[i].Sign;
  						j++;
  						return j;
  					}
  					}
  					for (i=n+1;i<=m;i++)
  					{
  						prepcmp( fl1,mtype[pc.type-1].FlexEntries[i].FlexChars );
  						if (CompareChars(fl0,fl1) != 0)
  							break;
  						if ((mtype[pc.type-1].FlexEntries[i].Sign&TMorph.flx_irareg) == 0) {
            				flx[j].flexnum = mtype[pc.type-1].FlexEntries[i].flexnum;
            				flx[j].GrammarCode = mtype[pc.type-1].FlexEntries[i].GrammarCode;
            				flx[j].FlagValue = mtype[pc.type-1].FlexEntries[i].FlagValue;
            				flx[j].Sign = mtype[pc.type-1].FlexEntries[i].Sign;
  						j++;
  						return j;
  					}
  					}
  				// If every match has flx_irareg set, the result is 0.
  				break;
  			}
  		    	return j;
  		}

  		/// <summary>
  		/// Copies every entry of the type, text included, into flx[0..qty-1] in stored order. flx
  		/// needs qty slots, each flex buffer long enough for its string and terminator. Returns 1,
  		/// or 0 for a bad type.
  		/// </summary>
  		public override int GetFlex( PartClassInfo pc,
  								     PackedFlex[] flx )
  		{
            	int i,j;
  			
				if ((pc.type<1) || (pc.type>(mtype.Length)))
                		return 0;
            	pc.part = mtype[pc.type-1].part;
            	pc.qty = mtype[pc.type-1].qty;
            	for (i=0;i<pc.qty;i++)
            		{
   					j=0;
					// The assignment comes before the test, so the terminating 0 is copied as
					// well.
					while ((flx[i].flex[j] = mtype[pc.type-1].FlexEntries[i].FlexChars[j])!=0)
						j++;
            		flx[i].flexnum = mtype[pc.type-1].FlexEntries[i].flexnum;
            		flx[i].GrammarCode = mtype[pc.type-1].FlexEntries[i].GrammarCode;
            		flx[i].FlagValue = mtype[pc.type-1].FlexEntries[i].FlagValue;
            		flx[i].Sign = mtype[pc.type-1].FlexEntries[i].Sign;
            		}
  			return 1;
  		}

  		// получить по флективному номеру
  		public override int GetFlexNum( ref PartClassInfo pc,PackedFlex flx )
  		{
            	int i;
            	int j=0;
  			
                if ((pc.type<1) || (pc.type>(mtype.Length)))
                		return 0;
                // A flexnum at or above the entry count is rejected before scanning.
                if (flx.flexnum >= mtype[pc.type-1].qty)
                	return 0;
            	pc.part = mtype[pc.type-1].part;
            	pc.qty = mtype[pc.type-1].qty;
            	for (i=0;i<pc.qty;i++)
            		{
            		// Linear scan: the first entry with the requested flexnum is copied, text
            		// included, and 1 is returned. With no match flx is untouched and 0 is
            		// returned.
            		if (mtype[pc.type-1].FlexEntries[i].flexnum == flx.flexnum)
            			{
 					int k=0;
					while ((flx.flex[k] = mtype[pc.type-1].FlexEntries[i].FlexChars[k])!=0)
						k++;
            				flx.flexnum = mtype[pc.type-1].FlexEntries[i].flexnum;
            				flx.GrammarCode = mtype[pc.type-1].FlexEntries[i].GrammarCode;
            				flx.FlagValue = mtype[pc.type-1].FlexEntries[i].FlagValue;
            				flx.Sign = mtype[pc.type-1].FlexEntries[i].Sign;
  					j = 1;
  					break;
            			}
  		    	}
            	return j;
  		}

  		// получить то что нужно по грамматическим признакам
  		public override int GetFlexGram( ref PartClassInfo pc,PackedFlex[] flx  )
  		{
		int i;
		int j=0;

            	if ((pc.type<1) || (pc.type>(mtype.Length)))
                		return 0;
            	pc.part = mtype[pc.type-1].part;
            	pc.qty = mtype[pc.type-1].qty;
            	for (i=0;i<pc.qty;i++)
            		{
            		// The code is read from flx[0] on each pass, while flx[0] may already hold the
            		// first match. That match has the same GrammarCode, so the test is unchanged.
            		// Matches are packed from index 0 in entry order, and their count is returned.
            		if (mtype[pc.type-1].FlexEntries[i].GrammarCode == flx[0].GrammarCode)
            			{
 					int k=0;
					while ((flx[j].flex[k] = mtype[pc.type-1].FlexEntries[i].FlexChars[k])!=0)
						k++;
            				flx[j].flexnum = mtype[pc.type-1].FlexEntries[i].flexnum;
            				flx[j].GrammarCode = mtype[pc.type-1].FlexEntries[i].GrammarCode;
            				flx[j].FlagValue = mtype[pc.type-1].FlexEntries[i].FlagValue;
            				flx[j].Sign = mtype[pc.type-1].FlexEntries[i].Sign;
  					j++;
            			}
  		    	}
            	return j;
  		}

    		// первое окончание
    		public override int GetFirstFlex( ref PartClassInfo pc,
    									      PackedFlex flx )
    		{
			int i;
			int j=0;
			
			if ((pc.type<1) || (pc.type>(mtype.Length)))
                		return 0;
            		pc.part = mtype[pc.type-1].part;
            		pc.qty = mtype[pc.type-1].qty;
            		for (i=0;i<pc.qty;i++)
            			{
            			// The first entry is the one whose flexnum is 0. Returns 1 when it is
            			// found, otherwise 0 with flx untouched.
            			if (mtype[pc.type-1].FlexEntries[i].flexnum == 0)
            				{
 					int k=0;
					while ((flx.flex[k] = mtype[pc.type-1].FlexEntries[i].FlexChars[k])!=0)
						k++;
            					flx.flexnum = mtype[pc.type-1].FlexEntries[i].flexnum;
            					flx.GrammarCode = mtype[pc.type-1].FlexEntries[i].GrammarCode;
            					flx.FlagValue = mtype[pc.type-1].FlexEntries[i].FlagValue;
            					flx.Sign = mtype[pc.type-1].FlexEntries[i].Sign;
  						j = 1;
  						break;
            				}
  			    	}
  			return j;
  		}
}

}
