using System;
using System.Collections;
using cmpct;
using mfdb;

namespace syndic
{
	/// <summary>
	/// Синдикатные таблицы
	/// </summary>
	public class dsyn:IDisposable
	{
		string appPath;//путь к каталогу с именем базы
		CDataIndex syncross;//индекс table(User) и таблицы get
		CDataIndex syn;//индекс article и таблицы
		COrderList rsyn;//реестр синдк.таблиц
		/// <summary>
		/// констукт.
		/// </summary>
		/// <param name="appPath">путь к каталогу с именем базы</param>
		/// <param name="prefix">Префикс имен файлов базы</param>
		public dsyn(string appPath, string prefix)
		{
			this.appPath=appPath;
			lock(this)
			{
				syncross=new CDataIndex(this.appPath+"di"+prefix+".rdb",
					this.appPath+"duni"+prefix+".hdb",0);
				syn=new CDataIndex(appPath+"a"+prefix+".rdb",appPath+"ai"+prefix+".hdb",0);
				rsyn=new COrderList(appPath+prefix+"list.lst");

			}
		}

		/// <summary>
		/// Освобождение индексов и реестра
		/// </summary>
		public virtual void Dispose()
		{
			if (syncross!=null){syncross.Dispose();}
			if (syn!=null){syn.Dispose();}
			if (rsyn!=null){rsyn.Dispose();}
		}
//---------------------------------------------------------------------------------
/// <summary>
/// Коды статей по коду пользователя
/// </summary>
/// <param name="uni">код пользователя</param>
/// <returns>ArrayList кодов статей или null, если их нет</returns>
		public ArrayList getarticteid(int uni)
		{
            ArrayList[] m = null;
            int[] aex = null;
			ArrayList t;
			ArrayList result=new ArrayList();
			// searchParam returns how many rows match; aex maps each match to its row in m, so
			// rows are read as m[aex[i]] and never as m[i].
			int r=syncross.searchParam(uni,ref m,ref aex);
			// No match yields null rather than an empty list, and callers test for null.
			if (r==0){return null;}
			for (int i=0;i<r;i++)
			{
				t=m[aex[i]];
				if (t != null)
				{
					// Element 1 of a row is taken as the article key for the article index.
					result.Add(t[1]);
				}
			}
			return result;
		}

        public ArrayList getarticle(int uni)
        {
            ArrayList idlist = getarticteid(uni);
            ArrayList[] m2 = null;
            int[] aex2 = null;
            ArrayList t;
            ArrayList result = new ArrayList();
            // Passes on the null from getarticteid when the id has no article keys.
            if (idlist == null)
            {
                return null;
            }
            for (int i = 0; i < idlist.Count; i++)
            {
                int r = syn.searchParam(idlist[i], ref m2, ref aex2);
                for (int j = 0; j < r; j++)
                {
                    t = m2[aex2[j]];
                    if (t != null)
                    {
                        // Field type 10 means the text is stored as a plain char array; any other
                        // type is treated as compressed bytes.
                        if (syn.HashStore.atype[1] == 10)
                        {
                            // The last char of the stored array is dropped, so an array of 6 chars
                            // gives a 5-char string.
                            result.Add(new String((char[])t[1], 0,
                                               ((char[])t[1]).Length - 1));
                        }
                        else
                        {
                            System.Text.Encoding unic = new System.Text.UnicodeEncoding();
                            // The bytes are decompressed first and then decoded as UTF-16, two
                            // bytes per char.
                            String str = new String(unic.GetChars(zgcmpct.gzmdecomp((byte[])t[1])));
                            result.Add(str);
                        }
                    }//if
                }//for j
            }//for i
            return result;
        }//getarticle

		/// <summary>
		/// Проверка существования статьи с таким id пользователя
		/// </summary>
		/// <param name="uni">id пользователя</param>
		/// <returns>true-если есть</returns>
		public bool exist(int uni)
		{
			return syncross.existkey(uni);
		}//exist

		/// <summary>
		/// Получить список реестра синдикатной директории
		/// </summary>
		/// <returns>список id по заголовкам</returns>
		public COrderList getreestr()
		{
			// Hands out the live register itself, which Dispose still releases, so callers must
			// not dispose it.
			return rsyn;
		}
	}
}
