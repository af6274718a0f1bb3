using System.Collections.Generic;

namespace Tests.Writers;

/// <summary>
/// A BND3 binder of (id, name, bytes); names are often full paths with backslashes. Format 0x54
/// has five ints an entry, 0x74 six (the last the uncompressed size).
/// </summary>
public static class Bnd3Writer
{
    public static byte[] Write(IEnumerable<(int id, string name, byte[] bytes)> files, int format = 0x54)
    {
        var list = new List<(int id, string name, byte[] bytes)>(files);
        var b = new Blob();
        b.W.Write(Blob.Ascii("BND307D7R6\0\0"));
        b.W.Write(format);
        b.W.Write(list.Count);
        b.W.Write(32 + list.Count * (format == 0x74 ? 24 : 20)); // end of the entry headers
        b.W.Write(0L);
        foreach (var (id, name, bytes) in list)
        {
            b.W.Write(0x40);
            b.W.Write(bytes.Length);
            b.Ptr(bytes);
            b.W.Write(id);
            b.Ptr(Blob.SjStr(name));
            if (format == 0x74)
                b.W.Write(bytes.Length);
        }
        return b.Bytes();
    }
}
