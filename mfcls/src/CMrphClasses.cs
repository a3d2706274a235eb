/*
 * Looks a word up through the shared TMorph, asks the overridable GetClass for a code per matching
 * word form, and joins the codes as two-character pairs, dropping repeats and sorting them; "?"
 * comes back when nothing matched.
 */
using System;
using mfdb;

namespace mfcls
{
	public class CMrphClasses
	{
		protected int lang_id;
		protected TMorph mrph;

		public CMrphClasses(int lang, TMorph mptr)
		{
			lang_id = lang; mrph = mptr;
		}

		public virtual string GetClasses(string word)
		{
			string cls = "";
			int num = 0;
			WordForm[] wr = new WordForm[255];
			int i;
			for (i = 0; i < 255; i++) wr[i] = new WordForm();
			PartClassInfo item = new PartClassInfo();
			PackedFlex flex = new PackedFlex();
			wbpar wb = new wbpar();

			mrph.WbHash.CopyChars(ref wr[0].WordChars, word);
			num = mrph.SearchWForm(wr);
			if (num > 0)
			{
				for (i = 0; i < num; i++)
				{
					wb.WordId = wr[i].WordId;
					flex.flexnum = wr[i].flexnum;
					mrph.getOrderWForm(ref item, wb, flex);
					cls += GetClass(wb.part, flex.GrammarCode, wb.OwnerCode);
				}
			}
			if (cls == "") cls = "?";

			// Walks pairs from the end and drops any pair already present at an earlier even
			// offset, e.g. "VAAAVA" becomes "VAAA"; a lone "?" skips the loop.
			for (i = cls.Length; i >= 4; i -= 2)
			{
				string subcls = cls.Substring(i - 2, 2);
				int pos = cls.IndexOf(subcls);
				while (pos >= 0 && pos % 2 != 0) pos = cls.IndexOf(subcls, pos + 1);
				if (pos != i - 2)
					cls = cls.Remove(i - 2, 2);
			}
			MrphSort(ref cls);

			return cls;
		}

		/// <summary>
		/// Bubble-sorts the pairs with string.CompareTo, e.g. "VAAA" becomes "AAVA".
		/// </summary>
		private void MrphSort(ref string cls)
		{
			for (int i = 0; i < cls.Length; i += 2)
			{
				for (int j = 0; j < cls.Length - 2; j += 2) {
					if (cls.Substring(j, 2).CompareTo(cls.Substring(j + 2, 2)) > 0)
						cls = cls.Insert(j, cls.Substring(j + 2, 2)).Remove(j + 4, 2);
				}
			}
		}

		/// <summary>
		/// Returns no code, so each form adds nothing unless a subclass overrides this.
		/// </summary>
		public virtual string GetClass(byte part, ushort flex, byte inf)
		{
			return "";
		}

	};
	
}
