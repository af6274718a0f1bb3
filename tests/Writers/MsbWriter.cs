using System.Collections.Generic;
using UnityEngine;

namespace Tests.Writers;

/// <summary>
/// A map layout: four sections (models, events, points, parts), each a name, a count and offsets
/// to records; names inside a record are offsets from the record's start.
/// </summary>
public static class MsbWriter
{
    public static byte[] Write(
        IEnumerable<(string name, int type, string file)> models,
        IEnumerable<(string name, int type, int pointIndex)> events,
        IEnumerable<(string name, Vector3 pos)> points,
        IEnumerable<(string name, int type, int model, Vector3 pos, Vector3 euler, Vector3 scale)> parts)
    {
        var b = new Blob();
        var w = b.W;
        w.Write(0); // size, unread

        Section(b, "MODEL_PARAM_ST", models, m =>
        {
            long at = b.Pos;
            b.Ptr(Blob.Str(m.name), at);
            w.Write(m.type);
            w.Write(0);
            b.Ptr(Blob.Str(m.file), b.Pos);
            w.Write(0);
        });
        Section(b, "EVENT_PARAM_ST", events, e =>
        {
            long at = b.Pos;
            b.Ptr(Blob.SjStr(e.name), at);
            w.Write(0);
            w.Write(e.type);
            w.Write(0);
            b.Ptr(() => { w.Write(0); w.Write(e.pointIndex); w.Write(0L); }, at);
            // Op2: as many ints as the type asks (1 for lights and particles, 2 for audio, at most 0x40).
            b.Ptr(() => { for (int i = 0; i < 0x40; i++) w.Write(i + 1); }, at);
            w.Write(0);
        });
        Section(b, "POINT_PARAM_ST", points, p =>
        {
            b.Ptr(Blob.SjStr(p.name), b.Pos);
            w.Write(new byte[12]);
            b.Vec(p.pos.x, p.pos.y, p.pos.z);
            w.Write(new byte[0x20]);
        });
        Section(b, "PARTS_PARAM_ST", parts, p =>
        {
            b.Ptr(Blob.Str(p.name), b.Pos);
            w.Write(p.type);
            w.Write(0);
            w.Write(p.model);
            w.Write(0);
            b.Vec(p.pos.x, p.pos.y, p.pos.z);
            b.Vec(p.euler.x, p.euler.y, p.euler.z);
            b.Vec(p.scale.x, p.scale.y, p.scale.z);
        });
        return b.Bytes();
    }

    static void Section<T>(Blob b, string name, IEnumerable<T> records, System.Action<T> write)
    {
        var list = new List<T>(records);
        b.Ptr(Blob.Str(name));
        b.W.Write(list.Count);
        foreach (T r in list)
            b.Ptr(() => write(r));
    }
}
