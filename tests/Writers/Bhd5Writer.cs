using System.Collections.Generic;
using System.IO;

namespace Tests.Writers;

/// <summary>
/// A root archive: folder/baseName.bhd5 (one hash table of name hash, size, offset) and
/// folder/baseName.bdt (the data). A dcx file is compressed and stored under name + ".dcx".
/// </summary>
public static class Bhd5Writer
{
    public static void Write(string folder, string baseName, IEnumerable<(string name, byte[] bytes, bool dcx)> files)
    {
        var bdt = new Blob();
        bdt.W.Write(Blob.Ascii("BDF307D7R6\0\0"));
        bdt.W.Write(0);
        var entries = new List<(uint hash, int size, long offset)>();
        foreach (var (name, bytes, dcx) in files)
        {
            byte[] data = dcx ? DcxWriter.Compress(bytes) : bytes;
            string stored = dcx && !name.EndsWith(".dcx") ? name + ".dcx" : name;
            entries.Add((stored.GetHash(), data.Length, bdt.Pos));
            bdt.W.Write(data);
            bdt.Align(16);
        }

        var bhd = new Blob();
        bhd.W.Write(Blob.Ascii("BHD5"));
        bhd.W.Write(0xFF);
        bhd.W.Write(1);
        bhd.W.Write(32 + entries.Count * 16); // file size
        bhd.W.Write(1); // one table
        bhd.W.Write(24);
        bhd.W.Write(entries.Count);
        bhd.W.Write(32);
        foreach (var (hash, size, offset) in entries)
        {
            bhd.W.Write(hash);
            bhd.W.Write(size);
            bhd.W.Write(offset);
        }

        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, baseName + ".bhd5"), bhd.Bytes());
        File.WriteAllBytes(Path.Combine(folder, baseName + ".bdt"), bdt.Bytes());
    }
}
