/*
 * Tests the library parts that run without dictionary files: gzip packing, the TxtParser tokenizer
 * over strings and files, XML schema validation, password hashing and the persistobj store. Tokens
 * drains a parser into "type:text@offset" strings, and each parser test compares the whole list.
 * Tests that touch the disk write temporary files or folders and delete them at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// The parts that need no dictionary files.
public class LibraryTests
{
	const string Abc = "АБВГҐДЕЄЖЗИІЇЙКЛМНОПРСТУФХЦЧШЩЮЯьабвгґдеєжзиіїйклмнопрстуфхцчшщюяь";

	/// <summary>
	/// GetNextWord returns a type code and fills w with the token text and ofs with its char
	/// offset; a code of zero ends the stream.
	/// </summary>
	static List<string> Tokens(Analyze.TxtParser tp)
	{
		var l = new List<string>();
		string w = ""; long ofs = 0; int t;
		while ((t = tp.GetNextWord(ref w, ref ofs)) != 0) l.Add(t + ":" + w + "@" + ofs);
		return l;
	}

	[Fact]
	public void GzipRoundTripAndSizeMismatch()
	{
		byte[] data = Encoding.Unicode.GetBytes("синонім, синонім, синонім");
		byte[] packed = cmpct.zgcmpct.gzmcomp(data);
		byte[] back = cmpct.zgcmpct.gzmdecomp(packed);
		// The unpacked buffer is 100 bytes longer than the input, and only its first data.Length
		// bytes must match it.
		Assert.Equal(data.Length + 100, back.Length);
		Assert.Equal(data, back.Take(data.Length));
		byte[] longer = new byte[packed.Length + 4]; // a wrong size stored after the intact data
		packed.CopyTo(longer, 0);
		// The appended bytes start at zero, so setting the first of the four gives them a nonzero
		// value, and decompression must throw rather than return the data.
		longer[longer.Length - 4] = 1;
		Assert.Throws<InvalidDataException>(() => cmpct.zgcmpct.gzmdecomp(longer));
	}

	[Fact]
	public void ParserSplitsAString()
	{
		var tp = new Analyze.TxtParser(Abc);
		tp.InitStr("Мама мила раму, 123 рази... Ма́ма!");
		// In these lists 1 is a plain word, 10 a word holding the combining stress mark, 6 a
		// number, 3 a run of marks, 5 a closing mark and 111 a space. The ! sits at 33 because the
		// stress mark counts as one of the five chars of the word at 28.
		Assert.Equal(new[] { "1:Мама@0", "111: @4", "1:мила@5", "111: @9", "1:раму@10", "3:,@14", "111: @15",
			"6:123@16", "111: @19", "1:рази@20", "3:...@24", "111: @27", "10:Ма́ма@28", "5:!@33" }, Tokens(tp));
		tp.InitStr("так,,"); // the same parser starts over; a run of marks at the end is one token
		Assert.Equal(new[] { "1:так@0", "3:,,@3" }, Tokens(tp));
	}

	[Fact]
	public void ParserKeepsStarsInWordsOnlyInStarMode()
	{
		var tp = new Analyze.TxtParser(Abc);
		tp.InitStrWithStars("*мила* раму");
		// In star mode the stars belong to the word, which is then typed 2 instead of 1.
		Assert.Equal("2:*мила*@0", Tokens(tp)[0]);
		tp.InitStr("*мила* раму"); // the same parser, out of star mode
		Assert.Equal(new[] { "105:*@0", "1:мила@1", "105:*@5", "111: @6", "1:раму@7" }, Tokens(tp));
	}

	[Theory]
	[InlineData("utf-8")]
	[InlineData("utf-16")]
	[InlineData("none")] // UTF-8 without a mark
	public void ParserReadsAFileByItsByteOrderMark(string encoding)
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, "слово ще", encoding == "none" ? new UTF8Encoding(false) : Encoding.GetEncoding(encoding));
		var tp = new Analyze.TxtParser(Abc);
		tp.InitText(path);
		// The offsets are the same for all three encodings, so they count decoded chars, not
		// bytes, and the byte order mark takes no place.
		Assert.Equal(new[] { "1:слово@0", "111: @5", "1:ще@6" }, Tokens(tp));
		tp.Dispose();
		File.Delete(path);
	}

	[Fact]
	public void ParserLooksAheadOnlyIntoTheTextLeftAfterTheLastRefill()
	{
		string path = Path.GetTempFileName();
		// the refill keeps the last 1000 chars and reads 7 more, so "x x x" of the first read follows them
		File.WriteAllText(path, string.Concat(Enumerable.Repeat("x ", 16000)) + "кінець.", Encoding.UTF8);
		var tp = new Analyze.TxtParser(Abc);
		tp.InitText(path);
		// 16000 pairs of "x " fill chars 0 to 31999 and кінець takes 32000 to 32005, so the final
		// period is at 32006.
		Assert.Equal("5:.@32006", Tokens(tp).Last()); // a sentence end, as at the end of any text
		tp.Dispose();
		File.Delete(path);
	}

	[Fact]
	public void SchemaValidationPassesValidAndReportsInvalidAndMalformedDocuments()
	{
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(dir);
		string ns = "http://evlevia.org.ua/e_lib/XMLSchema", xsd = Path.Combine(dir, "s.xsd");
		// The schema allows a single word element of type xs:int; bad.xml breaks that type and
		// broken.xml has a mismatched closing tag, so it is not even well-formed.
		File.WriteAllText(xsd, "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='" + ns +
			"' elementFormDefault='qualified'><xs:element name='word' type='xs:int'/></xs:schema>");
		File.WriteAllText(Path.Combine(dir, "bad.xml"), "<word xmlns='" + ns + "'>п'ять</word>");
		File.WriteAllText(Path.Combine(dir, "broken.xml"), "<word xmlns='" + ns + "'>5</wor>");
		File.WriteAllText(Path.Combine(dir, "good.xml"), "<word xmlns='" + ns + "'>5</word>");
		string report = "";
		Assert.True(Analyze.Xvalid.validTxt(Path.Combine(dir, "good.xml"), xsd, ref report));
		Assert.EndsWith("Validation finished successful", report);
		Assert.False(Analyze.Xvalid.validTxt(Path.Combine(dir, "bad.xml"), xsd, ref report));
		Assert.StartsWith(Path.Combine(dir, "bad.xml"), report);
		Assert.Contains("Validation error", report);
		Assert.Contains(", Рядок:1,", report);
		Assert.EndsWith("Validation finished fail", report);
		Assert.False(Analyze.Xvalid.validTxt(Path.Combine(dir, "broken.xml"), xsd, ref report));
		// A malformed document is reported through the XmlException text instead.
		Assert.Contains("XmlException: ", report);
		Directory.Delete(dir, true);
	}

	[Fact]
	public void PasswordsVerifyOnlyTheRightGuess()
	{
		char[] pw = pwrd.pswrd.Generate();
		Assert.Equal(12, pw.Length);
		// A pswrd rebuilt from nothing but another instance's Hash still verifies the original
		// password.
		var plain = new pwrd.pswrd(new pwrd.pswrd(pw).Hash);
		Assert.True(plain.Verify(pw));
		Assert.False(plain.Verify("wrong".ToCharArray()));
		var salted = new pwrd.pswrd2(pw);
		var restored = new pwrd.pswrd2(salted.Salt, salted.Hash);
		Assert.True(restored.Verify(pw));
		Assert.False(restored.Verify("wrong".ToCharArray()));
		// Two pswrd2 built from the same password give different hashes, so the hash depends on
		// the per-instance Salt that the restore at 351 needs.
		Assert.NotEqual(salted.Hash, new pwrd.pswrd2(pw).Hash);
	}

	[Fact]
	public void StoreRoundTripsBinaryAndSoap()
	{
		string path = Path.GetTempFileName();
		var obj = new System.Collections.Hashtable { { "fontFamily", "Arial" }, { "listSize", 12 } };
		persistobj.store<System.Collections.Hashtable>.BinSaveObj(obj, path);
		Assert.Equal(12, persistobj.store<System.Collections.Hashtable>.BinRestoreObj(path)["listSize"]);
		persistobj.store<System.Collections.Hashtable>.SoapSaveObj(obj, path);
		Assert.Equal("Arial", persistobj.store<System.Collections.Hashtable>.SoapRestoreObj(path)["fontFamily"]);
		// a file that holds another type is refused before that type is rebuilt
		var other = new System.Collections.Specialized.StringCollection { "Arial" };
		persistobj.store<System.Collections.Specialized.StringCollection>.BinSaveObj(other, path);
		// Both stores overwrite the same path, so each restore reads only the latest save.
		Assert.Throws<System.Runtime.Serialization.SerializationException>(() => persistobj.store<System.Collections.Hashtable>.BinRestoreObj(path));
		persistobj.store<System.Collections.Specialized.StringCollection>.SoapSaveObj(other, path);
		Assert.Throws<System.Runtime.Serialization.SerializationException>(() => persistobj.store<System.Collections.Hashtable>.SoapRestoreObj(path));
		File.Delete(path);
	}
}
