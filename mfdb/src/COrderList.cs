/*
 * Reads a sorted list of fhead.tsize fixed 6-byte records starting at fhead.root, each a 32-bit id
 * followed by a 16-bit value. The text each record sorts by is not in the file. It is requested by
 * id through the valevent event, so Search only works while a handler supplies those strings.
 */
using System;
using System.IO;

namespace mfdb
{
	public class COrderList : CFHead,IDisposable		// спсок значений
	{
		public event valventhandler valevent;

		/// <summary>
		/// Returns an empty string when no handler is attached or the handler leaves Text
		/// unchanged.
		/// </summary>
		public string onvalevent( int id )
		{
		valeventargs arg = new valeventargs();
			arg.id = id;
			arg.Text = "";
			if (valevent != null)
				valevent( this,arg );
			return arg.Text;
		}

		public COrderList( string fn ) : base(fn)
        		{
        		}

		// получить непосредственно значение + unicode на строку
		public short getValue( int indx,out int uni )
		{
		short v=-1;

			uni = -1;
			// An out-of-range index returns -1 and sets uni to -1 without reading. Index 3 is read
			// at root+18.
			if ((indx>=0) && (indx<fhead.tsize))
				{
				lock (this) {
					Reader.BaseStream.Seek( fhead.root+indx*6,SeekOrigin.Begin );
					uni = Reader.ReadInt32();
					v = Reader.ReadInt16();					
                	}
                }
		return v;
		}

		public int getCount()
		{
			return fhead.tsize;
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		

		// бинарный поиск значения по строковому полю database
		public int Search( string word,out bool rs )
		  {
           	// Binary search; records must be ordered by the prepcmp/CompareChars order of their
           	// handler strings. On a match rs is true and that index is returned. Otherwise rs is
           	// false and the last probed index is returned. With keys apple, cherry, grape, the
           	// query banana probes 1 then 0 and returns 0. An empty list returns 0.
           	int l,m,n,o;
			char[] ww;
			char[] fl0;
			char[] fl1 = new char[word.Length+1];
           	string s;
			int unicod=0;

		   	CopyChars( ref fl1,word );
		   	ww = new char[word.Length+1];
		   	prepcmp( ww,fl1 );
		   	l=0;
		   	m=this.getCount()-1;
		   	n=0;
			rs = false;
           	while (true)
		     	{
             		if (l>m) break;
			 n = (m+l)/2;
			 getValue( n,out unicod );
			 s = onvalevent( unicod );
			 fl1 = new char[s.Length+1];
			 fl0 = new char[s.Length+1];	 
			 CopyChars( ref fl1,s );
			 prepcmp( fl0,fl1 );
			 o = CompareChars( ww,fl0 );
			 if (o==0)
  			   {
			   rs = true;
			   return n;
			   }
		         // Once the range is down to one element, the probe index is returned even if it
		         // is unequal.
		         if (l==m) return n;
		         if (o<0) (m) = n-1;
			        	 else l = n+1;
    		 	}
		return n;
		}

    
		// опрделение класса события
		public class valeventargs : EventArgs
		{
			/// <summary>
			/// Handlers receive the stored 32-bit id here and put its string into Text.
			/// </summary>
			public int id;
			public string Text;
		}

		// создание делегата
		public delegate void valventhandler( object source,valeventargs arg );
	}
}
