using System.Collections.Generic;

namespace Tests.Writers;

/// <summary>
/// An animation table: the skeleton's file name and (animation id, file name) pairs. The reader
/// drops the last three characters of a name ("a00_0000.hkxwin" gives "a00_0000.hkx"); a null
/// name writes an entry the reader skips.
/// </summary>
public static class TaeWriter
{
    public static byte[] Write(string skeleton, IEnumerable<(int id, string file)> anims)
    {
        var list = new List<(int id, string file)>(anims);
        var b = new Blob();
        var w = b.W;
        w.Write(Blob.Ascii("TAE "));
        w.Write(new byte[80]);
        w.Write(list.Count); // at 84
        b.Ptr(() =>
        {
            foreach (var (id, file) in list)
            {
                w.Write(id);
                b.Ptr(() =>
                {
                    w.Write(new byte[24]);
                    b.Ptr(() =>
                    {
                        w.Write(file == null ? 1 : 0);
                        b.Ptr(() => b.Ptr(Blob.WStr(file ?? "")));
                    });
                });
            }
        });
        w.Write(new byte[56]);
        b.Ptr(() => { b.Ptr(Blob.WStr(skeleton)); w.Write(0); }); // at 148
        return b.Bytes();
    }
}
