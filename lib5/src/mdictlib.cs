/*
 * Exposes a dictionary engine (morphology, stress marks, inflection, synonyms, antonyms and
 * phraseology) as a MarshalByRefObject so clients can call it through .NET Remoting. The
 * constructors resolve a data directory, and init then loads the word-list and dictionary files
 * under it. Word lookups go through COrderList indexes: the main list or the one owned by the
 * chosen dictionary. Article methods wrap dictionary text in an HTML head from inflgenerate and
 * return UTF-16 bytes. The text-processing methods split input with TxtParser and handle each
 * token by its WordDelimType.
 */
using System;
using gldescript;
using syndic;
using fdict;
using mfdb;
using mfcls;
using phonation;
using inflectgenerate;
using System.Collections;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.IO;

namespace lib5
{
	/// <summary>
	/// One row of a paged word list: the word id, its display text, and flags telling whether the
	/// synonym (s), phraseology (f) and antonym (a) dictionaries hold an entry for that id.
	/// </summary>
	[Serializable]
	public struct ListElement
	{
		public int uid;
		public string w;

		public bool s;
		public bool f;
		public bool a;
	}

	/// <summary>
	/// Lets a client ask for one page of rows from either the main word list or a single
	/// dictionary's list.
	/// </summary>
	public interface IDataPageRetriever
	{
		ArrayList SupplyPageOfData(int lowerPageBoundary, int rowsPerPage, gldesc.dic dicFlag, bool singledict);
	}

	/// <summary>
	/// Builds pages of ListElement rows by querying its dictlib once per position.
	/// </summary>
	public class DataRetriever : MarshalByRefObject
	{
		dictlib dict;
		public DataRetriever(dictlib dict)
		{
			this.dict = dict;
		}
		public ArrayList SupplyPageOfData(int lowerPageBoundary, int rowsPerPage, gldesc.dic dicFlag, bool singledict)
		{
			ArrayList l = new ArrayList();
			// Visits positions lowerPageBoundary up to lowerPageBoundary + rowsPerPage - 1; for
			// example 100 and 20 visit 100..119.
			for (int i = lowerPageBoundary; i < lowerPageBoundary + rowsPerPage; i++)
			{
				ListElement le = new ListElement();
				le.uid = dict.ReestrGetID(i, dicFlag, singledict);
				// Positions whose id is -1 (out of range or failed) are skipped, so the page can
				// hold fewer than rowsPerPage rows.
				if (le.uid != -1)
				{
					le.w = dict.ReestrGetWord(le.uid);
					le.s = dict.existdict(le.uid, gldesc.dic.SYN_DIC);
					le.a = dict.existdict(le.uid, gldesc.dic.ANT_DIC);
					le.f = dict.existdict(le.uid, gldesc.dic.PHRAS_DIC);
					l.Add(le);
				}
			}
			return l;

		}
	}

	/// <summary>
	/// Callers must hold security permission, including the right to configure remoting.
	/// </summary>
	[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, RemotingConfiguration = true)]
	[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
		public class dictlib : MarshalByRefObject, IDataPageRetriever, IDisposable
	{
		private string appPath = "";
		private string confpath = "";
		
		public DataRetriever retriever;
		/// <summary>
		/// Set by init to the most recently initialised instance.
		/// </summary>
		public static dictlib dl = null;
		
		public ArrayList SupplyPageOfData(int lowerPageBoundary, int rowsPerPage, gldesc.dic dicFlag, bool singledict)
		{
			// Delegates to the DataRetriever created in init, so this must not be called before
			// init has run.
			return retriever.SupplyPageOfData(lowerPageBoundary, rowsPerPage, dicFlag, singledict);
		}
		
        	private COrderList mainReestr;
        	private TMorph mrph;
        	private CUAccent accent;
        	private inflgenerate inflect;
    		
        	private dsyn dictsyn;
        	private dsyn dictant;
        	private phrasdict phdict;
        	private CDataIndex scomm=null;
        	private CDataIndex pcomm=null;
        	private CDataIndex transabbr = null;

		/// <summary>
		/// Uses the given data directory directly. The first files in init are appended to it with
		/// no separator, so it is expected to end with one.
		/// </summary>
		public dictlib(string appPath)
		{
			this.appPath = appPath;
			init();
		}

		/// <summary>
		/// Takes the data directory from the config file next to the running executable, then loads
		/// the same data as the other constructor.
		/// </summary>
		public dictlib()
		{
			try
			{
				readConfig();
				System.Console.WriteLine("Object creating...\n" + appPath.ToString() + "\n");
				init();
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Create object error.\n" + e.ToString());
				throw;
			}
		}

		/// <summary>
		/// Required files (word list, morphology, accent tables, dictionaries) rethrow on failure.
		/// The three CDataIndex files are optional and are left null if they cannot be opened, and
		/// inflgenerate.init receives them even when null.
		/// </summary>
		void init()
		{
			dl = this;
			try
			{
				retriever = new DataRetriever(this);
				mainReestr = new COrderList(this.appPath + "mrph\\wlist.lst");
				mrph = new TMorph(this.appPath + "mrph\\uawbs.hdb", 1);
				string s1 = this.appPath + "accent\\uaccent.rdb";
				string s2 = this.appPath + "accent\\uaccent.hdb";
				string s3 = this.appPath + "accent\\uacminor.rdb";
				string s4 = this.appPath + "accent\\uacminor.hdb";
				string s5 = this.appPath + "accent\\uatirreg.rdb";
				string s6 = this.appPath + "accent\\uatirreg.hdb";
				char[] csv = { 'А', 'Е', 'Є', 'И', 'Э', 'І', 'Ї', 'О', 'У', 'Ю', 'Ы', 'Я', 'а', 'е', 'є', 'и', 'э', 'і', 'ї', 'о', 'у', 'ю', 'ы', 'я' };
				accent = new CUAccent(s1, s2, s3, s4, s5, s6, csv, mrph, 0);
				inflect = new inflgenerate();
				try{
					scomm = new CDataIndex(this.appPath + "\\mrph\\wscomm.rdb", this.appPath + "\\mrph\\wscomm.hdb", 0);
				}
				catch
				{
					scomm = null;
				}
				try{
					pcomm = new CDataIndex(this.appPath + "\\mrph\\pcomm.rdb", this.appPath + "\\mrph\\pcomm.hdb", 0);
				}
				catch
				{
					pcomm = null;
				}
				try{
					transabbr = new CDataIndex(this.appPath + "\\accent\\tabbr.rdb", this.appPath + "\\accent\\tabbr.hdb", 0);
				}
				catch
				{
					transabbr = null;
				}
				inflect.init(mrph, accent, scomm, pcomm, transabbr, this.appPath);
				
				dictsyn = new dsyn(appPath + "\\syn\\" , "syn");
				dictant = new dsyn(appPath + "\\ant\\" , "ant");
				phdict = new phrasdict(appPath + "\\fras\\", "fras");
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e.ToString());
				throw;
			}
		}

		/// <summary>
		/// Releases every loaded resource. The optional indexes are null-checked because init may
		/// have left them unset.
		/// </summary>
		public virtual void Dispose()
		{
			accent.Dispose();
			mrph.Dispose();
			mainReestr.Dispose();
			dictsyn.Dispose();
			dictant.Dispose();
			phdict.Dispose();
			if (scomm != null) scomm.Dispose();
			if (pcomm != null) pcomm.Dispose();
			if (transabbr != null) transabbr.Dispose();
		}

		/// <summary>
		/// Maps a list position to a word id. Without singledict the main list is used and dict is
		/// ignored. With singledict, only SYN, PHRAS and ANT pick a list; other values leave id at
		/// -1.
		/// </summary>
		public int ReestrGetID(int i, gldesc.dic dict, bool singledict)
		{
			int id;
			try
			{
				id = -1;
				if(!singledict)
					mainReestr.getValue(i, out id);
				else
				{
					switch(dict)
					{
						case gldesc.dic.SYN_DIC:
							dictsyn.getreestr().getValue(i, out id);
							break;
						case gldesc.dic.PHRAS_DIC:
							phdict.getreestr().getValue(i, out id);
							break;
						case gldesc.dic.ANT_DIC:
							dictant.getreestr().getValue(i, out id);
							break;
					}
				}
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.ToString());
                // On an exception this returns -1, so callers such as SupplyPageOfData skip the row.
                return -1;
			}
			return id;
		}
		/// <summary>
		/// INFL_DIC and TRANSCR_DIC both use the main word list. Any other value, or an exception,
		/// yields 0.
		/// </summary>
		public int ReestrGetLen(gldesc.dic dict)
		{
			int id;
			try
			{
				id = 0;
				switch(dict)
				{
					case gldesc.dic.INFL_DIC:
					case gldesc.dic.TRANSCR_DIC:
						id = (int)mainReestr.GetLen();
						break;
					case gldesc.dic.SYN_DIC:
						id = (int)dictsyn.getreestr().GetLen();
						break;
					case gldesc.dic.PHRAS_DIC:
						id = (int)phdict.getreestr().GetLen();
						break;
					case gldesc.dic.ANT_DIC:
                        id = (int)dictant.getreestr().GetLen();
                        break;
				}
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.ToString());
                return 0;
			}
			return id;
		}

		/// <summary>
		/// Rebuilds a headword from its id: the first word form's base, plus its flexion when
		/// pc.type is nonzero, then stress placed by CUAccent. Returns "" when getFirstWForm
		/// reports failure.
		/// </summary>
		public string ReestrGetWord(int id)
		{
			PartClassInfo pc;
			pc = new PartClassInfo();
			wbpar pwb = new wbpar();
			PackedFlex pfx = new PackedFlex();

			pwb.WordId = id;
			pfx.flexnum = 0;
			if (mrph.getFirstWForm(ref pc, pwb, pfx) < 0)
				return "";
			string s = new string(pwb.wbase, 0, mrph.WbHash.wcslen(pwb.wbase));
			s += (pc.type != 0 ? new string(pfx.flex, 0, mrph.WbHash.wcslen(pfx.flex)) : "");
			accent.putAccent(ref s, id, pfx.GrammarCode, 0, pwb.part, pwb.typeacc, pwb.Nominal);
			return s;
		}

		public byte[] GenerateWPar(string word, int id, string fstyle, gldesc.dic dtype)
		{
			// Removes the combining mark from the word before inflection is generated.
			word = word.Replace("́","");
			return inflect.createinflection(word, id, fstyle, dtype);
		}

		public string GenerateWPar2(string word, int id, string fstyle, gldesc.dic dtype)
		{
			// Same preparation as GenerateWPar, but the result comes from createinflection2 as a
			// string.
			word = word.Replace("́","");
			return inflect.createinflection2(word, id, fstyle, dtype);
		}
        
        public int SearchWord(string w, out bool r, gldesc.dic dict, bool singledict)
        {
            return SearchDicWord(w, dict, out r, singledict);
        }

		/// <summary>
		/// Normalises the key by removing apostrophes, the combining mark, hyphens and spaces, so
		/// it compares equal to the text eventgetword supplies.
		/// </summary>
		public int SearchDicWord(string w, gldesc.dic d, out bool r, bool singledict)
		{
			w = w.Replace("'","");
			w = w.Replace("́","");
			w = w.Replace("-","");
			w = w.Replace(" ","");
			int i;
			COrderList cil = mainReestr;
			// Without singledict the main list is always searched, whatever d is.
			if(singledict)
				switch(d)
				{
					case gldesc.dic.INFL_DIC:
					case gldesc.dic.TRANSCR_DIC:
                        cil = mainReestr;
						break;
					case gldesc.dic.SYN_DIC:
						cil = dictsyn.getreestr();
						break;
					case gldesc.dic.PHRAS_DIC:
						cil = phdict.getreestr();
						break;
					case gldesc.dic.ANT_DIC:
						cil = dictant.getreestr();
						break;
				}
			// COrderList asks for each probed entry's text through valevent. The handler is
			// removed after the search so repeated calls do not stack up duplicate subscriptions.
			cil.valevent +=new COrderList.valventhandler(eventgetword);
            i = cil.Search(w, out r);
            cil.valevent -= new COrderList.valventhandler(eventgetword);
            return i;
		}

		/// <summary>
		/// Finds the list position of a known id. Search locates the position of the id's word, but
		/// neighbouring entries can share that text, so the method scans nearby. Example: if Search
		/// returns 50 and the id sits at 47, the forward pass checks 50..69, and the backward pass
		/// finds 47 at k = 3.
		/// </summary>
		public int SearchOrderNum(int id, out bool res, gldesc.dic dict, bool singledict)
		{
			res = true;
			string word = ReestrGetWord(id);
			bool r;
			int i = SearchWord(word, out r, dict, singledict);
			int wid;
			for(int k = 0;k < 20;k++)
			{
				wid = ReestrGetID(i+k, dict, singledict);
				if(wid == id)
					return i+k;
			}
			for(int k = 1;k < 20;k++)
			{
				wid = ReestrGetID(i-k, dict, singledict);
				if(wid == id)
					return i-k;
			}
			// When the id is not within 19 positions either way, res is false and the search
			// position is returned unchanged.
			res = false;
			return i;
		}
		
		/// <summary>
		/// Supplies COrderList with the text of entry arg.id, normalised like SearchDicWord's key.
		/// No stress is added, unlike in ReestrGetWord.
		/// </summary>
		void eventgetword(object source, COrderList.valeventargs arg)
		{
			PartClassInfo pc;
			pc = new PartClassInfo();
			wbpar pwb = new wbpar();
			PackedFlex pfx = new PackedFlex();
			pwb.WordId = arg.id;
			pfx.flexnum = 0;
			this.mrph.getFirstWForm(ref pc, pwb, pfx);
			string s = new string(pwb.wbase, 0, mrph.WbHash.wcslen(pwb.wbase));
			s += (pc.type != 0 ? new string(pfx.flex, 0, mrph.WbHash.wcslen(pfx.flex)) : "");
			arg.Text = s.Replace("'","").Replace("-","").Replace(" ","");
        }

		/// <summary>
		/// Values other than SYN, ANT and PHRAS fall through to the synonym dictionary, because
		/// cdict starts as dictsyn.
		/// </summary>
		public bool existdict(int uid, gldesc.dic d)
		{
			dsyn cdict = dictsyn;
			switch(d)
			{
				case gldesc.dic.SYN_DIC:
					cdict = dictsyn;
					break;
				case gldesc.dic.ANT_DIC:
					cdict = dictant;
					break;
				case gldesc.dic.PHRAS_DIC:
					return phdict.exist(uid);
			}
			return cdict.exist(uid);
		}

		/// <summary>
		/// Builds a synonym or antonym article page. PHRAS_DIC is delegated to phrasPrepare, and
		/// other values use the synonym dictionary. Returns null when there is no article,
		/// discarding the prefix built so far.
		/// </summary>
		public byte[] DictPrepare(int uid, string art, string fstyle, gldesc.dic d, bool singledict)
		{
			dsyn cdict = dictsyn;
			switch(d)
			{
				case gldesc.dic.SYN_DIC:
					cdict = dictsyn;
					break;
				case gldesc.dic.ANT_DIC:
					cdict = dictant;
					break;
				case gldesc.dic.PHRAS_DIC:
					return phrasPrepare(uid, art, fstyle);
			}
			StringBuilder sb = new StringBuilder(art);
			string s = "";
			inflect.GetHead(out s, fstyle);
			sb.Append(s);
			sb.Append("<div class=\"p_cl\">");
			ArrayList artl = cdict.getarticle(uid);
			if(artl == null || artl.Count == 0)
				return null;
			// Articles are emitted from last to first, each followed by a separator.
			for(int i = artl.Count - 1;i >= 0;i--)
			{
				sb.Append((string)artl[i]);
				sb.Append("<br><hr><br>");
			}
			sb.Append("</div></body></html>");
			// UnicodeEncoding.GetBytes yields little-endian UTF-16 with no byte-order mark.
			System.Text.UnicodeEncoding ue = new System.Text.UnicodeEncoding();
			byte[] buf = ue.GetBytes(sb.ToString());
			return buf;
		}

		/// <summary>
		/// Fills phras with the phrase list for uid; the returned byte array is null in both
		/// branches.
		/// </summary>
		public byte[] phrasPrepare(int uid, out ArrayList phras)
		{
			phras = phdict.getarticteid(uid);
			if(phras == null || phras.Count == 0)
				return null;

			return null;
		}

		/// <summary>
		/// Builds a page listing every phrase for uid, last to first, as a link whose app: target
		/// carries the phrase's aid, so a click in the host browser can request that article.
		/// Returns null when uid has no phrases.
		/// </summary>
		byte[] phrasPrepare(int uid, string art, string fstyle)
		{
			string s = "";
			inflect.GetHead(out s, fstyle);
			art += s;
			art += "<p class=\"f_z\">\r\nВиберіть фразеологізм\r\n\r\n</p><hr>\r\n";
			ArrayList phras = phdict.getarticteid(uid);	
			if(phras == null || phras.Count == 0)
				return null;
			phrasdict.phraseology ph;
			for(int i = phras.Count - 1;i >= 0;i--)
			{
				art += "<div class = 'blackT' onMouseOver=\"className='blueT'\" onMouseOut=\"className='blackT'\"";
				art += "title=\"Нати́сніть ми́шею\">\r\n";
				ph = (phrasdict.phraseology)phras[i];
				art += "<p><a onclick=\"self.location.href='app:";
				art += ph.aid;
				art += "'\">";
				art += ph.phras + "</a></p>";
				art += "</div>\r\n";
				art += "<br><hr><br>";
			}
			art += "</div></body></html>";
			System.Text.UnicodeEncoding ue = new System.Text.UnicodeEncoding();
			byte[] buf = ue.GetBytes(art);
			return buf;
		}

		/// <summary>
		/// Wraps a single phraseology article, selected by aid and l, in the HTML head; a null
		/// article adds nothing.
		/// </summary>
		public string getpharticle(int aid, sbyte l, string fstyle, bool singledict)
		{
			string s = "";
			inflect.GetHead(out s, fstyle);
			s += "<div class=\"p_cl\">";
			s += (String.Empty + phdict.getarticle(aid, l));
			s += "</div></body></html>";
			return s;
		}

		public int phcmp(string word1, string word2)
		{
			return phdict.phcmp(word1, word2);
		}
		
		/// <summary>
		/// Returning null gives the remoted object an infinite lease, so remoting never expires it
		/// while the server runs.
		/// </summary>
		public override Object InitializeLifetimeService()
		{
			return null;
		}
		
		/// <summary>
		/// Reads the config file in the executable's directory. Every "dictionary" element
		/// overwrites appPath, so the last one wins. If none is found or reading fails, appPath
		/// keeps its previous value.
		/// </summary>
		private void readConfig()
		{
			XmlTextReader xtr = null;
			Process pr = Process.GetCurrentProcess();
			string cur_dir = System.IO.Path.GetDirectoryName(pr.MainModule.FileName);
			// Makes sure the directory ends with a backslash before the file name is appended.
			if(cur_dir[cur_dir.Length-1] != '\\' )
				cur_dir += "\\";

			confpath = cur_dir;
			try
			{
				xtr = new XmlTextReader(cur_dir + "servdictparam.exe.config");
				// External resources are not resolved while parsing.
				xtr.XmlResolver = null;
			}
			catch(Exception e)
			{
				xtr.Close();
				System.Console.WriteLine(e.Message);
				return;
			}
			try
			  {
				while (xtr.Read())
				{
				  if (xtr.NodeType == XmlNodeType.Element)
					{
					  if(xtr.Name == "dictionary")
						{
						  appPath = xtr.GetAttribute("path");
						}
					}
				}
			}
			catch(Exception e)
			{
				xtr.Close();
				System.Console.WriteLine(e.Message);
				return;
			}
			try
			{
				xtr.Close();
			}
			catch
			{
			}
		}

		public string GetAppName()
		{
			// Returns the friendly name of the current application domain.
			return AppDomain.CurrentDomain.FriendlyName;
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		public bool qresp()
		{		  
			return true;
		}

		public bool checkver(out ArrayList a, string sver)
		{
			bool res;
			a = new ArrayList();
			string fuver = sver;
			sver = sver.Remove(sver.LastIndexOf('.'));
			sver = sver.Remove(sver.LastIndexOf('.'));
			if(sver != "1.0")
			{
				a.Add("Ви використовуєте застарілу версію програмного забезпечення.");
				a.Add("Зверніться до розробників.");
				a.Add("Інформація може знаходитись на сайті http://dictionary.example/!");
				res = false;
			}
			else
				res = true;			
			a.Add(fuver+"/1.0.3.28");
			return res;
		}
		
		/// <summary>
		/// Tags each token of text. Words get "&lt;classes&gt;" from CMrphClassesUA, and some
		/// delimiter types get fixed codes. Several paragraph types get an empty code, and types
		/// left unhandled keep "&lt;??&gt;". Returns null for empty input or on any exception.
		/// </summary>
		public ArrayList processmorph(string text)
		{
			try
			{
			  if(text == null || text == "")
					return null ;
			  long ofs = 0;
				string w = "";
				ArrayList r = new ArrayList(256);
				morphstr ms;
				string alphabet = "АБВГҐДЕЄЖЗИІЇЙКЛМНОПРСТУФХЦЧШЩЮЯьабвгґдеєжзиіїйклмнопрстуфхцчшщюяь";
				Analyze.TxtParser tp = new Analyze.TxtParser(alphabet);
				tp.InitStr(text);
				int type;
				CMrphClasses cmc = new CMrphClassesUA(mrph);
				string t;
				// GetNextWord returns 0 at the end of input, which ends the loop.
				while((type = tp.GetNextWord(ref w, ref ofs)) != 0)
				{
					ms = new morphstr();
					ms.word = w;
					ms.scode = "<??>";
					switch(type)
					{
					  case (int)WordDelimType.EWord:
					  case (int)WordDelimType.EWordAh:
						// Removes the marker character before classification. For EWordAh tokens
						// the combining mark is removed as well.
						w = w.Replace("¬","");
						if(type == (int)WordDelimType.EWordAh)
							w = w.Replace("́","");
						t = cmc.GetClasses(w);
						ms.scode = "<" + t + ">";
						break;
					  case (int)WordDelimType.ESpace:
						ms.scode = "<f>";
						break;
					  case (int)WordDelimType.EStress:
						ms.scode = "<3A>";
						break;
					  case (int)WordDelimType.EPoint:
						ms.scode = "<e>";
						break;
					  case (int)WordDelimType.EWordEd:
						ms.scode = "<1A>";
						break;
					  case (int)WordDelimType.ENumPar:
					  case (int)WordDelimType.EBegPar:
					  case (int)WordDelimType.EEndPar:
					  case (int)WordDelimType.EHLine:
					  case (int)WordDelimType.EOpenPar:
					  case (int)WordDelimType.EListItem:
						ms.scode = "";
						break;
					  case (int)WordDelimType.EEOT:
						break;
					  case (int)WordDelimType.EClosePar:
						break;
					  case (int)WordDelimType.EOTop:
						break;
					  case (int)WordDelimType.EBegMark:
						break;
					  case (int)WordDelimType.EEndMark:
						break;
					}
					r.Add(ms);
				}
				return r;
			}
			catch{}
			return null;
		}

		/// <summary>
		/// Looks up a word form with SearchWFormOne and, for a positive id, returns that word's
		/// first form. Here the flexion is always appended and no stress is added. Returns "" when
		/// nothing is found.
		/// </summary>
		public string getcwf(string w)
		{
			WordForm pwf = new WordForm();
			PartClassInfo pc;
			pc = new PartClassInfo();
			wbpar pwb = new wbpar();
			PackedFlex pfx = new PackedFlex();
			mrph.WbHash.CopyChars(ref pwf.WordChars, w);
			int wid = mrph.SearchWFormOne(pwf);
			if(wid > 0)
			{
				pwb.WordId = wid;
				mrph.getFirstWForm(ref pc, pwb, pfx);
				string s = new string(pwb.wbase, 0, mrph.WbHash.wcslen(pwb.wbase));
				s += new string(pfx.flex, 0, mrph.WbHash.wcslen(pfx.flex));
				return s;
			}
       		return "";
		}

		/// <summary>
		/// Adds stress to each plain word (EWord only) and copies every other token through
		/// unchanged. A word with several distinct stressings is written as the first variant,
		/// followed by the others in parentheses: variants A, B, A give "A (B)".
		/// </summary>
		public string processaccent(string text)
		{
			try
			{
				if(text == null || text == "")
					return null;
				long ofs = 0;
				string word = "";
				string single_output_text = "";
				string alphabet = "АБВГҐДЕЄЖЗИІЇЙКЛМНОПРСТУФХЦЧШЩЮЯьабвгґдеєжзиіїйклмнопрстуфхцчшщюяь";
				Analyze.TxtParser tp = new Analyze.TxtParser(alphabet);
				tp.InitStr(text);
				int type;
				// Reusable buffer of 128 t_word slots that pAccent fills. cnt tells how many slots
				// are valid.
				t_word[] res = new t_word[128];
				for(int i = 0;i < 128;i++)
					res[i] = new t_word();
				int cnt;
				ArrayList l;
				while((type = tp.GetNextWord(ref word, ref ofs)) != 0)
				{
				  switch(type)
				  {
					  case (int)WordDelimType.EWord:
						  {
							  word = word.Replace("¬","");
							  cnt = accent.pAccent(word, res);
							  l = delidenticalacc(res, cnt);
							  // A null list means no variants (or an error), so the original word
							  // is kept.
							  if(l == null)
								  single_output_text += word;
							  else if(l.Count > 1)
							  {
								  single_output_text += ((t_word)l[0]).Word + " (";
								  for(int i = 1;i < l.Count;i++)
								  {
									  if(i > 1)
										  single_output_text += ", ";
									  single_output_text += ((t_word)l[i]).Word;
								  }
								  single_output_text += ")";
							  }
							  else
								  single_output_text += ((t_word)l[0]).Word;
							  break;
						  }
					  default:
						  single_output_text += word;
						  break;
					  
				  }
				}
				return single_output_text;
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.ToString());
			}
			return null;
		}
		
		/// <summary>
		/// Removes duplicate variants while keeping first-seen order. It returns null when cnt is
		/// below 1, which callers treat as "keep the word as written".
		/// </summary>
		private ArrayList delidenticalacc(t_word[] res, int cnt)
		{
			try
		    {
				if(cnt < 1)
					return null;
				ArrayList l = new ArrayList();
				l.Add(res[0]);
				for(int i = 1;i < cnt;i++)
				{
					if(comparewordacc(res[i].Word, l))
						continue;
					else
					  l.Add(res[i]);
				}
				return l;
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.ToString());
			}
			return null;
		}

		/// <summary>
		/// Returns true if s matches the Word of any kept entry. It also returns true on an
		/// exception, so a failing variant is dropped rather than added.
		/// </summary>
		private bool comparewordacc(string s, ArrayList l)
		{
			try
			{
				foreach(t_word v in l)
				{
					if(s == v.Word)
						return true;
				}
				return false;
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.ToString());
			}
			return true;
		}

		/// <summary>
		/// Same output layout as processaccent, but uses tAccent. It also handles EWordAh tokens,
		/// removing their combining mark before lookup.
		/// </summary>
		public string processtranscr(string text)
		{
			try
			{
				if(text == null || text == "")
					return null;
				long ofs = 0;
				string word = "";
				string single_output_text = "";
				string alphabet = "АБВГҐДЕЄЖЗИІЇЙКЛМНОПРСТУФХЦЧШЩЮЯьабвгґдеєжзиіїйклмнопрстуфхцчшщюяь";
				Analyze.TxtParser tp = new Analyze.TxtParser(alphabet);
				tp.InitStr(text);
				int type;
				t_word[] res = new t_word[128];
				for(int i = 0;i < 128;i++)
					res[i] = new t_word();
				int cnt;
				ArrayList l;
				while((type = tp.GetNextWord(ref word, ref ofs)) != 0)
				{
					switch(type)
					{
						case (int)WordDelimType.EWord:
						case (int)WordDelimType.EWordAh:
							if(type == (int)WordDelimType.EWordAh)
								word = word.Replace("́","");
							word = word.Replace("¬","");
							cnt = accent.tAccent(word, res);
							l = delidenticalacc(res, cnt);
							if(l == null)
								single_output_text += word;
							else if(l.Count > 1)
							{
								single_output_text += ((t_word)l[0]).Word + " (";
								for(int i = 1;i < l.Count;i++)
								{
									if(i > 1)
										single_output_text += ", ";
									single_output_text += ((t_word)l[i]).Word;
								}
								single_output_text += ")";
							}
							else
								single_output_text += ((t_word)l[0]).Word;
							break;
						default:
							single_output_text += word;
							break;
			  
					}
				}
				return single_output_text;
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.ToString());
			}
			return null;
		}

		/// <summary>
		/// Serializable so lists of tokens can be returned to remoting clients by value.
		/// </summary>
		[Serializable]
		public struct morphstr
		{
			public string word;
			public string scode;
		}

		/// <summary>
		/// Token type codes returned by TxtParser.GetNextWord. Code 0 marks the end of input and
		/// has no member here.
		/// </summary>
		private enum WordDelimType
		{
			EWord = 1,
			ESpace = 2,
			ENumPar = 3,
			EStress = 4,
			EPoint = 5,
			EWordEd = 6,
			EEOT = 7,
			EOTop = 8,
			EBegMark = 9,
			EWordAh = 10,
			EBegPar = 100,
			EEndPar = 101,
			EHLine = 102,
			EEndMark = 103,
			EClosePar = 104,
			EOpenPar = 105,
			EListItem = 111
		}
	}

}
