using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using mfdb;

/// <summary>
/// Writes the dictionary file formats as the mfdb readers read them: the CFHead header, hashed
/// files (bucket table of Int32 HashPointer, UInt16 qty, UInt16 Length at root), record files
/// (Int32 length, flag byte 0, typed fields; order table at root) with their CHashDB index, and
/// ordered lists (Int32 id, Int16 value at root). Buckets are chosen by CHashDB's own functions.
/// </summary>
public static class DictWriter
{
	public const string Small = "абвгґдеєжзиіїйклмнопрстуфхцчшщьюя";
	public const string Caps = "АБВГҐДЕЄЖЗИІЇЙКЛМНОПРСТУФХЦЧШЩЬЮЯ";
	public const int MorphSign = 3721244, IndexSign = 3721245, RecordSign = 3721246;
	static readonly CHashDB hash = new CHashDB();

	public static int TextBucket(string key, int hashSize) { return hash.chash(key.ToCharArray(), hashSize); }
	public static int IntBucket(long key, int hashSize) { return (int)hash.ihash(key, hashSize); }

	/// <summary>The order prepcmp gives in a file without a type table: letters by alphabet.</summary>
	public static string SortKey(string s)
	{
		var sb = new StringBuilder();
		foreach (char c in s)
		{
			int i = Small.IndexOf(char.ToLowerInvariant(c));
			if (i >= 0) sb.Append((char)(i + 1));
		}
		return sb.ToString();
	}

	static int HeaderSize(byte[] types) { return 22 * 4 + (types != null ? 4 + types.Length : 0) + 8 + Small.Length * 4 + 22; }

	static byte[] File(int sign, int root, int tsize, int hashSize, int dataOffset, byte[] types, ushort index, byte[] body)
	{
		var ms = new MemoryStream();
		var w = new BinaryWriter(ms, Encoding.Unicode);
		int[] head = new int[22];
		head[0] = sign; head[1] = 1; head[5] = HeaderSize(types) + body.Length; head[6] = root; head[7] = tsize;
		head[8] = hashSize; head[9] = dataOffset;
		foreach (int v in head) w.Write(v);
		if (types != null) { w.Write((ushort)types.Length); w.Write(index); w.Write(types); }
		w.Write(1058); w.Write(Small.Length);
		for (int i = 0; i < Small.Length; i++) { w.Write(Small[i]); w.Write(Caps[i]); }
		w.Write("18.12.2026\0".ToCharArray());
		w.Write(body);
		w.Flush();
		return ms.ToArray();
	}

	/// <summary>A hashed file: one byte block per bucket, each with its record count.</summary>
	public static byte[] HashFile(int sign, byte[] types, ushort index, IList<KeyValuePair<int, byte[]>> buckets)
	{
		int start = HeaderSize(types), table = buckets.Count * 8;
		var body = new BinaryWriter(new MemoryStream());
		int at = start + table;
		foreach (var b in buckets) { body.Write(at); body.Write((ushort)b.Key); body.Write((ushort)b.Value.Length); at += b.Value.Length; }
		foreach (var b in buckets) body.Write(b.Value);
		return File(sign, start, buckets.Count, buckets.Count, 0, types, index, ((MemoryStream)body.BaseStream).ToArray());
	}

	static void Field(BinaryWriter w, byte type, object v)
	{
		switch (type)
		{
			case 1: w.Write(Convert.ToSByte(v)); break;
			case 2: w.Write(Convert.ToByte(v)); break;
			case 3: w.Write(Convert.ToInt16(v)); break;
			case 4: w.Write(Convert.ToUInt16(v)); break;
			case 5: w.Write(Convert.ToInt32(v)); break;
			case 6: w.Write(Convert.ToUInt32(v)); break;
			case 7: w.Write(Convert.ToInt64(v)); break;
			case 8: w.Write(Convert.ToUInt64(v)); break;
			case 9: w.Write(((byte[])v).Length); w.Write((byte[])v); break;
			default: string s = (string)v; w.Write(s.Length); w.Write((s + "\0").ToCharArray()); break;
		}
	}

	/// <summary>
	/// A record file (path.rdb) and its index over column key (index.hdb, or path.hdb); text keys
	/// are hashed in capitals, as CDataIndex looks them up.
	/// </summary>
	public static void Table(string path, byte[] types, ushort key, int hashSize, IEnumerable<object[]> rows, string index = null)
	{
		var data = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
		var offsets = new List<int>();
		var buckets = Enumerable.Range(0, hashSize).Select(i => new List<int>()).ToArray();
		foreach (object[] row in rows)
		{
			var rec = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
			rec.Write((byte)0);
			for (int i = 0; i < types.Length; i++) Field(rec, types[i], row[i]);
			byte[] r = ((MemoryStream)rec.BaseStream).ToArray();
			int at = (int)data.BaseStream.Position;
			offsets.Add(at);
			data.Write(r.Length + 4); data.Write(r);
			object k = row[key];
			buckets[k is string ? TextBucket(((string)k).ToUpperInvariant(), hashSize) : IntBucket(Convert.ToInt64(k), hashSize)].Add(at);
		}
		foreach (int o in offsets) data.Write(o);
		byte[] body = ((MemoryStream)data.BaseStream).ToArray();
		int start = HeaderSize(types);
		System.IO.File.WriteAllBytes(path + ".rdb", File(RecordSign, start + body.Length - offsets.Count * 4, offsets.Count, 0, start, types, key, body));
		System.IO.File.WriteAllBytes((index ?? path) + ".hdb", HashFile(IndexSign, types, key,
			buckets.Select(b => new KeyValuePair<int, byte[]>(b.Count, Ints(b))).ToList()));
	}

	public static byte[] Ints(IEnumerable<int> v)
	{
		var w = new BinaryWriter(new MemoryStream());
		foreach (int i in v) w.Write(i);
		return ((MemoryStream)w.BaseStream).ToArray();
	}

	/// <summary>An ordered list: ids in the order the caller gives.</summary>
	public static void OrderList(string path, IList<int> ids)
	{
		var w = new BinaryWriter(new MemoryStream());
		foreach (int id in ids) { w.Write(id); w.Write((short)0); }
		System.IO.File.WriteAllBytes(path, File(MorphSign, HeaderSize(null), ids.Count, 0, 0, null, 0, ((MemoryStream)w.BaseStream).ToArray()));
	}
}
