/*
 * Drives the classes beneath dictlib directly on the sample dictionary: TMorph word-form search
 * and generation, CDataIndex keyed lookup, COrderList, the two raw record readers, the class-code
 * mappers, CUAccent stress and transcription, and inflgenerate pages. Several tests repeat the
 * same assertions for each memory or load mode a constructor takes, so all the modes must agree.
 * The record-index test also writes its own small files through DictWriter.Table to check signed
 * and unsigned key columns.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using mfdb;
using Xunit;

// The classes under dictlib, on the shipped sample.
public class PartsTests
{
	/// <summary>
	/// File names are appended to D with backslash separators, so D must end in one.
	/// </summary>
	static readonly string D = Repo.Dictionary;

	/// <summary>
	/// The query goes into the first slot's WordChars; a search writes the forms it finds into the
	/// array from slot 0 and returns their count, so 255 slots bound the results.
	/// </summary>
	static WordForm[] Forms(TMorph m, string word)
	{
		var wf = Enumerable.Range(0, 255).Select(i => new WordForm()).ToArray();
		m.WbHash.CopyChars(ref wf[0].WordChars, word);
		return wf;
	}

	static string Text(TMorph m, char[] s) { return new string(s, 0, m.WbHash.wcslen(s)); }

	/// <summary>
	/// With these flags GetMethod sees only non-public instance methods; an overloaded name would
	/// make it throw.
	/// </summary>
	static object Call(object o, string method, params object[] args)
	{
		return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
	}

	[Fact]
	public void MorphologySearchesAgreeInEveryMemoryVariant()
	{
		for (int fm = 0; fm < 8; fm++)
		{
			var m = new TMorph(D + "mrph\\uawbs.hdb", fm);
			var wf = Forms(m, "МІСТА");
			int n = m.SearchWForm(wf);
			Assert.Equal(new[] { "1003/7/8", "1003/1/2", "1003/10/11", "1003/13/14" },
				wf.Take(n).Select(w => w.WordId + "/" + w.flexnum + "/" + w.GrammarCode));
			// SearchWFormCanonical finds only a dictionary form: міста gives nothing, while місто
			// gives one hit whose flexnum is 0.
			Assert.Equal(0, m.SearchWFormCanonical(Forms(m, "міста")));
			wf = Forms(m, "місто");
			Assert.Equal(1, m.SearchWFormCanonical(wf));
			Assert.Equal(0, wf[0].flexnum);
			wf = Forms(m, "мною"); // null stem
			Assert.Equal(1, m.SearchWForm(wf));
			Assert.Equal(1008, wf[0].WordId);
			Assert.Equal(5, wf[0].GrammarCode);
			// SearchWFormOne returns the word id, or 0 for a form it skips or does not know.
			Assert.Equal(1008, m.SearchWFormOne(Forms(m, "мене")[0]));
			Assert.Equal(0, m.SearchWFormOne(Forms(m, "новім")[0]));
			wf = Forms(m, "хдуби"); // the first letter is dropped
			Assert.Equal(3, m.SuggestionWForm(wf));
			Assert.Equal(1002, wf[0].WordId);

			// pc, wb and fx are reused by the calls below, and each call reads wb.WordId and
			// writes its results into them.
			var pc = new PartClassInfo(); var wb = new wbpar { WordId = 1004 }; var fx = new PackedFlex();
			Assert.Equal(1, m.getFirstWForm(ref pc, wb, fx));
			Assert.Equal("новий", Text(m, wb.wbase) + Text(m, fx.flex));
			var fl = Enumerable.Range(0, 100).Select(i => new PackedFlex()).ToArray();
			fl[0].GrammarCode = 6;
			// The grammar code wanted is taken from fl[0]; the two matching endings come back in
			// no fixed order, so they are sorted before the check.
			Assert.Equal(2, m.getGramWForm(ref pc, wb, fl));
			Assert.Equal(new[] { "ім", "ому" }, fl.Take(2).Select(f => Text(m, f.flex)).OrderBy(s => s));
			fx.flexnum = 7;
			// Here fx.flexnum picks the form by order number: order 7 of новий is the rare ending
			// ім, marked flx_irareg.
			Assert.Equal(1, m.getOrderWForm(ref pc, wb, fx));
			Assert.Equal("ім", Text(m, fx.flex));
			Assert.Equal(TMorph.flx_irareg, fx.Sign);
			Assert.Equal(28, pc.qty);
			wb.WordId = 1006; // uninflected: one form, no ending
			Assert.Equal(1, m.getOrderWForm(ref pc, wb, fx));
			Assert.Equal("", Text(m, fx.flex));
			wb.WordId = 9999;
			Assert.Equal(0, m.getFirstWForm(ref pc, wb, fx));
			m.Dispose();
		}
	}

	[Fact]
	public void RecordIndexFindsKeysInEveryLoadVariant()
	{
		for (int pload = 0; pload < 4; pload++)
		{
			var ix = new CDataIndex(D + "mrph\\uawbnull.rdb", D + "mrph\\uawbnull.hdb", pload);
			ArrayList[] ar = null; int[] ok = null;
			Assert.Equal(2, ix.searchParam("МЕНЕ", ref ar, ref ok)); // text keys ignore case
			// ok lists indexes into ar of the matching rows; column 2 of those rows holds 1 and 3.
			Assert.Equal(new[] { 1, 3 }, ok.Take(2).Select(i => (int)ar[i][2]));
			Assert.Equal(0, ix.searchParam2("МЕНЕ", ref ar, ref ok)); // but not here
			Assert.Equal(2, ix.searchParam2("мене", ref ar, ref ok));
			Assert.True(ix.existkey("Мною"));
			Assert.False(ix.existkey("ти"));
			ix.Dispose();
		}
		var acc = new CDataIndex(D + "accent\\uaccent.rdb", D + "accent\\uaccent.hdb", 1);
		ArrayList[] rows = null; int[] hit = null;
		Assert.Equal(1, acc.searchParam((short)3, ref rows, ref hit)); // integer key
		Assert.Equal((short)-1, rows[hit[0]][2]);
		Assert.Throws<InvalidCastException>(() => acc.existkey(3)); // an int for an int16 column
		Assert.Equal(0, acc.HashStore.getPointer(ref hit, -1));
		acc.Dispose();
		// signed and unsigned key columns compare with the signedness they are stored with
		string t = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		// Types 1 and 6 are SByte and UInt32 in DictWriter's field switch. 4000000000 exceeds
		// Int32.MaxValue, so read as a signed Int32 it would turn negative; the lookup only
		// succeeds if the column keeps its unsigned type.
		var keys = new[] { new object[] { (sbyte)-3, 4000000000u } };
		DictWriter.Table(t, new byte[] { 1, 6 }, 0, 3, keys);
		var ix8 = new CDataIndex(t + ".rdb", t + ".hdb", 0);
		Assert.Equal(1, ix8.searchParam((sbyte)-3, ref rows, ref hit));
		ix8.Dispose();
		// The second call overwrites both files, this time keying on column 1.
		DictWriter.Table(t, new byte[] { 1, 6 }, 1, 3, keys);
		var ix32 = new CDataIndex(t + ".rdb", t + ".hdb", 0);
		Assert.True(ix32.existkey(4000000000u));
		ix32.Dispose();
		File.Delete(t + ".rdb"); File.Delete(t + ".hdb");
		// a file of another kind is refused when it opens
		Assert.Throws<InvalidDataException>(() => new CRawDB(D + "mrph\\wscomm.hdb"));
		Assert.Throws<InvalidDataException>(() => new CMHashDB(D + "mrph\\wscomm.rdb"));
	}

	[Fact]
	public void OrderedListAndRawRecordsReadBack()
	{
		var ol = new COrderList(D + "mrph\\wlist.lst");
		int uni;
		// Position 3 gives status 0 and id 1003, and position 8, which has no entry, gives -1 for
		// both.
		Assert.Equal(0, ol.getValue(3, out uni));
		Assert.Equal(1003, uni);
		Assert.Equal(-1, ol.getValue(8, out uni));
		Assert.Equal(-1, uni);
		bool found;
		Assert.Equal(7, ol.Search("ґанок", out found)); // without a handler every entry reads as ""
		Assert.False(found);
		string info;
		ol.getinfo(out info);
		// 1058 and the capitals row are read from the header part that DictWriter.File writes
		// after its 22 Int32 values.
		Assert.Contains("<lang_id>\r\n1058\r\n</lang_id>", info);
		Assert.Contains("<cap_letter>\r\nАБВГҐДЕЄЖЗИІЇЙКЛМНОПРСТУФХЦЧШЩЬЮЯ\r\n</cap_letter>", info);
		char[] s = "Ґава-x\0".ToCharArray(), key = new char[8];
		ol.ToCapLetters(s);
		Assert.Equal("ҐАВА-x", new string(s, 0, 6));
		ol.ToSmallLetters(s);
		Assert.Equal("ґава-x", new string(s, 0, 6));
		Assert.Equal(0, ol.prepcmp(key, s)); // letters become codes, the rest is dropped
		// Each letter becomes its one-based place in the small-letter row, as in
		// DictWriter.SortKey: ґ is fifth, а first, в third; the hyphen and the Latin x give
		// nothing.
		Assert.Equal(new[] { (char)5, (char)1, (char)3, (char)1, '\0' }, key.Take(5));
		ol.Dispose();

		// The stream reader and the mapped reader must return the same records from the same file.
		foreach (CRawDB rdb in new[] { new CRawDB(D + "mrph\\wscomm.rdb"), new MappedRawDatabase(D + "mrph\\wscomm.rdb") })
		{
			var rec = new ArrayList();
			rdb.readData(rec, 0);
			Assert.Equal(1002, rec[0]);
			Assert.Equal("Р. в.: $\0", new string((char[])rec[3]));
			rec.Clear();
			// readOf returns 1 and fills the record for order number 1, but returns 0 for order
			// number 2.
			Assert.Equal(1, rdb.readOf(rec, 1)); // by order number
			Assert.Equal(1001, rec[0]);
			Assert.Equal(0, rdb.readOf(rec, 2));
			rec.Clear();
			Call(rdb, "getField", rec, 0L, (short)3); // past two text fields
			Call(rdb, "getFieldOf", rec, 1L, (short)1);
			Assert.Equal(new[] { "Р. в.: $\0", "сільський будинок\0" }, rec.Cast<char[]>().Select(c => new string(c)));
			var block = new byte[512];
			Call(rdb, "getBlock", block, 0L);
			// DictWriter.Table writes the flag byte as zero before the fields, which is why the id
			// is read from index 1.
			Assert.Equal(1002, BitConverter.ToInt32(block, 1)); // after the flag byte
			rdb.Dispose();
		}
	}

	[Fact]
	public void ClassCodesInBothLanguages()
	{
		var m = new TMorph(D + "mrph\\uawbs.hdb", 1);
		var ua = new mfcls.CMrphClassesUA(m);
		var ru = new mfcls.CMrphClassesRU(m);
		Assert.Equal("FBFHFKFN", ua.GetClasses("хати")); // four readings, sorted
		Assert.Equal("F?FBFHFK", ru.GetClasses("хати"));
		Assert.Equal("UE", ua.GetClasses("читаємо"));
		Assert.Equal("UN", ru.GetClasses("читаємо"));
		Assert.Equal("ABADAN", ua.GetClasses("нового")); // repeated codes dropped
		Assert.Equal("O2O4", ru.GetClasses("мене"));
		Assert.Equal("2A", ua.GetClasses("ВНЗ"));
		Assert.Equal("?", ua.GetClasses("кіт"));
		m.Dispose();
	}

	static phonation.CUAccent Accent(TMorph m)
	{
		return new phonation.CUAccent(D + "accent\\uaccent.rdb", D + "accent\\uaccent.hdb", D + "accent\\uacminor.rdb",
			D + "accent\\uacminor.hdb", D + "accent\\uatirreg.rdb", D + "accent\\uatirreg.hdb",
			"АЕЄИЭІЇОУЮЫЯаеєиэіїоуюыя".ToCharArray(), m, 0);
	}

	[Fact]
	public void StressMarksFollowPositionsAndAccentTypes()
	{
		var m = new TMorph(D + "mrph\\uawbs.hdb", 1);
		var acc = Accent(m);
		string w = "хата";
		Assert.Equal(3, acc.putAccent(ref w, 0, 1, 0, TMorph.P_I_F, 0, 0)); // no position: after the first vowel
		Assert.Equal("ха́та", w);
		w = "хата";
		// 0x0402 carries 2 in its low byte and 4 in its high byte, and the marks land after chars
		// 2 and 4 of хата.
		acc.putAccent(ref w, 0, 1, 0, TMorph.P_I_F, 0, 0x0402); // two positions, the second shifted by the first mark
		Assert.Equal("ха́та́", w);
		w = "дубів";
		Assert.Equal(1, acc.putAccent(ref w, 0, 9, 0, TMorph.P_I_M, 1, 2)); // accent type 1 moves it by 2
		Assert.Equal("дубі́в", w);
		w = "осика";
		Assert.Equal(1, acc.putAccent(ref w, 0, 9, 0, TMorph.P_I_F, 1, 0)); // no position, the first vowel at the start
		Assert.Equal("оси́ка", w);
		w = "мною";
		// Position 4 with accent type 3 puts the mark after char 3, the о.
		acc.putAccent(ref w, 0, 5, 0, TMorph.P_Z, 3, 4); // a negative offset
		Assert.Equal("мно́ю", w);
		w = "дуб";
		// Accent type 1 moves position 2 to 4, past the three letters of дуб, so no mark is
		// placed, yet the call still returns 1.
		Assert.Equal(1, acc.putAccent(ref w, 0, 1, 0, TMorph.P_I_M, 1, 2));
		Assert.Equal("дуб", w);

		var res = Enumerable.Range(0, 128).Select(i => new t_word()).ToArray();
		Assert.Equal(4, acc.pAccent("міста", res));
		Assert.Equal(new[] { "міста́", "мі́ста", "міста́", "міста́" }, res.Take(4).Select(r => r.Word));
		Assert.Equal(0, acc.pAccent("кіт", res));

		string expected, plain;
		new phonation.CUTranscribe().Transcribe("чита́ти", out expected, new sbyte[] { 6, 127, 0, 0, 0, 0, 0 });
		new phonation.CUTranscribe().Transcribe("чита́ти", out plain, new sbyte[7]);
		Assert.NotEqual(plain, expected); // the minimal-stress row of читати changes it
		// tAccent must apply the word's stored minimal-stress row, so its result equals the
		// transcription built with the changed options, not the plain one.
		Assert.Equal(1, acc.tAccent("читати", res));
		Assert.Equal(expected, res[0].Word);
		Assert.Equal(expected, acc.TranscrUni("чита́ти", 1005));
		Assert.Equal(1, acc.tAccent("ВНЗ", res)); // an abbreviation is not transcribed
		Assert.Equal("ВНЗ", res[0].Word);
		acc.Dispose();
		m.Dispose();
	}

	[Fact]
	public void InflectionGeneratorJoinsTablesAndComments()
	{
		var m = new TMorph(D + "mrph\\uawbs.hdb", 1);
		var acc = Accent(m);
		var scomm = new CDataIndex(D + "mrph\\wscomm.rdb", D + "mrph\\wscomm.hdb", 0);
		var pcomm = new CDataIndex(D + "mrph\\pcomm.rdb", D + "mrph\\pcomm.hdb", 0);
		var tabbr = new CDataIndex(D + "accent\\tabbr.rdb", D + "accent\\tabbr.hdb", 0);
		var g = new inflectgenerate.inflgenerate();
		// init takes the morphology, the accent object, three CDataIndex files and the dictionary
		// folder, and each call below reads through them.
		g.init(m, acc, scomm, pcomm, tabbr, D);
		string head;
		g.GetHead(out head, "dict.css");
		Assert.StartsWith("\uFEFF<html><head>", head);
		Assert.Contains(".word_style", head);
		string page = System.Text.Encoding.Unicode.GetString(g.createinflection("", new ArrayList { 1001, 1005 }, "dict.css", gldescript.gldesc.dic.INFL_DIC));
		Assert.Contains("<td>ха́тою</td><td>ха́тами</td>", page);
		Assert.Contains("<td>чита́ємо</td>", page);
		Assert.Contains("дієслово недоконаного виду", page);
		Assert.EndsWith("</body></html>", page);
		Assert.Contains("<td>1 ос. мн.</td><td>чита́ємо</td>", g.createinflection2("", 1005, "dict.css", gldescript.gldesc.dic.INFL_DIC));
		string f6, f7;
		// The stored comment marks stress with a double quote and the grammar note keeps a $; the
		// DictlibTests page shows a stress mark and ду́ба in their places.
		Assert.Equal("де\"рево з міцною деревиною", g.getsemcomm(1002, out f6, out f7));
		Assert.Equal("Р. в.: $", f7);
		Assert.Equal("", g.getsemcomm(1003, out f6, out f7));
		Assert.Equal("наголос у множині на закінченні", g.getparcomm(2));
		Assert.Equal("[ве-ен-зе\u0301]", g.getransabbr(1007));
		Assert.Equal(1, Call(g, "getfirstvocal", "читати")); // a stem with no stored stress: its first vowel
		acc.Dispose();
		m.Dispose();
	}
}
