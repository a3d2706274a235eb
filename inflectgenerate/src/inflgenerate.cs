/*
 * Builds HTML inflection tables for dictionary words from a morphology database and returns each
 * page as UTF-16 text. A createinflection overload first calls GetHead for a styled page head,
 * then inflPrepare for each word id. inflPrepare reads the word's part of speech and appends a
 * resource template, or plain paragraphs for words that do not inflect, and formInflection fills
 * the template's Field__N_ placeholders with accented forms grouped by grammar code before
 * cleanblk blanks the cells left over. setwordmark adds preposition prefixes and captures the rodv
 * form that inflPrepare later puts into the abbreviation comment. init must run first, because
 * every step uses the indexes it stores.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
namespace inflectgenerate
{
	public class inflgenerate
	{
		/// <summary>
		/// Morphology source; inflPrepare and formInflection read word entries and their forms
		/// through it.
		/// </summary>
		private mfdb.TMorph uamrph;
		/// <summary>
		/// Index of semantic comments per word id, read by getsemcomm; when it is null, comments
		/// come back empty.
		/// </summary>
		private mfdb.CDataIndex semcomm;
		/// <summary>
		/// Index of comments keyed by inflection type, read by getparcomm.
		/// </summary>
		private mfdb.CDataIndex pcomm;
		/// <summary>
		/// Index of ready-made transcriptions for abbreviations, read by getransabbr; inflPrepare
		/// declares a local string with the same name, so inside that method the name means the
		/// local.
		/// </summary>
		private mfdb.CDataIndex transabbr;
		/// <summary>
		/// Puts stress marks on word forms and produces transcriptions.
		/// </summary>
		private phonation.CUAccent uaccent;
		/// <summary>
		/// Folder of the prepared .htm pages that inflPrepare loads as they are.
		/// </summary>
		string appPath="";
		/// <summary>
		/// Folder of the style sheets that GetHead reads; it is built from the same root as
		/// appPath.
		/// </summary>
		string pathToCSS="";
		/// <summary>
		/// Vowel letters used by getfirstvocal and setwordmark to decide where the stress count
		/// starts and which preposition variant to use.
		/// </summary>
		private string ukrvocal="";
		public inflgenerate()
		{
			// Ukrainian vowels in both cases, plus ы, Ы, э and Э.
			ukrvocal="аеєиіїоуюяАЕЄИІЇОУЮЯыЫэЭ";

		}
		/// <summary>
		/// Has to be called before any createinflection method. The CSS folder is pathToStyle plus
		/// "CSS\\", so pathToStyle needs a trailing separator, otherwise the folder name is glued
		/// onto the last path segment.
		/// </summary>
		public void init(mfdb.TMorph md,phonation.CUAccent ad,	mfdb.CDataIndex scomm,mfdb.CDataIndex pcomm,
			mfdb.CDataIndex transabbr,
			string pathToStyle)
		{
			this.pcomm=pcomm;
			this.transabbr=transabbr;

			semcomm=scomm;
			uamrph=md;
			uaccent=ad;
			appPath=pathToStyle;
			pathToCSS=pathToStyle+"CSS\\";
		}
		/// <summary>
		/// Puts several words on one page: the head is written once, and each id in ns adds its own
		/// table. The table goes into a fresh item string, and only afterwards is it appended, so
		/// the Replace calls in inflPrepare never reach tables that were built earlier. ns has to
		/// contain boxed ints, or the foreach cast throws.
		/// </summary>
		public byte[] createinflection(string wrd,ArrayList ns,string fstyle,gldescript.gldesc.dic dicFlag)
		{
			string wblank="";
			string blank=wblank;
			string item=wblank;
			string rodv=wblank;

			this.GetHead(out blank,fstyle);

			foreach(int num in ns)
			{
				item=wblank;
				rodv=wblank;
				// rodv is reset for each id, so the abbreviation comment of one word never takes
				// the form captured for another.
				this.inflPrepare(wrd,ref item,ref rodv,num,this.uamrph,dicFlag);
						

				blank+=item;
			}
			blank+="</body></html>";

			UnicodeEncoding uniencoding = new UnicodeEncoding();
			byte[] resultb = uniencoding.GetBytes (blank);

		

			return resultb;

		}


		/// <summary>
		/// Reads the style file fstyle from the CSS folder in the system default encoding and
		/// places it inside an HTML comment within a style element. The head begins with a U+FEFF
		/// character to match the unicode charset declared in the meta tag. The body is opened here
		/// but not closed; the callers add the closing tags. A missing style file makes
		/// File.ReadAllText throw, and nothing here catches it.
		/// </summary>
		public void GetHead(out string blank,string fstyle)
		{
			

			string inText=File.ReadAllText(pathToCSS+fstyle,
				System.Text.Encoding.Default);
			inText="<style type=\"text/css\"><!--"+
				inText+"--></style>";
			
			blank="\uFEFF"+
				"<html><head>"+
				@"<title></title>"+
				"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=unicode\">";
			blank=blank+" "+inText+"</head><body>";
		}

		/// <summary>
		/// Makes a page for a single word id. Unlike the list overload, it passes the head string
		/// straight to inflPrepare, so the table is appended directly after the head.
		/// </summary>
		public byte[] createinflection(string wrd,int n,string fstyle,gldescript.gldesc.dic dicFlag)
		{
			string blank;
			string rodv="";
		
			this.GetHead(out blank,fstyle);
			this.inflPrepare(wrd,ref blank,ref rodv,n,this.uamrph,dicFlag);
			

			blank+="</body></html>";

			UnicodeEncoding uniencoding = new UnicodeEncoding();
			byte[] resultb = uniencoding.GetBytes (blank);
			return resultb;

		}

		/// <summary>
		/// Works like the single-id overload, but returns the page as a string and does not encode
		/// it.
		/// </summary>
		public string createinflection2(string wrd,int n,string fstyle,gldescript.gldesc.dic dicFlag)
		{
			string blank;
			string rodv="";
		
			this.GetHead(out blank,fstyle);
			this.inflPrepare(wrd,ref blank,ref rodv,n,this.uamrph,dicFlag);
			

			blank+="</body></html>";

			return blank;

		}
		/// <summary>
		/// Appends the page section for one word id to blank and returns its homonym number. When
		/// the dictionary is the transcription one and the language is Ukrainian, four special ids
		/// get a prepared page loaded as a whole file. Every other word either gets a template
		/// filled by formInflection, or is written as plain paragraphs when its part code is above
		/// P_MIN_NEIM.
		/// </summary>
		public byte inflPrepare(string wrd,ref string blank,
			ref string rodv,int ind,mfdb.TMorph mrph,
			gldescript.gldesc.dic dicFlag)
		{
			string tword="";
			mfdb.PartClassInfo cls=new mfdb.PartClassInfo();
			mfdb.wbpar wb=new mfdb.wbpar();
			mfdb.PackedFlex flx=new mfdb.PackedFlex();

			// Form 0 is requested first so that cls, wb and flx are filled before wb.part and
			// wb.WordId are read below; the code depends on this call filling the objects it is
			// given.
			wb.WordId=ind;flx.flexnum=0;
			uamrph.getOrderWForm(ref cls,wb,flx);

			string semcomm="";
			string parcomm="";
			
			string transabbr="";
			
			if(dicFlag==gldescript.gldesc.dic.TRANSCR_DIC &&
				mrph.WbHash.getLangID()==mfdb.TMorph.CLang.ANSI_UKR)
			{
				if(wb.WordId==mfdb.TMorph.U_ZVUK_FL || wb.WordId==mfdb.TMorph.U_VYHUK_FL ||wb.WordId==mfdb.TMorph.U_SPOLUCH_FL ||
					wb.WordId==mfdb.TMorph.U_PRYIMEN_FL)
				{
					string outw="";
					switch(wb.WordId)
					{
						case mfdb.TMorph.U_ZVUK_FL://51
							outw="51.htm";break;
						case mfdb.TMorph.U_VYHUK_FL://52
							outw="52.htm";break;
						case mfdb.TMorph.U_SPOLUCH_FL:;//54
							outw="54.htm";break;
						case mfdb.TMorph.U_PRYIMEN_FL://56
							outw="56.htm";break;
					}
					// If the prepared page cannot be read, the empty catch lets the word continue
					// to the normal template path instead of failing.
					try
					{
						blank=blank+File.ReadAllText(appPath+outw,
							System.Text.Encoding.Unicode);
						return wb.homonym;
					}
					catch
					{
					}

				}
			}

			// Each inflecting case adds its template, puts a part-of-speech label into [gram],
			// fills the forms, and then blanks the unfilled cells up to the count that belongs to
			// that template's frm_ constant. A part code with no case here adds nothing and leaves
			// tword empty.
			switch(wb.part)
			{
				case mfdb.TMorph.P_I_F:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник жіночого роду");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_F_L:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник жіночого роду, істота");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_M_L:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник чоловічого роду, істота");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_M:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник чоловічого роду");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_SER:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник середнього роду");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_MNOG_A:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","множинний іменник");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_M_F:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник чоловічого або жіночого роду, істота");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_M_SER_L:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник чоловічого або середнього роду, істота");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_F_SER_L:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник жіночого або середнього роду, істота");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_F_M_L:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник жіночого або чоловічого роду, істота");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_MNOG_A_FL:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","множинний іменник, істота");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_M_F_o:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник чоловічого або жіночого роду");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_F_M_o:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник жіночого або чоловічого роду");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_M_SER:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник чоловічого або середнього роду");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_F_SER:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник жіночого або середнього роду");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_SER_L:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","іменник середнього роду, істота");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_NAZV:
					blank=blank+Properties.Resources.IBlank;
					blank=blank.Replace("[gram]","власна назва");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_I_TIRE:
					blank=blank+Properties.Resources.IBlank;
					// Only this case strips the commented dash marker from the template, and it
					// leaves the label empty.
					blank=blank.Replace(@"<!-- -->-<!-- -->","");
					blank=blank.Replace("[gram]","");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_I);
					break;
				case mfdb.TMorph.P_M_F1:
					blank=blank+Properties.Resources.F1Blank;
					blank=blank.Replace("[gram]","прізвище");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_F);
					break;
				case mfdb.TMorph.P_M_F2:
					blank=blank+Properties.Resources.F2Blank;
					blank=blank.Replace("[gram]","прізвище");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_F);
					break;
				case mfdb.TMorph.P_M_F:
					blank=blank+Properties.Resources.FBlank;
					blank=blank.Replace("[gram]","прізвище");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_F);
					break;
				case mfdb.TMorph.P_P:
					blank=blank+Properties.Resources.PBlank;
					blank=blank.Replace("[gram]","прикметник");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_P);
					break;
				case mfdb.TMorph.P_P_MNOG:
					blank=blank+Properties.Resources.PBlank;
					blank=blank.Replace("[gram]","прикметник множинний");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_P);
					break;
				case mfdb.TMorph.P_P_ST:
					blank=blank+Properties.Resources.PBlank;
					blank=blank.Replace("[gram]","прикметник, вищий ступінь");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_P);
					break;
				case mfdb.TMorph.P_P_NAI_ST:
					blank=blank+Properties.Resources.PBlank;
					blank=blank.Replace("[gram]","прикметник, найвищий ступінь");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_P);
					break;
				case mfdb.TMorph.P_P_PRIS:
					blank=blank+Properties.Resources.PBlank;
					blank=blank.Replace("[gram]","прикметник з прислівником");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_P);
					break;
				case mfdb.TMorph.P_Z:
					blank=blank+Properties.Resources.ZBlank;
					blank=blank.Replace("[gram]","займенник");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_Z);
					break;
				case mfdb.TMorph.P_Z_P:
					blank=blank+Properties.Resources.ZPBlank;
					blank=blank.Replace("[gram]","займенник");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_P);
					break;
				case mfdb.TMorph.P_D_N:
					blank=blank+Properties.Resources.VNBlank;
					blank=blank.Replace("[gram]","дієслово недоконаного виду");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_D);
					break;
				case mfdb.TMorph.P_D_P:
					blank=blank+Properties.Resources.DBlank;
					blank=blank.Replace("[gram]","дієприкметник");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_P);
					break;
				case mfdb.TMorph.P_D_P_PRIS:
					blank=blank+Properties.Resources.DBlank;
					blank=blank.Replace("[gram]","дієприкметник з прислівником");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_P);
					break;
				case mfdb.TMorph.P_D_S:
					blank=blank+Properties.Resources.VDBlank;
					blank=blank.Replace("[gram]","дієслово доконаного виду");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_D_S);
					break;
				case mfdb.TMorph.P_K_KIL:
					blank=blank+Properties.Resources.CKBlank;
					blank=blank.Replace("[gram]","числівник кількісний");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_Z);
					break;
				case mfdb.TMorph.P_K_POR:
					blank=blank+Properties.Resources.CPBlank;
					blank=blank.Replace("[gram]","числівник порядковий");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_C);
					break;
				case mfdb.TMorph.P_K_TYPE1:
					blank=blank+Properties.Resources.C1Blank;
					blank=blank.Replace("[gram]","числівник");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_P);
					break;
				case mfdb.TMorph.P_K_TYPE2:
					blank=blank+Properties.Resources.C2Blank;
					blank=blank.Replace("[gram]","числівник типу \"два\"");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_C);
					break;
				case mfdb.TMorph.P_D_NS:
					blank=blank+Properties.Resources.VNDBlank;
					blank=blank.Replace("[gram]","дієслово недоконаного і доконаного виду");
					this.formInflection(ref blank,ref rodv,ind,dicFlag);
					cleanblk(ref blank,mfdb.TMorph.frm_D);
					break;

//Неизменяемые в другие части 
				case mfdb.TMorph.P_PRISL:
					tword="прислівник";break;
				case mfdb.TMorph.P_VYHUK:
					tword="вигук";break;
				case mfdb.TMorph.P_SPOLUCH:
					tword="сполучник";break;
				case mfdb.TMorph.P_CHASTKA:
					tword="частка";break;
				case mfdb.TMorph.P_PRYIMEN:
					tword="прийменник";break;
				case mfdb.TMorph.P_PRYIMEN_PRYSUD:
					tword="присудкове слово";break;
				case mfdb.TMorph.P_VSTAVNE:
					tword="вставне слово";break;
				case mfdb.TMorph.P_NEZMINNE:
					tword="незмінне слово ";break;
				case mfdb.TMorph.P_ABBR:
					tword="абревіатура";break;
				case mfdb.TMorph.P_SPOLUKA:
					tword="сполука";break;
				case mfdb.TMorph.P_D_P_S:
					tword="дієприслівник";break;
				case mfdb.TMorph.P_ZAIM_CHASTKA:
					tword="займенник з часткою";break;
				case mfdb.TMorph.P_SPOLUCH_CHASTKA:
					tword="сполучник і частка";break;
				case mfdb.TMorph.P_PRYSLIV_CHASTKA:
					tword="прислівник і частка";break;
				case mfdb.TMorph.P_K_PRYIMEN:
					tword="числівник з прийменником";break;
				case mfdb.TMorph.P_I_PRYIMEN:
					tword="іменник з прийменником";break;
				case mfdb.TMorph.P_PRYSLIV_CHASTKY:
					tword="прислівник з частками";break;
				case mfdb.TMorph.P_ZAIM_PRYIMEN:
					tword="займенник з прийменником";break;
				case mfdb.TMorph.P_D_P_S_CHASTKA:
					tword="дієприслівник з часткою";break;
				case mfdb.TMorph.P_PRYSLIV_ZAIM:
					tword="прислівник з займенником";break;
				case mfdb.TMorph.P_SPOLUCH_ZAIM:
					tword="сполучник з займенником";break;
				case mfdb.TMorph.P_SPOLUCH_ZAIM_PARTYC:
					tword="сполучник з займенником і часткою";break;
				case mfdb.TMorph.P_PRYSLIV_ECV:
					tword="прислівниковий еквівалент слова";break;
				case mfdb.TMorph.P_SPOLUCH_ECV:
					tword="сполучниковий  еквівалент слова";break;
							

			}
			string transcr="";
			// getsemcomm also returns the parameter comment and the abbreviation text through its
			// out arguments. In all three texts a double quote becomes U+0301, the combining acute
			// accent, so it shows as a stress mark over the letter before it.
			semcomm=getsemcomm(ind,out parcomm,out transabbr).
				Replace(@"""","\u0301");
			parcomm=parcomm.Replace(@"""","\u0301");

			transabbr=transabbr.Replace(@"""","\u0301");

			if(transabbr!="")
			{
				// A $ in the abbreviation text is replaced by the form that setwordmark captured
				// into rodv. Words that skip formInflection get the rodv the caller passed in,
				// which is empty in every caller in this file.
				transabbr=transabbr.Replace("$",rodv)+"<br>";
			}
			
			// Only templates contain the [(sem comment)] slot; words without inflection show their
			// comment in the paragraphs written further down.
			if(wb.part<=mfdb.TMorph.P_MIN_NEIM)
				blank=blank.Replace("[(sem comment)]",semcomm+"<hr>");

			// This comment is looked up by inflection type, not by word id.
			transcr=this.getparcomm(wb.typeinfl).Replace(@"""","\u0301");
			if(transcr!="")
			{
				transcr=transcr+"<br>";
			}

			// The comment slot of the template is filled only when the word has an inflection type
			// above zero; otherwise the *[text] marker stays in the page.
			if(wb.typeinfl>0)
			{
				blank=blank.Replace("*[text]",transabbr+transcr+parcomm);
			}
			
			string tword2=wrd;
			// The headword is accented with the grammar code of form 0 and a homonym counter of 0,
			// and the Nominal value comes from the entry.
			uaccent.putAccent(ref tword2,wb.WordId,flx.GrammarCode,0,wb.part,
				wb.typeacc,wb.Nominal);
			if(dicFlag==gldescript.gldesc.dic.TRANSCR_DIC)
			{
				string trans="";
				// For abbreviations a stored transcription comes first; TranscrUni is used only
				// when nothing is stored.
				if(wb.part==mfdb.TMorph.P_ABBR)
					trans=this.getransabbr(wb.WordId);
				if(trans=="")
					trans=uaccent.TranscrUni(tword2,wb.WordId);

				tword2=trans;
			}

			// Homonyms are numbered after a space, so homonym 2 of a word shows as the word
			// followed by " 2".
			if(wb.homonym!=0)
				tword2=tword2+" "+wb.homonym.ToString();
			if(wb.part<=mfdb.TMorph.P_MIN_NEIM)
				blank=blank.Replace("[WORD]",tword2);
			// Words that do not inflect get a headword line with the part-of-speech label from
			// tword, the comment in italics, a fixed note that the word is unchangeable, and the
			// combined comments, all appended after whatever blank already held.
			if(wb.part>mfdb.TMorph.P_MIN_NEIM)
			{
				blank=blank+"<p class=\"word_style\" >";
				blank=blank+tword2;
				blank=blank+"<span class=\"gram_style\">";
				blank=blank+" - ";
				blank=blank+tword;
				blank=blank+"</span>";
				blank=blank+@"</p>";
				blank=blank+"<p class=\"td_inner_center_style\">";
				blank=blank+"<i>"+semcomm+"</i>";
				blank=blank+@"</p><hr>";
				blank=blank+"<p class=\"td_inner_center_style\">";
				blank=blank+"незмінювана словникова одиниця";
				blank=blank+@"</p>";
				blank=blank+"<p class=\"comm_end_style\">";
				blank=blank+transabbr+transcr+parcomm;
				blank=blank+@"</p>";

			}

			return wb.homonym;


		}
		/// <summary>
		/// Puts the forms of word indx into the template in blank. Consecutive forms that share a
		/// grammar code are joined with ", " and written to the placeholder Field__code_. For
		/// example, forms a and b with code 1 followed by c with code 2 give "a, b" in Field__1_
		/// and "c" in Field__2_. Placeholders are replaced in the whole of blank.
		/// </summary>
		public void formInflection(ref string blank,ref string rodv,int indx,
			gldescript.gldesc.dic	dicFlag)
		{
			mfdb.PartClassInfo cls=new mfdb.PartClassInfo();
			mfdb.wbpar wb=new mfdb.wbpar();
			mfdb.PackedFlex flx=new mfdb.PackedFlex();
			wb.WordId=indx;
			byte homonym=0;
			int numcommon=0;
			// 0x7fff works as a "no previous code" marker; for the first form it makes the code
			// comparisons fail, so no comma join happens at k=0.
			ushort pregr=0x7fff;
			string word="";
			string tablename="";
			string wordall="";
			uamrph.getOrderWForm(ref cls,wb,flx);
			// When the entry stores no stress position, one is derived from form 0: base plus
			// ending, the index of the first vowel plus one. For a form whose first vowel is at
			// index 2 this gives numcommon 3.
			if(wb.Nominal==0)
			{
				// The character arrays are cut to the length returned by WbHash.wcslen, so only
				// the part before that length is used.
				word=new String(wb.wbase,0,uamrph.WbHash.wcslen(wb.wbase));
				string tflx=new String(flx.flex,0,uamrph.WbHash.wcslen(flx.flex));

				word=word+tflx;

				numcommon=this.getfirstvocal(word)+1;
			}
			else
			{
				numcommon=wb.Nominal;
			}

			for(int k=0;k<cls.qty;k++)
			{
				flx.flexnum=(ushort)k;
				uamrph.getOrderWForm(ref cls,wb,flx);
				// The homonym counter counts how many earlier forms in the current run share this
				// grammar code: 0, 1, 2 and so on. It is reset when the code changes, and it is
				// updated before the irregular check, so forms that are skipped still affect it.
				if(pregr==flx.GrammarCode)
				{
					homonym++;
				}
				else
				{
					homonym=0;
				}
				// Forms with the flx_irareg bit set are skipped completely. They change neither
				// pregr nor wordall, so the run they were in carries on.
				if((flx.Sign & mfdb.TMorph.flx_irareg) <=0)
				{
					word=new String(wb.wbase,0,uamrph.WbHash.wcslen(wb.wbase));
					string tflx=new String(flx.flex,0,uamrph.WbHash.wcslen(flx.flex));

					word=word+tflx;

					uaccent.putAccent(ref word,0,flx.GrammarCode,homonym,wb.part,
						wb.typeacc,numcommon);

					if(uamrph.WbHash.fhead.lang_id==mfdb.TMorph.CLang.ANSI_UKR)
					{
						string gram="";
						// setwordmark receives the run built so far, but only while the code has
						// not changed, so it can tell whether a preposition has already been
						// placed in that run.
						if(pregr==flx.GrammarCode)
							gram=wordall;
						word=this.setwordmark(word,gram,ref rodv,wb,flx);

					}
					if(dicFlag==gldescript.gldesc.dic.TRANSCR_DIC)
					{
						string stword2=uaccent.TranscrUni(word,wb.WordId);
						word=stword2;
					}
					
					if(wordall.Length!=0 && pregr==flx.GrammarCode)
					{
						wordall=wordall+", ";
						wordall=wordall+word;

					}
					else
					{
						// The code has changed, so the finished run is written to its placeholder
						// before the new run begins. The trailing underscore in the name means
						// that Field__1_ cannot match inside Field__10_.
						if(pregr!=flx.GrammarCode && k!=0)
						{
							tablename="Field__"+pregr.ToString()+"_";
							blank=blank.Replace(tablename,wordall);
							wordall="";
							
						}
						wordall=word;
						pregr=flx.GrammarCode;
					}



				}
			}
			// The last run is never flushed inside the loop, so it is written here. When there are
			// no forms at all, this replaces Field__32767_ with an empty string.
			tablename="Field__"+pregr.ToString()+"_";
			blank=blank.Replace(tablename,wordall);

		}

		/// <summary>
		/// Returns the smallest index at which any character of ukrvocal appears in s, or 0 when
		/// there is none. A word starting with a vowel and a word with no vowel therefore both give
		/// 0.
		/// </summary>
		private  int getfirstvocal(string s)
		{

			int q, first=-1;
			for(int i=0;i<this.ukrvocal.Length;i++)
			{
				q=s.IndexOf(ukrvocal[i]);
				if(q>=0 && (first<0 || q<first))
					first=q;
			}
			return first<0 ? 0 : first;
		}

		/// <summary>
		/// Adds context words to a form that is already accented and returns it. word2 is the run
		/// of forms with the same grammar code; when it already contains a preposition, no second
		/// one is added. Also stores the form with grammar code frm_I_R into rodv, and the last
		/// such form wins.
		/// </summary>
		private string setwordmark(string word,string word2,
			ref string rodv,mfdb.wbpar wb,mfdb.PackedFlex flx)
		{
			// For the five listed ids the part-specific prepositions are skipped, but the flag
			// prefixes below still apply.
			if(!(wb.WordId == 1768209 || wb.WordId == 182675 || wb.WordId ==  179547 ||
				wb.WordId == 9549 || wb.WordId == 59788 ))
			{
			switch(wb.part)
			{
				case mfdb.TMorph.P_I_F:
				case mfdb.TMorph.P_I_F_L:
				case mfdb.TMorph.P_I_M_L:
				case mfdb.TMorph.P_I_M:
				case mfdb.TMorph.P_I_SER:
				case mfdb.TMorph.P_I_MNOG_A:
				case mfdb.TMorph.P_I_M_F:
				case mfdb.TMorph.P_I_M_SER_L:
				case mfdb.TMorph.P_I_F_SER_L:
				case mfdb.TMorph.P_I_F_M_L:
				case mfdb.TMorph.P_I_MNOG_A_FL:
				case mfdb.TMorph.P_I_M_F_o:
				case mfdb.TMorph.P_I_F_M_o:
				case mfdb.TMorph.P_I_M_SER:
				case mfdb.TMorph.P_I_F_SER:
				case mfdb.TMorph.P_I_SER_L:
				case mfdb.TMorph.P_I_NAZV:
				case mfdb.TMorph.P_I_TIRE:
					if((flx.GrammarCode==mfdb.TMorph.frm_I_M || flx.GrammarCode==mfdb.TMorph.frm_I_SER) 
						&& 
						!(word2.Contains("на/в") || word2.Contains("на/у") ||
						word2.Contains(@" на ") || word2.Contains(@" в ") || 
						word2.Contains(@" у ")))
					{
						// The "на/у " variant is chosen when the first character is not a vowel
						// from ukrvocal, or is one of Є, Ї, Ю, Я in either case; any other vowel
						// at the start gives "на/в ".
						if(!this.ukrvocal.Contains(word[0].ToString()) 
							|| word[0]=='Є'||word[0]=='є' 
							|| word[0]=='Ї' ||word[0]=='ї'
							|| word[0]=='Ю' ||word[0]=='ю'
							|| word[0]=='Я' || word[0]=='я')
						{
							word="на/у "+word;
						}
						else
						{
							word="на/в "+word;
						}
						
					}
				
					break;
				case mfdb.TMorph.P_P:
				case mfdb.TMorph.P_K_KIL:
				case mfdb.TMorph.P_K_POR:
				case mfdb.TMorph.P_P_MNOG:
				case mfdb.TMorph.P_P_ST:
				case mfdb.TMorph.P_P_NAI_ST:
				case mfdb.TMorph.P_P_PRIS:
				case mfdb.TMorph.P_Z:
				case mfdb.TMorph.P_Z_P:
				case mfdb.TMorph.P_K_TYPE1:
				case mfdb.TMorph.P_K_TYPE2:
				case mfdb.TMorph.P_D_P:
				case mfdb.TMorph.P_D_P_PRIS:
				case 61:
				case 62:
				case 63:
				// Adjective-like parts get the same на/у or на/в marking, but only for the grammar
				// codes listed here.
				if((!(word2.Contains("на/в") || word2.Contains("на/у") ||
						word2.Contains(@" на ") || word2.Contains(@" в ") || 
						word2.Contains(@" у "))) && (flx.GrammarCode == mfdb.TMorph.frm_P || flx.GrammarCode == mfdb.TMorph.frm_K_KIL 
						|| flx.GrammarCode == mfdb.TMorph.frm_K_POR ||
						flx.GrammarCode == mfdb.TMorph.frm_P_MNOG))
				{
				
					if(!this.ukrvocal.Contains(word[0].ToString()) 
						|| word[0]=='Є'||word[0]=='є' 
						|| word[0]=='Ї' ||word[0]=='ї'
						|| word[0]=='Ю' ||word[0]=='ю'
						|| word[0]=='Я' || word[0]=='я')
					{
						word="на/у "+word;
					}
					else
					{
						word="на/в "+word;
					}
				}
				break;
				case(mfdb.TMorph.P_M_F1):
				case(mfdb.TMorph.P_M_F2):
				case(mfdb.TMorph.P_M_F):
					// Surnames get "при " for the grammar codes listed, unless their run already
					// contains "при ".
					if(!(word2.Contains("при ")) && (flx.GrammarCode == mfdb.TMorph.frm_I_M || 
						flx.GrammarCode == mfdb.TMorph.frm_I_SER ||flx.GrammarCode == 20 || 
						flx.GrammarCode == mfdb.TMorph.frm_F_M_D))
					{
						word="при "+word;
					}
					break;
			}
			}
			// These flag prefixes are added one after another, each in front of the previous one.
			// With flx_jak_1 and flx_jak_3 both set, the form reads "до по " followed by the word.
			if((flx.Sign & mfdb.TMorph.flx_jak_1 )>0)
			{
				word="по "+word;
			}
			if((flx.Sign & mfdb.TMorph.flx_jak_2)>0)
			{
				word="на "+word;
			}
			if((flx.Sign & mfdb.TMorph.flx_jak_3)>0)
			{
				word="до "+word;
			}
			if((flx.Sign & mfdb.TMorph.flx_jak_4)>0)
			{
				if(!this.ukrvocal.Contains(word[0].ToString()) 
					|| word[0]=='Є'||word[0]=='є' 
					|| word[0]=='Ї' ||word[0]=='ї'
					|| word[0]=='Ю' ||word[0]=='ю'
					|| word[0]=='Я' || word[0]=='я')
				{
					word="у "+word;
				}
				else
				{
					word="в "+word;
				}
			}
			// flx_spor adds an asterisk after the form, and it is added after all prefixes.
			if((flx.Sign & mfdb.TMorph.flx_spor )>0)
			{
				word=word+"*";
			}

			if(flx.GrammarCode==mfdb.TMorph.frm_I_R)
				rodv=word;

			return word;
		}

		/// <summary>
		/// Replaces every placeholder from Field__n_ down to Field__1_ with a non-breaking space,
		/// so cells that got no form stay empty but keep their layout. n must be at least the
		/// highest placeholder number in the template, and when n is 0 or negative nothing is
		/// replaced.
		/// </summary>
		public void cleanblk(ref string blank,int n)
		{
			string tablename;
			for(int i=n; i>=1;i--)
			{
				tablename="Field__"+i.ToString()+"_";
				blank=blank.Replace(tablename,"&nbsp;");
			}
		}


		/// <summary>
		/// Returns the semantic comment for word id uni and sets f6 and f7 from the same record.
		/// The first non-null record in the result list is used, with field 1 as the comment and
		/// fields 2 and 3 as the outputs. Each char array is turned into a string without its last
		/// element, so a 5-element array gives 4 characters.
		/// </summary>
		public string getsemcomm(int uni,out string f6,out string f7)
		{
			f6="";
			f7="";
			if(this.semcomm==null) return "";

			ArrayList[] indexlist=null;
			int[] li=null;
			ArrayList flist;
			// searchParam returns the number of matches and fills indexlist with records and li
			// with the positions of those records in indexlist.
			int count=this.semcomm.searchParam(uni,ref indexlist,ref li);
			if(count==0) return "";
			int i;
			for(i=0;i<count;i++)
			{
				flist=indexlist[li[i]];
				if(flist!=null)
				{
					f6=new string((char[])flist[2],0,((char[])flist[2]).Length -1);
					f7=new string((char[])flist[3],0,((char[])flist[3]).Length -1);

					return new string((char[])flist[1],0,((char[])flist[1]).Length -1);
				}
			}
			return "";
		}

		/// <summary>
		/// Reads the pcomm index the same way getsemcomm reads its index, but the key is passed as
		/// a short and only field 1 is returned.
		/// </summary>
		public string getparcomm(int uni)
		{
			if(this.pcomm==null) return "";

			ArrayList[] indexlist=null;
			int[] li=null;
			ArrayList flist;
			int count=this.pcomm.searchParam((short)uni,ref indexlist,ref li);
			if(count==0) return "";
			int i;
			for(i=0;i<count;i++)
			{
				flist=indexlist[li[i]];
				if(flist!=null)
				{
					return new string((char[])flist[1],0,((char[])flist[1]).Length -1);
				}
			}
			return "";
		}

		/// <summary>
		/// Returns field 1 of the first abbreviation-transcription record for word id uni, or an
		/// empty string when the index is null or has no match.
		/// </summary>
		public string getransabbr(int uni)
		{
			if(this.transabbr==null) return "";

			ArrayList[] indexlist=null;
			int[] li=null;
			ArrayList flist;
			int count=this.transabbr.searchParam(uni,ref indexlist,ref li);
			if(count==0) return "";
			int i;
			for(i=0;i<count;i++)
			{
				flist=indexlist[li[i]];
				if(flist!=null)
				{
					return new string((char[])flist[1],0,((char[])flist[1]).Length -1);
				}
			}
			return "";
		}
	}
}
