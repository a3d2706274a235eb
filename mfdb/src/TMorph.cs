/*
 * Analyses a word against the dictionary by splitting it into a stem and an ending at every
 * position. The stem is looked up in WbHash, the ending in pcobj's inflection tables for the
 * stem's inflection type, and each pairing becomes a WordForm. Words with an empty stem are found
 * instead through WbNullIndex, searched by the whole word. WbHash and pcobj must have loaded
 * before any search, since the searches call them with no null checks. The get*WForm methods also
 * need UniHash to map a WordId to the slot that WbHash.GetItem reads.
 */
using System;
using System.Collections;

namespace mfdb
{
	/// < summary >  	
	///korleksi rabotajucij s wforms
	/// < /summary>  	
	public class TMorph : System.IDisposable
	{
		/// <summary>
		/// Used only by the get*WForm methods: SearchFirst turns a WordId into the slot passed on
		/// to WbHash.GetItem.
		/// </summary>
		public CIhashMrph UniHash;
		/// <summary>
		/// Stem table; it also supplies the char helpers (CopyChars, wcslen, ToSmallLetters) that
		/// every search calls, so no search can run if it failed to load.
		/// </summary>
		public WordHashReader WbHash;
		public CPTypeMrph pcobj;
		/// <summary>
		/// Optional; when it loaded, the searches leave the empty stem out of the split loop and
		/// query this index by the whole word instead.
		/// </summary>
		public CDataIndex WbNullIndex;

		public class CLang
		{
			public const int ANSI_UKR = 1058;
		}

		// Parts of speech as CMrphClassesUA reads them; parts up to P_MIN_NEIM inflect.
		public const int P_I_F = 5;
		public const int P_I_F_L = 6;
		public const int P_I_M = 7;
		public const int P_I_M_L = 8;
		public const int P_K_POR = 9;
		public const int P_D_P = 10;
		public const int P_P = 11;
		public const int P_D_P_PRIS = 12;
		public const int P_I_SER = 13;
		public const int P_I_MNOG_A = 14;
		public const int P_Z = 15;
		public const int P_P_MNOG = 17;
		public const int P_K_TYPE1 = 18;
		public const int P_K_TYPE2 = 19;
		public const int P_K_KIL = 20;
		public const int P_I_M_F = 21;
		public const int P_I_M_SER_L = 22;
		public const int P_I_F_SER_L = 23;
		public const int P_I_F_M_L = 24;
		public const int P_P_ST = 25;
		public const int P_I_MNOG_A_FL = 27;
		public const int P_P_NAI_ST = 28;
		public const int P_P_PRIS = 29;
		public const int P_I_NAZV = 30;
		public const int P_I_TIRE = 31;
		public const int P_M_F1 = 32;
		public const int P_M_F2 = 33;
		public const int P_M_F = 34;
		public const int P_D_S = 35;
		public const int P_D_N = 36;
		public const int P_D_NS = 37;
		public const int P_I_M_F_o = 38;
		public const int P_I_F_M_o = 39;
		public const int P_I_M_SER = 40;
		public const int P_I_F_SER = 41;
		public const int P_I_SER_L = 55;
		public const int P_Z_P = 64;
		public const int P_MIN_NEIM = 69;
		public const int P_PRISL = 71;
		public const int P_CHASTKA = 72;
		public const int P_SPOLUCH = 73;
		public const int P_VYHUK = 74;
		public const int P_PRYIMEN = 75;
		public const int P_VSTAVNE = 76;
		public const int P_PRYIMEN_PRYSUD = 77;
		public const int P_NEZMINNE = 78;
		public const int P_ABBR = 79;
		public const int P_SPOLUKA = 80;
		public const int P_D_P_S = 81;
		public const int P_ZAIM_CHASTKA = 82;
		public const int P_SPOLUCH_CHASTKA = 83;
		public const int P_PRYSLIV_CHASTKA = 84;
		public const int P_K_PRYIMEN = 85;
		public const int P_I_PRYIMEN = 86;
		public const int P_PRYSLIV_CHASTKY = 87;
		public const int P_ZAIM_PRYIMEN = 88;
		public const int P_D_P_S_CHASTKA = 89;
		public const int P_PRYSLIV_ZAIM = 90;
		public const int P_SPOLUCH_ZAIM = 91;
		public const int P_SPOLUCH_ZAIM_PARTYC = 92;
		public const int P_PRYSLIV_ECV = 93;
		public const int P_SPOLUCH_ECV = 94;

		// Grammeme codes: the count of each table's fields, and the codes read by name. Nouns
		// 1-14 (seven cases singular, then plural); adjective tables 1-24 (six cases for each of
		// masculine, feminine, neuter and plural); surnames 1-21.
		public const int frm_I = 14;
		public const int frm_I_R = 2;
		public const int frm_I_M = 6;
		public const int frm_I_SER = 13;
		public const int frm_P = 24;
		public const int frm_K_KIL = 6;
		public const int frm_K_POR = 12;
		public const int frm_P_MNOG = 18;
		public const int frm_Z = 6;
		public const int frm_C = 24;
		public const int frm_F = 21;
		public const int frm_F_M_D = 27;
		public const int frm_D = 26;
		public const int frm_D_S = 18;

		// Bits of PackedFlex.Sign; flx_irareg marks a rare form that tables and SearchFlexOrf skip.
		public const int flx_irareg = 2;
		public const int flx_jak_1 = 4;
		public const int flx_jak_2 = 8;
		public const int flx_jak_3 = 16;
		public const int flx_jak_4 = 32;
		public const int flx_spor = 64;

		// WordIds of the function-word entries that have their own transcription pages.
		public const int U_ZVUK_FL = 51;
		public const int U_VYHUK_FL = 52;
		public const int U_SPOLUCH_FL = 54;
		public const int U_PRYIMEN_FL = 56;


		/// < summary >  	
		///morfologicheski pereschen:   	
		///sozdajom obrabotchiki baz dannyx iskljuchaem nenujnye 	
		/// < /summary >  	
		public TMorph(string fn, int fm)//fm = 1 pflex v mem, 2 wbase v mem, 4 - uni v mem
		{
			// The base name is the file name without its extension and without the three
			// characters before the dot: "d:\m\lexwbs.hdb" gives dir "d:\m\" and bsn "lex", from
			// which all four database names are built. Without a backslash, dir is empty. A dot
			// fewer than three characters in makes Remove throw, and this parsing is outside the
			// try blocks.
			int n = fn.LastIndexOf("\\");
			string bsn = fn.Substring(n + 1);
			string dir = fn.Remove(n + 1, fn.Length - (n + 1));
			n = bsn.LastIndexOf(".");
			bsn = bsn.Remove(n - 3, bsn.Length - (n - 3));

			string fname;
			// Each file loads in its own try, so a file that fails leaves only its own field null;
			// fm bit 2 picks the in-memory stem table.
			try
			{
				fname = dir + bsn + "wbs.hdb";
				if ((fm & 2) > 0)
				{
					this.WbHash = new InMemoryWordHash(fname);
				}
				else
				{
					this.WbHash = new WordHashReader(fname);
				}
			}
			catch
			{
				this.WbHash = null;
			}

			try
			{
				fname = dir + bsn + "wuni.hdb";
				// fm bit 4 picks the in-memory variant of the WordId index.
				if ((fm & 4) > 0)
				{
					this.UniHash = new CMIhashMrph(fname);
				}
				else
				{
					this.UniHash = new CIhashMrph(fname);
				}
			}
			catch
			{
				this.UniHash = null;
			}

			try
			{
				fname = dir + bsn + "ptyp.rdb";
				// fm bit 1 loads the inflection tables into memory.
				if ((fm & 1) > 0)
				{
					this.pcobj = new CMPTypeMrph(fname);
				}
				else
				{
					this.pcobj = new CPTypeMrph(fname);
				}
			}
			catch
			{
				this.pcobj = null;
			}

			try
			{
				// The null-stem data file is always copied fully into memory by MappedRawDatabase,
				// whatever fm holds, and its .hdb index is opened over that copy.
				fname = dir + bsn + "wbnull.rdb";
				MappedRawDatabase rdb = new MappedRawDatabase(fname);
				fname = dir + bsn + "wbnull.hdb";
				this.WbNullIndex = new CDataIndex(rdb, fname, 1);
			}
			catch
			{
				this.WbNullIndex = null;
			}
		}
		public void Dispose()
		{
			// Each part may be null after a failed load in the constructor, so only the parts that
			// loaded are released.
			if (this.WbHash != null)
			{
				this.WbHash.Dispose();
			}
			if (this.UniHash != null)
			{
				this.UniHash.Dispose();
			}
			if (this.pcobj != null)
			{
				this.pcobj.Dispose();
			}
			if (this.WbNullIndex != null)
			{
				this.WbNullIndex.Dispose();
			}
		}
		/// < summary >  	
		///poisk wformowsewo dopushtimogo		
		/// < /summary >  	
		public int SearchWForm(WordForm[] wf)
		{
			// Scratch buffers are fixed at 100 endings and 255 stem entries. wf must hold every
			// result, because ku is never compared with wf.Length.
			char[] word = new char[255];
			char[] vern = new char[255];
			PackedFlex[] flx = new PackedFlex[100];
			int k;
			for (k = 0; k < 100; k++)
			{
				flx[k] = new PackedFlex();
			}
			wbpar[] pu = new wbpar[255];
			int l;
			for (l = 0; l < 255; l++)
			{
				pu[l] = new wbpar();
			}
			PartClassInfo pc;
			pc = new PartClassInfo();

			// wf[0].WordChars is read here, before results overwrite wf from index 0. vern keeps
			// the lowered whole word while word is cut short in the loop.
			WbHash.CopyChars(ref word, wf[0].WordChars);
			WbHash.ToSmallLetters(word);

			WbHash.CopyChars(ref vern, word);
			string par = new string(word, 0, WbHash.wcslen(word));

			int ku = 0;
			int kk;
			int len = WbHash.wcslen(word);
			int kp;
			// With WbNullIndex present, the last step (i == len, the empty stem) is left out,
			// because the index answers that case after the loop.
			int npz = len;
			if (this.WbNullIndex != null)
				npz--;
			// Step i treats the last i characters as the ending: for "cats" (len 4), i = 0 looks
			// up stem "cats", i = 1 looks up stem "cat" with ending "s", and so on up to i = 4
			// with an empty stem.
			for (int i = 0; i <= npz; i++)
			{
				// Writing the terminator at len - i shortens the stem in place, one character more
				// at each step, so i must ascend.
				word[len - i] = '\0';
				kk = WbHash.SearchItem(word, pu);
				for (int j = 0; j < kk; j++)
				{
					pc.type = pu[j].typeinfl;
					// Inflection type 0 has no endings, so such a stem matches only when it is the
					// whole word (i == 0).
					if ((pc.type == 0) && (i == 0))
					{
						wf[ku].homonym = pu[j].homonym;
						wf[ku].Accent = pu[j].Nominal;
						wf[ku].OwnerCode = pu[j].OwnerCode;
						wf[ku].part = pu[j].part;
						wf[ku].typeacc = pu[j].typeacc;
						wf[ku].type = pu[j].typeinfl;
						wf[ku].WordId = pu[j].WordId;
						ku++;
					}
					else
					{
						// Copies the i ending characters plus the terminator at vern[len], so flex
						// ends with '\0'; for "cats" with i = 1 it copies 's' and '\0'.
						Array.Copy(vern, len - i, flx[0].flex, 0, i + 1);
						// SearchFlex reads pc.type, which was set from the stem, and fills flx and
						// pc.qty. Each ending it returns yields one WordForm that joins the stem
						// data with that ending's grammar data.
						kp = pcobj.SearchFlex(ref pc, flx);

						for (int k1 = 0; k1 < kp; k1++)
						{
							wf[ku].homonym = pu[j].homonym;
							wf[ku].Accent = pu[j].Nominal;
							wf[ku].OwnerCode = pu[j].OwnerCode;
							wf[ku].part = pu[j].part;
							wf[ku].typeacc = pu[j].typeacc;
							wf[ku].type = pu[j].typeinfl;
							wf[ku].WordId = pu[j].WordId;
							wf[ku].FlagValue = flx[k1].FlagValue;
							wf[ku].Sign = flx[k1].Sign;
							wf[ku].GrammarCode = flx[k1].GrammarCode;
							wf[ku].flexnum = flx[k1].flexnum;
							wf[ku].qty = pc.qty;

							ku++;

						}
					}
				}
			}
			if (this.WbNullIndex != null)
			{
				ArrayList[] pc1 = null;
				ArrayList pc2 = null;
				int[] ps = null;
				// Null-stem records are matched by the whole lowered word par, and ps gives the
				// order in which pc1 records are taken.
				kk = this.WbNullIndex.searchParam(par, ref pc1, ref ps);
				// kh is the WbHash slot of the empty string, from which every null-stem entry is
				// read.
				int kh = WbHash.whash("", (int)WbHash.GetVar(1));
				for (int i = 0; i < kk; i++)
				{
					pc2 = pc1[ps[i]];

					// Record fields 1, 2 and 3 are the inflection type, the ending number and the
					// WordId. Unboxing with (int) works only if they were stored as Int32 (type
					// code 0x05).
					pc.type = (short)((int)(pc2[1]));
					flx[0].flexnum = (ushort)((int)pc2[2]);
					// GetFlexNum fills flx[0] for that ending number, and pu[0].WordId is set
					// before GetItem reads from slot kh.
					pcobj.GetFlexNum(ref pc, flx[0]);
					pu[0].WordId = ((int)pc2[3]);
					WbHash.GetItem(kh, pu[0]);
					wf[ku].homonym = pu[0].homonym;
					wf[ku].Accent = pu[0].Nominal;
					wf[ku].OwnerCode = pu[0].OwnerCode;
					wf[ku].part = pu[0].part;
					wf[ku].typeacc = pu[0].typeacc;
					wf[ku].type = pu[0].typeinfl;
					wf[ku].WordId = pu[0].WordId;
					wf[ku].FlagValue = flx[0].FlagValue;
					wf[ku].Sign = flx[0].Sign;
					wf[ku].GrammarCode = flx[0].GrammarCode;
					wf[ku].flexnum = flx[0].flexnum;
					wf[ku].qty = pc.qty;


					ku++;
				}
			}
			return ku;
		}
		/// < summary >  	
		///	poisk crn wform 	
		///	kanonischeskaz forma		
		/// < /summary> 	
		public int SearchWFormCanonical(WordForm[] wf)
		{
			char[] word = new char[255];
			char[] vern = new char[255];
			PackedFlex[] flx = new PackedFlex[100];
			int k;
			for (k = 0; k < 100; k++)
			{
				flx[k] = new PackedFlex();
			}
			wbpar[] pu = new wbpar[255];
			int l;
			for (l = 0; l < 255; l++)
			{
				pu[l] = new wbpar();
			}
			PartClassInfo pc;
			pc = new PartClassInfo();

			WbHash.CopyChars(ref word, wf[0].WordChars);
			WbHash.ToSmallLetters(word);

			WbHash.CopyChars(ref vern, word);
			string par = new string(word, 0, WbHash.wcslen(word));

			int ku = 0;
			int kk;
			int len = WbHash.wcslen(word);
			int kp;
			int npz = len;
			if (this.WbNullIndex != null)
				npz--;
			for (int i = 0; i <= npz; i++)
			{
				word[len - i] = '\0';
				kk = WbHash.SearchItem(word, pu);
				for (int j = 0; j < kk; j++)
				{
					pc.type = pu[j].typeinfl;
					if ((pc.type == 0) && (i == 0))
					{
						wf[ku].homonym = pu[j].homonym;
						wf[ku].Accent = pu[j].Nominal;
						wf[ku].OwnerCode = pu[j].OwnerCode;
						wf[ku].part = pu[j].part;
						wf[ku].typeacc = pu[j].typeacc;
						wf[ku].type = pu[j].typeinfl;
						wf[ku].WordId = pu[j].WordId;
						ku++;
					}
					else
					{
						Array.Copy(vern, len - i, flx[0].flex, 0, i + 1);
						kp = pcobj.SearchFlex(ref pc, flx);

						for (int k1 = 0; k1 < kp; k1++)
						{
							// Unlike SearchWForm, only endings numbered 0 become results, so an
							// inflected word matches here only when its own ending is number 0 in
							// its type. Type-0 stems above still pass unfiltered.
							if (flx[k1].flexnum == 0)
							{
								wf[ku].homonym = pu[j].homonym;
								wf[ku].Accent = pu[j].Nominal;
								wf[ku].OwnerCode = pu[j].OwnerCode;
								wf[ku].part = pu[j].part;
								wf[ku].typeacc = pu[j].typeacc;
								wf[ku].type = pu[j].typeinfl;
								wf[ku].WordId = pu[j].WordId;
								wf[ku].FlagValue = flx[k1].FlagValue;
								wf[ku].Sign = flx[k1].Sign;
								wf[ku].GrammarCode = flx[k1].GrammarCode;
								wf[ku].flexnum = flx[k1].flexnum;
								wf[ku].qty = pc.qty;

								ku++;
							}
						}
					}
				}
			}
			if (this.WbNullIndex != null)
			{
				ArrayList[] pc1 = null;
				ArrayList pc2 = null;
				int[] ps = null;
				kk = WbNullIndex.searchParam(par, ref pc1, ref ps);
				int kh = WbHash.whash("", (int)WbHash.GetVar(1));
				for (int i = 0; i < kk; i++)
				{
					pc2 = pc1[ps[i]];

					pc.type = (short)((int)(pc2[1]));
					flx[0].flexnum = (ushort)((int)pc2[2]);
					// The same ending-0 filter applies to null-stem records and is checked before
					// any lookup.
					if (flx[0].flexnum == 0)
					{
						pcobj.GetFlexNum(ref pc, flx[0]);
						pu[0].WordId = ((int)pc2[3]);
						WbHash.GetItem(kh, pu[0]);
						wf[ku].homonym = pu[0].homonym;
						wf[ku].Accent = pu[0].Nominal;
						wf[ku].OwnerCode = pu[0].OwnerCode;
						wf[ku].part = pu[0].part;
						wf[ku].typeacc = pu[0].typeacc;
						wf[ku].type = pu[0].typeinfl;
						wf[ku].WordId = pu[0].WordId;
						wf[ku].FlagValue = flx[0].FlagValue;
						wf[ku].Sign = flx[0].Sign;
						wf[ku].GrammarCode = flx[0].GrammarCode;
						wf[ku].flexnum = flx[0].flexnum;
						wf[ku].qty = pc.qty;
						ku++;
					}
				}
			}
			return ku;
		}

		///быстрый поиск по форме без подсчёта вариантов вершин
		///в случае неудачи возвразает 0, 
		/// в случае удачи возвращает ref вершины
		public int SearchWFormOne(WordForm wf)
		{
			char[] word = new char[255];
			char[] vern = new char[255];
			PackedFlex[] flx = new PackedFlex[100];
			int k;
			for (k = 0; k < 100; k++)
			{
				flx[k] = new PackedFlex();
			}
			wbpar[] pu = new wbpar[255];
			int l;
			for (l = 0; l < 255; l++)
			{
				pu[l] = new wbpar();
			}
			PartClassInfo pc;
			pc = new PartClassInfo();

			WbHash.CopyChars(ref word, wf.WordChars);
			WbHash.ToSmallLetters(word);

			WbHash.CopyChars(ref vern, word);
			string par = new string(word, 0, WbHash.wcslen(word));

			// u stays 0 when nothing matches, so a WordId of 0 cannot be told apart from failure.
			int u = 0;
			int kk;
			int len = WbHash.wcslen(word);
			int kp;
			int npz = len;
			if (this.WbNullIndex != null)
				npz--;
			for (int i = 0; i <= npz; i++)
			{
				word[len - i] = '\0';
				kk = WbHash.SearchItem(word, pu);
				for (int j = 0; j < kk; j++)
				{
					pc.type = pu[j].typeinfl;
					if ((pc.type == 0) && (i == 0))
					{
						u = pu[j].WordId;
						return u;
					}
					else
					{
						Array.Copy(vern, len - i, flx[0].flex, 0, i + 1);
						// Uses SearchFlexOrf rather than SearchFlex. The first stem with any
						// matching ending returns its WordId at once, so the winner depends on the
						// split order and the order SearchItem returns stems.
						kp = pcobj.SearchFlexOrf(ref pc, flx);
						for (int k1 = 0; k1 < kp; k1++)
						{
							u = pu[j].WordId;
							return u;
						}
					}
				}
			}
			if (this.WbNullIndex != null)
			{
				ArrayList[] pc1 = null;
				ArrayList pc2 = null;
				int[] ps = null;
				kk = WbNullIndex.searchParam(par, ref pc1, ref ps);
				for (int i = 0; i < kk; i++)
				{
					pc2 = pc1[ps[i]];
					// Returns the WordId of the first null-stem record in ps order.
					return ((int)pc2[3]);
				}
			}
			return u;
		}

		/// < summary >  	
		///подбор вариантов неправильно написанного слова		
		////возвращает варианты слова от первой позиции
		/// < /summary >
		public int SuggestionWForm(WordForm[] wf)
		{
			char[] word = new char[255];
			WbHash.CopyChars(ref word, wf[0].WordChars);
			int len = WbHash.wcslen(word);
			int kk = 0;
			// Retries the word with its first i characters dropped, i rising from 1: "xcat" is
			// retried as "cat". The first shortened word with any matches returns its count. A
			// one-letter word never enters the loop and gives 0.
			for (int i = 1; i < len; i++)
			{
				int k;
				//1 позиция лишняя
				for (k = 0; ((wf[0].WordChars[k] = word[k + i]) != 0); k++) ;
				kk = this.SearchWForm(wf);
				if (kk > 0)
					return kk;
			}
			return 0;
		}
		///покомпонентный разбор без частей речи WFORMS
		public int getFirstWForm(ref PartClassInfo pc, wbpar wb, PackedFlex flx)
		{
			int k;
			k = 0;
			// SearchFirst turns wb.WordId into slot k, and GetItem then refills wb with that
			// stem's data, so the caller's wb is overwritten.
			int l = UniHash.SearchFirst(wb.WordId, ref k);
			if (l > 0)
			{
				l = WbHash.GetItem(k, wb);
				if (l > 0)
				{
					pc.type = wb.typeinfl;
					// A type-0 stem has a single form with no ending, reported as an empty flex
					// and a count of 1.
					if (pc.type == 0)
					{
						flx.flex[0] = '\0';
						return 1;
					}
					l = pcobj.GetFirstFlex(ref pc, flx);
					return l;
				}
			}
			return 0;
		}

		public int getGramWForm(ref PartClassInfo pc, wbpar wb, PackedFlex[] flx)
		{
			int k;
			k = 0;
			int l = UniHash.SearchFirst(wb.WordId, ref k);
			if (l > 0)
			{
				l = WbHash.GetItem(k, wb);
				if (l > 0)
				{
					pc.type = wb.typeinfl;
					if (pc.type == 0)
					{
						flx[0].flex[0] = '\0';
						return 1;
					}
					// Same lookup as getFirstWForm, but GetFlexGram fills the flx array and its
					// count is returned; 0 means the WordId or its stem was not found.
					l = pcobj.GetFlexGram(ref pc, flx);
					return l;
				}
			}
			return 0;
		}

		public int getOrderWForm(ref PartClassInfo pc, wbpar wb, PackedFlex flx)
		{
			int k;
			k = 0;
			int l = UniHash.SearchFirst(wb.WordId, ref k);
			if (l > 0)
			{
				l = WbHash.GetItem(k, wb);
				if (l > 0)
				{
					pc.type = wb.typeinfl;
					if (pc.type == 0)
					{
						flx.flex[0] = '\0';
						return 1;
					}
					// flx.flexnum should already name the wanted ending, as SearchWForm sets it
					// before its own GetFlexNum call.
					l = pcobj.GetFlexNum(ref pc, flx);
					return l;
				}
			}
			return 0;
		}
	}
}
