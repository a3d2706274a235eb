/*
 * Opens two on-disk indexes and an ordered list from paths built from the application folder and
 * prefix. The "i"-prefixed index holds phraseology records looked up by id, and the other holds
 * article text looked up by id. The list is also stored in a static field. phcmp strips accents,
 * spaces, hyphens, dots, commas and apostrophes from both strings, then compares them through that
 * static list, so it needs a constructed instance. Dispose releases all three stores.
 */
using System;
using System.Text;

using mfdb;
using cmpct;

namespace fdict
{
    public class phrasdict : IDisposable
    {
        ///Запись фразеологизма
        [Serializable]
        public struct phraseology
        {
            ///id фразеологизма
            public int id;
            ///Название фразеологизма
            public string phras;
            ///Тип фразеологизма по числу слов
            public sbyte l;
            ///id статьи-пояснения
            public int aid;
            public int sort;
        }

        private string appPath;
        CDataIndex frascross;
        CDataIndex fras;
        COrderList rfras;
        /// <summary>
        /// Static, so every phcmp call, on any instance, uses the list of the most recently
        /// constructed instance.
        /// </summary>
        static COrderList refras;
        public phrasdict(string appPath, string prefix)
        {
            this.appPath = appPath;
            lock (this)
            {
                frascross = new CDataIndex(this.appPath + "i" + prefix + ".rdb", this.appPath + "i" + prefix + ".hdb", 0);
                fras = new CDataIndex(appPath + prefix + ".rdb", appPath + prefix + ".hdb", 0);
                rfras = new COrderList(appPath + prefix + "list.lst");
                refras = rfras;
            }
        }

        public virtual void Dispose()
        {
            if (frascross != null) frascross.Dispose();
            if (fras != null) fras.Dispose();
            if (rfras != null) rfras.Dispose();
        }

        public int phcmp(string sx, string sy)
        {
            sx = sx.Replace("\u0301", "").Replace(" ", "").Replace("-", "");
            sx = sx.Replace(".", "").Replace(",", "").Replace("'", "");
            sy = sy.Replace("\u0301", "").Replace(" ", "").Replace("-", "");
            sy = sy.Replace(".", "").Replace(",", "").Replace("'", "");
            // Each buffer is one slot longer than the stripped text; "а-б" strips to "аб", giving
            // arrays of length 3.
            char[] a = new char[sx.Length + 1];
            char[] b = new char[sy.Length + 1];
            char[] c = new char[sx.Length + 1];
            refras.CopyChars(ref c, sx);
            refras.prepcmp(a, c);
            c = new char[sy.Length + 1];
            refras.CopyChars(ref c, sy);
            refras.prepcmp(b, c);
            return refras.CompareChars(a, b);
        }

        public System.Collections.ArrayList getarticteid(int uni)
        {
            System.Collections.ArrayList[] als = null;
            int[] ns = null;
            System.Collections.ArrayList aa;
            System.Collections.ArrayList res = new System.Collections.ArrayList();
            int k = frascross.searchParam(uni, ref als, ref ns);
            // No hits gives null, but hits whose entries are all null give an empty list.
            if (k == 0) return null;
            // Walks the hit positions through ns from last to first, so results are added in
            // reverse order of ns.
            for (int i = k - 1; i >= 0; i--)
            {
                aa = als[ns[i]];
                if (aa != null)
                {
                    fdict.phrasdict.phraseology lv = new fdict.phrasdict.phraseology();
                    lv.id = (int)aa[0];
                    // Drops the stored array's last char; a stored double quote is then turned
                    // into the combining acute accent U+0301.
                    lv.phras = new string((char[])aa[1], 0, ((char[])aa[1]).Length - 1);
                    lv.phras = lv.phras.Replace("\"", "\u0301");
                    lv.l = (sbyte)aa[2];
                    lv.aid = (int)aa[3];
                    lv.sort = (int)aa[4];
                    res.Add(lv);
                }
            }
            return res;
        }

        public bool exist(int uni)
        {
            return frascross.existkey(uni);
        }

        public COrderList getreestr()
        {
            return rfras;
        }

        public string getarticle(int uni, sbyte l)
        {
            System.Collections.ArrayList[] als = null;
            int[] ns = null;
            System.Collections.ArrayList aa;
            int k = fras.searchParam(uni, ref als, ref ns);
            for (int i = k - 1; i >= 0; i--)
            {
                aa = als[ns[i]];
                // Only a record whose third field equals l is used; the first match found from the
                // end is returned.
                if (aa != null && (sbyte)aa[2] == l)
                {
                    // Type code 10 means the text is stored as chars; otherwise the bytes are
                    // decompressed with gzmdecomp and decoded as UTF-16.
                    if (fras.HashStore.atype[1] == 10)
                        return new string((char[])aa[1], 0, ((char[])aa[1]).Length - 1);
                    UnicodeEncoding enc = new UnicodeEncoding();
                    return new string(enc.GetChars(zgcmpct.gzmdecomp((byte[])aa[1])));
                }
            }
            // Returns an empty string, not null, when there are no hits or no record of type l.
            return "";
        }
    }
}
