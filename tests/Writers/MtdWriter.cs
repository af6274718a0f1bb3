/*
 * Writes a material definition in a single pass: a fixed header, the shader name, a counted list
 * of constants each tagged with its type name and value, then a counted list of texture parameter
 * names, with zero blocks and marker bytes between fields.
 */
using System.Collections.Generic;

namespace Tests.Writers;

/// <summary>
/// A material definition: a shader file name, constants (bool, int, float or float[2..4] values)
/// and texture parameter names. Strings are length-prefixed; a marker byte then pads to 4.
/// </summary>
public static class MtdWriter
{
    public static byte[] Write(string shader, IEnumerable<(string name, object value)> constants, IEnumerable<string> parameters)
    {
        var b = new Blob();
        var list = new List<(string name, object value)>(constants);
        b.W.Write(0);
        b.W.Write(0); // size, unread
        b.W.Write(new byte[36]);
        b.W.Write(Blob.Ascii("MTD "));
        b.W.Write(new byte[32]);
        Str(b, shader);
        b.W.Write(0); // unknown block of no bytes
        Marker(b);
        b.W.Write(new byte[32]);
        b.W.Write(list.Count);
        foreach (var (name, value) in list)
        {
            b.W.Write(new byte[16]);
            Marker(b);
            Str(b, name);
            // A value of any other type matches no case and writes neither a type name nor a
            // value.
            switch (value)
            {
                case bool v: Str(b, "bool"); b.W.Write(new byte[28]); b.W.Write(v); break;
                case int v: Str(b, "int"); b.W.Write(new byte[28]); b.W.Write(v); break;
                case float v: Str(b, "float"); b.W.Write(new byte[28]); b.W.Write(v); break;
                // The type name carries the array length, so a three-element array is tagged
                // "float3" and writes three floats.
                case float[] v:
                    Str(b, "float" + v.Length);
                    b.W.Write(new byte[28]);
                    foreach (float f in v) b.W.Write(f);
                    break;
            }
            Marker(b);
            b.W.Write(0);
        }
        b.W.Write(0);
        var names = new List<string>(parameters);
        b.W.Write(names.Count);
        foreach (string name in names)
        {
            b.W.Write(new byte[16]);
            Marker(b);
            Str(b, name);
            b.W.Write(0);
            Marker(b);
            b.W.Write(0);
        }
        b.W.Write(new byte[24]);
        return b.Bytes();
    }

    /// <summary>
    /// Writes length-prefixed ASCII and then a marker. Starting 4-aligned, "float" takes 4 + 5
    /// bytes, the zero makes 10, and padding brings it to 12.
    /// </summary>
    static void Str(Blob b, string s)
    {
        b.W.Write(s.Length);
        b.W.Write(Blob.Ascii(s));
        Marker(b);
    }

    static void Marker(Blob b)
    {
        b.W.Write((byte)0);
        b.Align(4);
    }
}
