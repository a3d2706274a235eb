/*
 * Checks the public dictlib calls against the sample dictionary at Repo.Dictionary: main-list
 * searches, inflection and transcription pages, class codes, dictionary forms, stress marking,
 * text transcription and the version and liveness calls. DictlibFixture opens one dictlib, and
 * xUnit hands that same instance to every test here through IClassFixture, so all the tests share
 * it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using gldescript;
using Xunit;

public class DictlibFixture : IDisposable
{
	public readonly lib5.dictlib Dict = new lib5.dictlib(Repo.Dictionary);
	public void Dispose() { }
}

// Searches, inflection pages, class codes, word forms, stress, transcription and the service
// calls, through dictlib(path) on the shipped sample.
public class DictlibTests : IClassFixture<DictlibFixture>
{
	readonly lib5.dictlib d;
	public DictlibTests(DictlibFixture f) { d = f.Dict; }

	[Fact]
	public void MainListSearchGivesPositionOrNearest()
	{
		bool found;
		// A capitalised query that carries a stress mark still lands on position 3, which maps to
		// id 1003 and back to the lowercase stressed headword.
		Assert.Equal(3, d.SearchWord("Мі́сто", out found, gldesc.dic.INFL_DIC, false));
		Assert.True(found);
		Assert.Equal(1003, d.ReestrGetID(3, gldesc.dic.INFL_DIC, false));
		Assert.Equal("мі́сто", d.ReestrGetWord(1003));
		// For a word not in the list, found is false and the result is the position where the word
		// would sit.
		Assert.Equal(2, d.SearchDicWord("кіт", gldesc.dic.INFL_DIC, out found, true));
		Assert.False(found);
		Assert.Equal(5, d.SearchOrderNum(1001, out found, gldesc.dic.INFL_DIC, false));
		Assert.True(found);
		Assert.Equal(-1, d.ReestrGetID(8, gldesc.dic.INFL_DIC, false));
	}

	[Fact]
	public void InflectionPageHoldsEveryStressedForm()
	{
		// GenerateWPar returns the page as UTF-16 bytes while GenerateWPar2 returns a string; both
		// put each stressed form into its table cell.
		string page = Encoding.Unicode.GetString(d.GenerateWPar("дуб", 1002, "dict.css", gldesc.dic.INFL_DIC));
		Assert.Contains("<td>ду́бу, ду́бові</td><td>дуба́м</td>", page);
		Assert.Contains("<td>на/у ду́бі, ду́бові</td><td>на/у дуба́х</td>", page);
		Assert.Contains("іменник чоловічого роду", page);
		Assert.Contains("де́рево з міцною деревиною<hr>", page);
		Assert.Contains("Р. в.: ду́ба<br>наголос у множині на закінченні<br>дуби́ — мн. від дуб", page);
		Assert.DoesNotContain("Field__", page);
		page = d.GenerateWPar2("новий", 1004, "dict.css", gldesc.dic.INFL_DIC);
		Assert.Contains("<td>на/у ново́му</td>", page); // the rare form новім is left out
		Assert.Contains("<td>нови́й, ново́го</td>", page);
		page = d.GenerateWPar2("завжди", 1006, "dict.css", gldesc.dic.INFL_DIC);
		Assert.Contains("завжди́<span class=\"gram_style\"> - прислівник</span>", page);
	}

	[Fact]
	public void TranscriptionPageTranscribesEachForm()
	{
		// The expected cell comes from CUTranscribe run on the stressed form with a seven-element
		// options array left at its defaults; the stressed spelling itself must not appear
		// anywhere on the page.
		string page = d.GenerateWPar2("дуб", 1002, "dict.css", gldesc.dic.TRANSCR_DIC);
		string dubu;
		new phonation.CUTranscribe().Transcribe("ду́бу", out dubu, new sbyte[7]);
		Assert.Contains("<td>" + dubu + ", ", page);
		Assert.DoesNotContain("ду́бу", page);
		page = d.GenerateWPar2("ВНЗ", 1007, "dict.css", gldesc.dic.TRANSCR_DIC);
		Assert.Contains("[ве-ен-зе́]<span class=\"gram_style\"> - абревіатура", page);
	}

	[Fact]
	public void MorphologyGivesClassCodesPerToken()
	{
		// Every token, the comma and the space included, becomes a morphstr; non-words carry an
		// empty class code, so they print with only a trailing space.
		var r = d.processmorph("Дуби, мене");
		Assert.Equal(new[] { "Дуби <MHMKMN>", ", ", "  ", "мене <OBOD>" },
			r.ToArray().Select(m => ((lib5.dictlib.morphstr)m).word + " " + ((lib5.dictlib.morphstr)m).scode));
		Assert.Null(d.processmorph(""));
	}

	[Fact]
	public void DictionaryFormOfAWordForm()
	{
		Assert.Equal("дуб", d.getcwf("дубів"));
		Assert.Equal("читати", d.getcwf("читаємо"));
		Assert.Equal("я", d.getcwf("мною")); // found through the null-stem index
		Assert.Equal("", d.getcwf("новім")); // a rare form is skipped
		Assert.Equal("", d.getcwf("кіт"));
	}

	[Fact]
	public void TextGetsStressMarksAndTranscription()
	{
		// Known words get their stress mark, a word with two readings gets the second one in
		// brackets, and an unknown word and the punctuation pass through unchanged.
		Assert.Equal("Дуби́, міста́ (мі́ста) і мене́ чита́ють кіт.", d.processaccent("Дуби, міста і мене читають кіт."));
		string chytaty;
		new phonation.CUTranscribe().Transcribe("чита́ти", out chytaty, new sbyte[] { 6, 0, 0, 0, 0, 0, 0 });
		Assert.Equal("(" + chytaty + ")", d.processtranscr("(читати)"));
		Assert.Null(d.processaccent(null));
	}

	[Fact]
	public void VersionCheckAndLiveness()
	{
		ArrayList a;
		// A matching version yields true and one entry pairing the two versions; an older one
		// yields false and four entries.
		Assert.True(d.checkver(out a, "1.0.3.28"));
		Assert.Equal(new object[] { "1.0.3.28/1.0.3.28" }, a.ToArray());
		Assert.False(d.checkver(out a, "0.9.1.1"));
		Assert.Equal(4, a.Count);
		Assert.True(d.qresp());
		Assert.Equal(AppDomain.CurrentDomain.FriendlyName, d.GetAppName());
	}
}
