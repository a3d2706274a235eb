/*
 * Checks lib5.dictlib against the shipped sample through one shared DictlibFixture instance. It
 * covers word list pages with their dictionary flags, searches in each dictionary's own register,
 * and synonym, antonym and phraseology pages returned as UTF-16 HTML. It also covers the phrase
 * lists of a word, and the dsyn and phrasdict classes opened straight on the sample's files.
 */
using System.Collections;
using System.Linq;
using System.Text;
using gldescript;
using Xunit;

// Word list pages, searches in one dictionary at a time, synonym, antonym and phraseology
// articles, and the dictionaries under them, on the shipped sample.
public class ArticleTests : IClassFixture<DictlibFixture>
{
	readonly lib5.dictlib d;
	public ArticleTests(DictlibFixture f) { d = f.Dict; }

	/// <summary>
	/// Renders a list element as uid, then word, then s, a and f for each set flag in that order,
	/// so uid 1004 with s and a set gives "1004 нови́й s a".
	/// </summary>
	static string Row(object o)
	{
		var e = (lib5.ListElement)o;
		return e.uid + " " + e.w + (e.s ? " s" : "") + (e.a ? " a" : "") + (e.f ? " f" : "");
	}

	[Fact]
	public void WordListPagesCarryDictionaryFlags()
	{
		Assert.Equal(new[] { "1003 мі́сто", "1004 нови́й s a", "1001 ха́та s f" },
			d.SupplyPageOfData(3, 3, gldesc.dic.INFL_DIC, false).ToArray().Select(Row));
		// With the last argument true the page comes from the chosen dictionary's own register, so
		// asking for five rows of the synonym register returns only its two; ReestrGetLen confirms
		// that count of 2.
		Assert.Equal(new[] { "1004 нови́й s a", "1001 ха́та s f" },
			d.SupplyPageOfData(0, 5, gldesc.dic.SYN_DIC, true).ToArray().Select(Row)); // rows past the end are left out
		Assert.Equal(new[] { "1004 нови́й s a" }, d.SupplyPageOfData(0, 5, gldesc.dic.ANT_DIC, true).ToArray().Select(Row));
		Assert.Equal(new[] { "1001 ха́та s f" }, d.SupplyPageOfData(0, 5, gldesc.dic.PHRAS_DIC, true).ToArray().Select(Row));
		Assert.Equal(2, d.ReestrGetLen(gldesc.dic.SYN_DIC));
	}

	[Fact]
	public void SearchInEachDictionarysOwnRegister()
	{
		bool found;
		// The same word sits at position 1 of the synonym register, while the antonym register
		// answers 0 with found false because хата has no antonym entry.
		Assert.Equal(1, d.SearchWord("хата", out found, gldesc.dic.SYN_DIC, true));
		Assert.True(found);
		Assert.Equal(0, d.SearchWord("хата", out found, gldesc.dic.ANT_DIC, true));
		Assert.False(found);
		Assert.Equal(0, d.SearchWord("ха́та", out found, gldesc.dic.PHRAS_DIC, true));
		Assert.True(found);
		Assert.Equal(5, d.SearchWord("хата", out found, gldesc.dic.SYN_DIC, false)); // the main list
		// SearchOrderNum looks up by uid rather than text, and uid 1001 lands on the same position
		// 1 the word search gave.
		Assert.Equal(1, d.SearchOrderNum(1001, out found, gldesc.dic.SYN_DIC, true));
	}

	[Fact]
	public void SynonymAntonymAndPhraseListPages()
	{
		Assert.True(d.existdict(1004, gldesc.dic.ANT_DIC));
		Assert.False(d.existdict(1001, gldesc.dic.ANT_DIC));
		// DictPrepare hands back UTF-16 bytes, so each page is decoded with Encoding.Unicode
		// before matching; both synonym rows of 1001 sit in one p_cl div, each closed by a rule.
		string syn = Encoding.Unicode.GetString(d.DictPrepare(1001, "", "dict.css", gldesc.dic.SYN_DIC, false));
		Assert.Contains("<div class=\"p_cl\"><b>ха́та</b>, хати́на, халу́па <i>(зневажл.)</i><br><hr><br><b>ха́та</b>, буди́нок, дім<br><hr><br></div>", syn);
		string ant = Encoding.Unicode.GetString(d.DictPrepare(1004, "", "dict.css", gldesc.dic.ANT_DIC, false));
		Assert.Contains("<b>нови́й</b> — стари́й", ant); // stored compressed
		// For phraseology the second argument is placed at the very start of the page, followed by
		// one app: link per phrase: two for 1001, with 11 before 12.
		string list = Encoding.Unicode.GetString(d.DictPrepare(1001, "<!--x-->", "dict.css", gldesc.dic.PHRAS_DIC, false));
		Assert.StartsWith("<!--x-->", list);
		Assert.Equal(2, list.Split(new[] { "app:" }, System.StringSplitOptions.None).Length - 1);
		Assert.Contains("<p><a onclick=\"self.location.href='app:11'\">моя́ ха́та скра́ю</a></p>", list);
		Assert.True(list.IndexOf("app:11'\">моя́ ха́та скра́ю</a>") < list.IndexOf("app:12'\">вино́сити смі́ття з ха́ти</a>"));
		// A uid with no entry in the chosen dictionary gives null, not an empty page.
		Assert.Null(d.DictPrepare(1002, "", "dict.css", gldesc.dic.SYN_DIC, false));
		Assert.Null(d.DictPrepare(1002, "", "dict.css", gldesc.dic.PHRAS_DIC, false));
	}

	[Fact]
	public void PhrasesOfAWordAndTheirArticles()
	{
		ArrayList phras;
		// phrasPrepare returns null here but fills the out list; l is the phrase's word count, so
		// моя́ ха́та скра́ю carries 3 and the four-word phrase carries 4.
		Assert.Null(d.phrasPrepare(1001, out phras));
		Assert.Equal(new[] { "2 вино́сити смі́ття з ха́ти 4 12", "1 моя́ ха́та скра́ю 3 11" },
			phras.ToArray().Select(o => { var p = (fdict.phrasdict.phraseology)o; return p.id + " " + p.phras + " " + p.l + " " + p.aid; }));
		d.phrasPrepare(1002, out phras);
		Assert.Null(phras);
		Assert.Contains("<div class=\"p_cl\"><b>Моя́ ха́та скра́ю</b> — мене це не стосується.</div>", d.getpharticle(11, 3, "dict.css", false));
		// getpharticle takes the article id and the word count together; id 11 with count 4 still
		// yields a page, only with an empty div.
		Assert.Contains("<div class=\"p_cl\"></div>", d.getpharticle(11, 4, "dict.css", false)); // another word count
		// phcmp ignores stress marks and treats a hyphen like a space, and a phrase that is a
		// prefix of another sorts before it.
		Assert.Equal(0, d.phcmp("моя́ ха́та-скраю", "моя хата скраю"));
		Assert.True(d.phcmp("моя хата", "моя хата скраю") < 0);
	}

	[Fact]
	public void DictionaryClassesReadArticlesDirectly()
	{
		// dsyn on the antonym files maps user id 1004 to article key 1, and for 1001, which has no
		// antonym, getarticle returns null.
		var ant = new syndic.dsyn(Repo.Dictionary + "ant\\", "ant");
		Assert.Equal(new object[] { 1 }, ant.getarticteid(1004).ToArray());
		Assert.StartsWith("<b>нови́й</b> — стари́й", (string)ant.getarticle(1004)[0]);
		Assert.Null(ant.getarticle(1001));
		Assert.Equal(1, ant.getreestr().getCount());
		ant.Dispose();
		// phrasdict.exist answers by user id, and getarticle with an unknown article id gives an
		// empty string rather than null.
		var fr = new fdict.phrasdict(Repo.Dictionary + "fras\\", "fras");
		Assert.True(fr.exist(1001));
		Assert.False(fr.exist(1004));
		Assert.Equal("", fr.getarticle(99, 3));
		fr.Dispose();
	}
}
