/*
 * Builds a small morphological dictionary in memory and writes it through DictWriter as binary
 * files under the mrph, accent, syn, ant and fras subfolders of a given directory. Write first
 * groups stems into hash buckets, then writes a WordId index that points at those buckets, one
 * ending table per inflection type, the null-stem table, the sorted word list, and the comment and
 * accent tables. It then calls WriteDictionaries for the synonym, antonym and phraseology data.
 * Every sorted list orders words by DictWriter.SortKey of the lemma with ordinal comparison, so
 * Register and the main word list agree. Binary records are built with Bytes, which writes chars
 * as UTF-16.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using mfdb;

/// <summary>
/// The content of the shipped sample dictionary (dictionary/), written through DictWriter.
/// </summary>
public static class SampleDictionary
{
	/// <summary>
	/// One dictionary entry. Each Forms entry splits at colons into an ending, a grammeme and an
	/// optional sign, which Ending, Gram and Sign read.
	/// </summary>
	public class Word
	{
		/// <summary>
		/// An empty Stem puts the word's forms into the null-stem table, and Type 0 means no ending
		/// table is written for the word. Id, Type, Part, Accent and Nominal are copied straight
		/// into the stem record.
		/// </summary>
		public int Id, Type, Nominal; public string Stem; public byte Part; public short Accent;
		public string[] Forms; // ending:grammeme[:sign], in paradigm order (flexnum = index)
	}

	/// <summary>
	/// These are the bucket counts for the stem file, the WordId index and every DictWriter.Table
	/// call. The WordId index stores stem bucket numbers, so changing WbHashSize changes the
	/// contents of both uawbs.hdb and uawuni.hdb.
	/// </summary>
	public const int WbHashSize = 7, UniHashSize = 5, TableHashSize = 5;

	public static readonly Word[] Words =
	{
		new Word { Id = 1001, Stem = "хат", Part = TMorph.P_I_F, Type = 1, Nominal = 2,
			Forms = new[] { "а:1", "и:2", "і:3", "у:4", "ою:5", "і:6", "о:7", "и:8", ":9", "ам:10", "и:11", "ами:12", "ах:13", "и:14" } },
		new Word { Id = 1002, Stem = "дуб", Part = TMorph.P_I_M, Type = 2, Accent = 1, Nominal = 2,
			Forms = new[] { ":1", "а:2", "у:3", "ові:3", ":4", "ом:5", "і:6", "ові:6", "е:7", "и:8", "ів:9", "ам:10", "и:11", "ами:12", "ах:13", "и:14" } },
		new Word { Id = 1003, Stem = "міст", Part = TMorph.P_I_SER, Type = 3, Accent = 2, Nominal = 2,
			Forms = new[] { "о:1", "а:2", "у:3", "о:4", "ом:5", "і:6", "о:7", "а:8", ":9", "ам:10", "а:11", "ами:12", "ах:13", "а:14" } },
		new Word { Id = 1004, Stem = "нов", Part = TMorph.P_P, Type = 4, Nominal = 4,
			Forms = new[] { "ий:1", "ого:2", "ому:3", "ий:4", "ого:4", "им:5", "ому:6", "ім:6:2",
				"а:7", "ої:8", "ій:9", "у:10", "ою:11", "ій:12",
				"е:13", "ого:14", "ому:15", "е:16", "им:17", "ому:18", "ім:18:2",
				"і:19", "их:20", "им:21", "і:22", "их:22", "ими:23", "их:24" } },
		new Word { Id = 1005, Stem = "чит", Part = TMorph.P_D_N, Type = 5, Nominal = 4,
			Forms = new[] { "ати:1", "аю:2", "аєш:3", "ає:4", "аємо:5", "аєте:6", "ають:7", "ав:8", "ала:9", "ало:10", "али:11",
				"ай:12", "аймо:13", "айте:14", "аючи:15", "авши:16" } },
		new Word { Id = 1006, Stem = "завжди", Part = TMorph.P_PRISL, Nominal = 6, Forms = new string[0] },
		new Word { Id = 1007, Stem = "ВНЗ", Part = TMorph.P_ABBR, Forms = new string[0] },
		// found only through the null-stem index
		new Word { Id = 1008, Stem = "", Part = TMorph.P_Z, Type = 6, Accent = 3, Nominal = 4,
			Forms = new[] { "я:1", "мене:2", "мені:3", "мене:4", "мною:5", "мені:6" } },
	};

	/// <summary>
	/// For "ім:6:2", Ending gives "ім", Gram gives 6 and Sign gives 2. For "а:1" there is no third
	/// part, so Sign gives 0. An entry like ":9" yields an empty ending.
	/// </summary>
	static string Ending(string f) { return f.Split(':')[0]; }
	static ushort Gram(string f) { return ushort.Parse(f.Split(':')[1]); }
	static byte Sign(string f) { var p = f.Split(':'); return p.Length > 2 ? byte.Parse(p[2]) : (byte)0; }

	/// <summary>
	/// The stem plus the ending of form 0: "хат" + "а" gives "хата". Words with no forms use the
	/// bare stem, and the empty-stem word gives "я".
	/// </summary>
	public static string Lemma(Word w) { return w.Stem + (w.Forms.Length > 0 ? Ending(w.Forms[0]) : ""); }

	public static void Write(string dir)
	{
		string mrph = Path.Combine(dir, "mrph"), acc = Path.Combine(dir, "accent");
		Directory.CreateDirectory(mrph); Directory.CreateDirectory(acc);

		// stems: zero-terminated stem, WordId, typeinfl, part, typeacc, Nominal, OwnerCode, homonym
		var stems = Enumerable.Range(0, WbHashSize).Select(i => new List<Word>()).ToArray();
		// The bucket is chosen from the lowercased stem, so "ВНЗ" is placed by "внз". The WordId
		// index below computes the same key.
		foreach (Word w in Words) stems[DictWriter.TextBucket(w.Stem.ToLowerInvariant(), WbHashSize)].Add(w);
		// Every bucket yields a pair of record count and bytes, in bucket order, so an empty
		// bucket still appears with count 0 and no bytes.
		File.WriteAllBytes(Path.Combine(mrph, "uawbs.hdb"), DictWriter.HashFile(DictWriter.MorphSign, null, 0,
			stems.Select(b => new KeyValuePair<int, byte[]>(b.Count, Bytes(bw => {
				foreach (Word w in b)
				{
					// Each record holds the stem chars plus a zero terminator, then int Id, short
					// Type, byte Part, short Accent, int Nominal and two zero bytes. The stem
					// makes records variable in length.
					bw.Write((w.Stem + "\0").ToCharArray()); bw.Write(w.Id); bw.Write((short)w.Type); bw.Write(w.Part);
					bw.Write(w.Accent); bw.Write(w.Nominal); bw.Write((byte)0); bw.Write((byte)0);
				}
			}))).ToList()));

		// WordId index: pairs of WordId and the stem's bucket
		var uni = Enumerable.Range(0, UniHashSize).Select(i => new List<int>()).ToArray();
		// Each bucket is a flat list of Id, stem-bucket pairs keyed by IntBucket of the Id. The
		// empty stem of 1008 is bucketed like any other text.
		foreach (Word w in Words)
			uni[DictWriter.IntBucket(w.Id, UniHashSize)].AddRange(new[] { w.Id, DictWriter.TextBucket(w.Stem.ToLowerInvariant(), WbHashSize) });
		// The count handed on is half the list length because every entry takes two ints.
		File.WriteAllBytes(Path.Combine(mrph, "uawuni.hdb"), DictWriter.HashFile(DictWriter.MorphSign, null, 0,
			uni.Select(b => new KeyValuePair<int, byte[]>(b.Count / 2, DictWriter.Ints(b))).ToList()));

		// ending tables, one per inflection type: part, qty, qty+2 offsets, sorted endings, records
		var types = Words.Where(w => w.Type > 0).OrderBy(w => w.Type).ToList();
		// Only words with Type above 0 get a table, ordered by Type (1 to 6 here), so the adverb
		// and the abbreviation have none. The count for each table is its number of forms.
		File.WriteAllBytes(Path.Combine(mrph, "uaptyp.rdb"), DictWriter.HashFile(DictWriter.MorphSign, null, 0,
			types.Select(w => new KeyValuePair<int, byte[]>(w.Forms.Length, Bytes(bw => {
				// Endings are sorted by SortKey, but each record keeps its paradigm index i, so
				// the table order and the flexnum differ.
				var order = Enumerable.Range(0, w.Forms.Length).OrderBy(i => DictWriter.SortKey(Ending(w.Forms[i])), StringComparer.Ordinal).ToList();
				bw.Write(w.Part); bw.Write((ushort)order.Count);
				int at = 0;
				// Offsets count chars from the start of the ending block, and each ending takes
				// its length plus one for the terminator. An empty ending moves at by 1, and "ою"
				// moves it by 3.
				foreach (int i in order) { bw.Write((ushort)at); at += Ending(w.Forms[i]).Length + 1; }
				// After the qty offsets come two more ushorts, making the qty+2. The first is the
				// sorted position of paradigm form 0, the lemma ending, and the second is the
				// total char length of the block.
				bw.Write((ushort)order.IndexOf(0)); bw.Write((ushort)at);
				foreach (int i in order) bw.Write((Ending(w.Forms[i]) + "\0").ToCharArray());
				// Each record is a ushort paradigm index, a ushort grammeme, an int 0 and a byte
				// sign, in the same sorted order as the endings.
				foreach (int i in order) { bw.Write((ushort)i); bw.Write(Gram(w.Forms[i])); bw.Write(0); bw.Write(Sign(w.Forms[i])); }
			}))).ToList()));

		// null-stem forms: whole form, type, ending number, WordId
		DictWriter.Table(Path.Combine(mrph, "uawbnull"), new byte[] { 10, 5, 5, 5 }, 0, TableHashSize,
			Words.Where(w => w.Stem == "").SelectMany(w => w.Forms.Select((f, i) => new object[] { Ending(f), w.Type, i, w.Id })));

		// main word list in the order COrderList.Search compares lemmas
		DictWriter.OrderList(Path.Combine(mrph, "wlist.lst"),
			Words.OrderBy(w => DictWriter.SortKey(Lemma(w)), StringComparer.Ordinal).Select(w => w.Id).ToList());

		// comments: semantic (with paradigm note and abbreviation template), by paradigm type, abbreviation transcription
		DictWriter.Table(Path.Combine(mrph, "wscomm"), new byte[] { 5, 10, 10, 10 }, 0, TableHashSize, new[] {
			new object[] { 1002, "де\"рево з міцною деревиною", "дуби\" — мн. від дуб", "Р. в.: $" },
			new object[] { 1001, "сільський будинок", "", "" } });
		// The column codes line up with the values given: 3 for the shorts, 5 for Ids and 10 for
		// text. The key 2 here is the Type of дуб.
		DictWriter.Table(Path.Combine(mrph, "pcomm"), new byte[] { 3, 10 }, 0, TableHashSize, new[] {
			new object[] { (short)2, "наголос у множині на закінченні" } });
		DictWriter.Table(Path.Combine(acc, "tabbr"), new byte[] { 5, 10 }, 0, TableHashSize, new[] {
			new object[] { 1007, "[ве-ен-зе\u0301]" } });

		// accent types: type, grammeme, offsets of the four stress positions (255 switches one off)
		var rows = new List<object[]>();
		// Accent type 1 (дуб) gets offset 2 for grammemes 8 to 14. Type 2 (міст) gets offset 3 for
		// the same grammemes except 9. Type 3 (the empty-stem word) has a single row for grammeme
		// 5 with offset -1. The last three positions are 255 in every row.
		foreach (int g in new[] { 8, 9, 10, 11, 12, 13, 14 }) rows.Add(new object[] { (short)1, (short)g, (short)2, (short)255, (short)255, (short)255 });
		foreach (int g in new[] { 8, 10, 11, 12, 13, 14 }) rows.Add(new object[] { (short)2, (short)g, (short)3, (short)255, (short)255, (short)255 });
		rows.Add(new object[] { (short)3, (short)5, (short)-1, (short)255, (short)255, (short)255 });
		DictWriter.Table(Path.Combine(acc, "uaccent"), new byte[] { 3, 3, 3, 3, 3, 3 }, 0, TableHashSize, rows);
		// minimal stress limits (five) and irregular stress (two) by WordId
		DictWriter.Table(Path.Combine(acc, "uacminor"), new byte[] { 5, 1, 1, 1, 1, 1 }, 0, TableHashSize, new[] {
			new object[] { 1005, 6, 127, 0, 0, 0 } });
		// Word 1003 is listed with both columns 0.
		DictWriter.Table(Path.Combine(acc, "uatirreg"), new byte[] { 5, 1, 1 }, 0, TableHashSize, new[] {
			new object[] { 1003, 0, 0 } });
		// WriteDictionaries reads only Words, so it runs the same whether or not the morphology
		// files were written first.
		WriteDictionaries(dir);
	}

	/// <summary>
	/// Synonyms (articles as text), antonyms (articles compressed with zgcmpct) and phraseology.
	/// </summary>
	public static void WriteDictionaries(string dir)
	{
		// Each row is a WordId, an article id and the article text. A word may have several
		// articles, as 1001 has two.
		var syn = new[] {
			new object[] { 1001, 1, "<b>ха\u0301та</b>, буди\u0301нок, дім" },
			new object[] { 1001, 2, "<b>ха\u0301та</b>, хати\u0301на, халу\u0301па <i>(зневажл.)</i>" },
			new object[] { 1004, 3, "<b>нови\u0301й</b>, сві\u0301жий, суча\u0301сний" } };
		var ant = new[] { new object[] { 1004, 1, "<b>нови\u0301й</b> — стари\u0301й" } };
		// Synonyms and antonyms share one layout and differ only in the article column. That
		// column holds plain text with code 10, or zgcmpct output of the UTF-16 bytes with code 9.
		foreach (var kind in new[] { new { Name = "syn", Rows = syn, Text = true }, new { Name = "ant", Rows = ant, Text = false } })
		{
			string d = Path.Combine(dir, kind.Name);
			Directory.CreateDirectory(d);
			// word to article ids, and the articles by id
			DictWriter.Table(Path.Combine(d, "di" + kind.Name), new byte[] { 5, 5 }, 0, TableHashSize,
				kind.Rows.Select(r => new object[] { r[0], r[1] }), Path.Combine(d, "duni" + kind.Name));
			DictWriter.Table(Path.Combine(d, "a" + kind.Name), new byte[] { 5, (byte)(kind.Text ? 10 : 9) }, 0, TableHashSize,
				kind.Rows.Select(r => new object[] { r[1], kind.Text ? r[2] : cmpct.zgcmpct.gzmcomp(Encoding.Unicode.GetBytes((string)r[2])) }),
				Path.Combine(d, "ai" + kind.Name));
			// For syn, Register gives 1001 once despite its two articles, followed by 1004, in
			// lemma order.
			DictWriter.OrderList(Path.Combine(d, kind.Name + "list.lst"), Register(kind.Rows.Select(r => (int)r[0])));
		}

		string f = Path.Combine(dir, "fras");
		Directory.CreateDirectory(f);
		// phrase id, text (a double quote after a stressed vowel), word count, article id, sort, WordId
		DictWriter.Table(Path.Combine(f, "ifras"), new byte[] { 5, 10, 1, 5, 5, 5 }, 5, TableHashSize, new[] {
			new object[] { 1, "моя\" ха\"та скра\"ю", (sbyte)3, 11, 1, 1001 },
			new object[] { 2, "вино\"сити смі\"ття з ха\"ти", (sbyte)4, 12, 2, 1001 } });
		// article id, text, word count
		DictWriter.Table(Path.Combine(f, "fras"), new byte[] { 5, 10, 1 }, 0, TableHashSize, new[] {
			new object[] { 11, "<b>Моя\u0301 ха\u0301та скра\u0301ю</b> — мене це не стосується.", (sbyte)3 },
			new object[] { 12, "<b>Вино\u0301сити смі\u0301ття з ха\u0301ти</b> — розповідати про чужі сварки.", (sbyte)4 } });
		// 1001 is the only WordId the two phrases refer to.
		DictWriter.OrderList(Path.Combine(f, "fraslist.lst"), Register(new[] { 1001 }));
	}

	/// <summary>Distinct WordIds in the order COrderList.Search compares their lemmas.</summary>
	static IList<int> Register(IEnumerable<int> ids)
	{
		// The result iterates Words rather than ids. Ids not in Words are dropped, and duplicates
		// collapse to one entry.
		return Words.Where(w => ids.Contains(w.Id)).OrderBy(w => DictWriter.SortKey(Lemma(w)), StringComparer.Ordinal).Select(w => w.Id).ToList();
	}

	/// <summary>
	/// Runs write on a UTF-16 BinaryWriter, so each char takes two bytes. It then flushes so
	/// buffered output reaches the stream before the bytes are taken.
	/// </summary>
	static byte[] Bytes(Action<BinaryWriter> write)
	{
		var ms = new MemoryStream();
		var w = new BinaryWriter(ms, Encoding.Unicode);
		write(w); w.Flush();
		return ms.ToArray();
	}
}
