/*
 * Parses a BND3 container from a stream into a list of entries, each holding an id, a Shift-JIS
 * name and a copy of its bytes. Names and data are found by offsets from the position where the
 * container starts, and the caller's stream is left open. GetFile picks an entry by id or by file
 * name, then turns its bytes into the requested type by calling that type's public static
 * FromStream on a memory stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

/// <summary>
/// A BND3 binder: files kept in memory, taken out by id or by file name.
/// </summary>
public class Bnd
{
    static readonly byte[] Signature = new ASCIIEncoding().GetBytes("BND3");

    private readonly List<Bnd_Entry> _files = new List<Bnd_Entry>();

    public static Bnd FromStream(Stream stream)
    {
        long rootPos = stream.Position;
        // The wrapper lets the reader be disposed without closing the caller's stream.
        using (var nonClosingStreamWrapper = new NonClosingStreamWrapper(stream))
        using (var reader = new BinaryReader(nonClosingStreamWrapper))
        {
            var retVal = new Bnd();
            // A stream shorter than four bytes gives a shorter array, which fails the same check.
            var testSig = reader.ReadBytes(Signature.Length);
            for (var i = 0; i < Signature.Length; i++)
                if (testSig.Length != Signature.Length || Signature[i] != testSig[i])
                    throw new IOException("Invalid signature for BND file");

            reader.BaseStream.Seek(8, SeekOrigin.Current); // Version
            int format = reader.ReadInt32();
            int fileCount = reader.ReadInt32();
            reader.BaseStream.Seek(12, SeekOrigin.Current); // End of headers, padding

            for (var i = 0; i < fileCount; i++)
            {
                reader.BaseStream.Seek(4, SeekOrigin.Current); // Flags
                int size = reader.ReadInt32();
                int offset = reader.ReadInt32();
                var entry = new Bnd_Entry { Id = reader.ReadInt32() };
                // Name offsets are relative to rootPos, where the container began, not to the
                // start of the stream.
                entry.Name = reader.ReadShiftJisStrFromAddress(rootPos);
                // Only format 0x74 has the extra four-byte field in each entry record. For any
                // other value the record ends here.
                if (format == 0x74)
                    reader.BaseStream.Seek(4, SeekOrigin.Current); // Uncompressed size

                long back = reader.BaseStream.Position;
                reader.BaseStream.Position = rootPos + offset;
                entry.Data = reader.ReadBytes(size);
                reader.BaseStream.Position = back;
                retVal._files.Add(entry);
            }

            return retVal;
        }
    }

    public T GetFile<T>(int id) where T : class
    {
        // Find returns null when no id matches, and GetData then returns null. With duplicate ids,
        // the first entry wins.
        return GetData<T>(_files.Find(f => f.Id == id));
    }

    /// <summary>
    /// Matches the file name part of the entries' paths, whichever slash they use.
    /// </summary>
    public T GetFile<T>(string name) where T : class
    {
        return GetData<T>(_files.Find(f => FileName(f.Name) == FileName(name)));
    }

    static string FileName(string path)
    {
        return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
    }

    static T GetData<T>(Bnd_Entry entry) where T : class
    {
        if (entry == null)
            return null;

        var t = typeof(T);
        var fromStream = t.GetMethod("FromStream", BindingFlags.Static | BindingFlags.Public);
        // A FromStream whose return type is T or a base of T passes this check. The later `as T`
        // still yields null if the returned object is not a T.
        if (fromStream == null || !fromStream.ReturnType.IsAssignableFrom(t))
            throw new InvalidOperationException(string.Format("FromStream method not found for type {0}", t));

        using (var stream = new MemoryStream(entry.Data))
        {
            try
            {
                return fromStream.Invoke(null, new object[] { stream }) as T;
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the exception raised inside FromStream instead of the reflection
                // wrapper. Throwing it this way resets its stack trace.
                throw ex.InnerException;
            }
        }
    }

    class Bnd_Entry
    {
        public int Id;
        public string Name;
        public byte[] Data;
    }
}
