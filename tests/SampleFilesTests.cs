using System;
using System.IO;
using Xunit;

public static class Repo
{
	/// <summary>The shipped dictionary/ folder, with a trailing separator as dictlib expects.</summary>
	public static string Dictionary
	{
		get
		{
			string d = Path.GetDirectoryName(typeof(Repo).Assembly.Location);
			while (!File.Exists(Path.Combine(d, "dict.slnx"))) d = Path.GetDirectoryName(d);
			return Path.Combine(d, "dictionary") + Path.DirectorySeparatorChar;
		}
	}
}

public class SampleFilesTests
{
	// SAMPLE_WRITE=1 rewrites the shipped files from the writer instead of comparing them.
	[Fact]
	public void ShippedSampleIsWhatTheWriterWrites()
	{
		if (Environment.GetEnvironmentVariable("SAMPLE_WRITE") == "1")
		{
			SampleDictionary.Write(Repo.Dictionary);
			return;
		}
		string tmp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		SampleDictionary.Write(tmp);
		foreach (string f in Directory.GetFiles(tmp, "*", SearchOption.AllDirectories))
			Assert.Equal(File.ReadAllBytes(f), File.ReadAllBytes(Repo.Dictionary + f.Substring(tmp.Length + 1)));
		Directory.Delete(tmp, true);
	}
}
