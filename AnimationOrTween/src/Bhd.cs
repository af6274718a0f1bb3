/*
 * Parses a header that lists named entries, then reads each entry's bytes from data located by a
 * paired Bhd5_FileStreamEntry. FromFile opens the file and passes it to FromStream. FromStream
 * checks the signature, reads the entry count and deserializes one Bhd_StreamEntry per record into
 * Files. PairWithBinary must be called before GetFile. GetFile finds an entry by its plain or .dcx
 * name and has it open data at the paired entry's file and offset plus its own Offset, inflating
 * the data when the .dcx name matched. The opened stream goes to the target type's static
 * FromStream, which builds the result.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

using UnityEngine;

public class Bhd
{
    /// <summary>
    /// Compared byte for byte against the first 12 bytes of the header stream, and the two trailing
    /// zero bytes are part of the match.
    /// </summary>
    static readonly byte[] Signature = new ASCIIEncoding().GetBytes("BHF307D7R6\0\0");
    /// <summary>
    /// Set only by PairWithBinary. GetFile refuses to run while it is null, and its SourceDataFile
    /// and SourceDataOffset locate the data of every entry.
    /// </summary>
    Bhd5_FileStreamEntry _bdt = null;

    private readonly System.Collections.Generic.List<Bhd_EntryBase> _files = new System.Collections.Generic.List<Bhd_EntryBase>();
    public System.Collections.Generic.List<Bhd_EntryBase> Files { get { return _files; } }

    public Bhd() { }

    /// <summary>
    /// Only a missing file is caught and turned into null. A bad signature or any other IOException
    /// from FromStream reaches the caller.
    /// </summary>
    public static Bhd FromFile(string bhdFilename)
    {
        Debug.Log(string.Format("Parsing {0}", bhdFilename));
        try
        {
            using (var fileStream = new FileStream(bhdFilename, FileMode.Open, FileAccess.Read))
                return FromStream(fileStream);
        }
        catch (FileNotFoundException)
        {
            Debug.LogError(string.Format("Bhd: File not found: \"{0}\"", bhdFilename));
        }

        return null;
    }

    public static Bhd FromStream(Stream stream)
    {
        // Taken before any read so each entry gets the position where the header began, which need
        // not be 0 when the stream holds other data first.
        var pos = stream.Position;
        using (var nonClosingStreamWrapper = new NonClosingStreamWrapper(stream))
        using (var reader = new BinaryReader(nonClosingStreamWrapper))
        {
            var retVal = new Bhd();
            var testSig = reader.ReadBytes(Signature.Length);
            for (var i = 0; i < Signature.Length; i++)
                if (Signature[i] != testSig[i])
                    throw new IOException("Invalid signature for BHD file");

            // After the 12-byte signature come 4 skipped bytes, then the entry count 16 bytes past
            // the start, then 12 more skipped bytes, so the first record begins 32 bytes in.
            reader.BaseStream.Seek(4, SeekOrigin.Current);
            var fileCount = reader.ReadInt32();
            reader.BaseStream.Seek(12, SeekOrigin.Current);

            // Records are read back to back, and a count of zero or below reads none.
            for (var i = 0; i < fileCount; i++)
            {
                var e = new Bhd_StreamEntry();
                e.Deserialize(reader, pos);
                retVal.Files.Add(e);
            }

            return retVal;
        }
    }

    public void PairWithBinary(Bhd5_FileStreamEntry bdtEntry)
    {
        _bdt = bdtEntry;
    }

    /// <summary>
    /// Returns null when neither the plain name nor the .dcx name is listed. The bool from GetEntry
    /// tells GetData whether to inflate.
    /// </summary>
    public T GetFile<T>(string filename) where T : class
    {
        if (_bdt == null) throw new System.InvalidOperationException("Binary pairing incomplete!");

        Bhd_StreamEntry entry;
        var compressed = GetEntry(filename, out entry);
        return entry == null ? null : entry.GetData<T>(compressed, _bdt);
    }

    /// <summary>
    /// Returns true only when the .dcx form matched. For example, "a.tpf" also tries "a.tpf.dcx",
    /// and "a.tpf.dcx" also tries "a.tpf". The extension test ignores case, but names are compared
    /// exactly. Each entry is tested against both names, so the first entry in list order that
    /// matches either one wins.
    /// </summary>
    bool GetEntry(string filename, out Bhd_StreamEntry entry)
    {
        var dcxName = string.Empty;
        var ext = Path.GetExtension(filename).ToLower();

        // Since uncompressed DCX files are rare, we have to create a dcx filename
        // manually from the source filename
        if (ext == ".dcx")
        {
            var unDcxName = filename.Substring(0, filename.Length - ".dcx".Length);
            dcxName = filename;
            filename = unDcxName;
        }
        else
        {
            dcxName = filename + ".dcx";
        }

        for (var i = 0; i < Files.Count; ++i)
        {
            if (Files[i].Name == filename)
            {
                // The as cast gives null for an entry that is not a Bhd_StreamEntry, and GetFile
                // then returns null.
                entry = Files[i] as Bhd_StreamEntry;
                return false;
            }

            if (Files[i].Name == dcxName)
            {
                entry = Files[i] as Bhd_StreamEntry;
                return true;
            }
        }

        entry = null;
        return false;
    }
}

public abstract class Bhd_EntryBase
{
    public string Name;

    protected Bhd_EntryBase() { }
}

/// <summary>
/// Entry read from one header record. Its Offset is added to the paired Bhd5 entry's
/// SourceDataOffset.
/// </summary>
class Bhd_StreamEntry : Bhd_EntryBase
{
    public int Offset;

    public Bhd_StreamEntry()
    {
    }

    /// <summary>
    /// Finds T's public static FromStream by reflection, and its return type must be T or a base of
    /// T. The stream is disposed once FromStream returns, so the result must not keep reading from
    /// it. A result that is not a T comes back as null.
    /// </summary>
    public T GetData<T>(bool isCompressed, Bhd5_FileStreamEntry bdt) where T : class
    {
        object data = null;
        using (var stream = GetDataStream(isCompressed, bdt))
        {
            var t = typeof(T);
            var fromStream = t.GetMethod("FromStream",
                BindingFlags.Static | BindingFlags.Public);

            if (fromStream != null && fromStream.ReturnType.IsAssignableFrom(t))
            {
                try
                {
                    data = fromStream.Invoke(null, new object[] { stream });
                }
                catch (Exception ex)
                {
                    // Reflection wraps anything FromStream throws, and rethrowing the inner
                    // exception lets callers catch the parser's own exception type.
                    if (ex is TargetInvocationException)
                        throw ex.InnerException;
                    throw;
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format(
                        "FromStream method not found for type {0}", t));
            }
        }

        return data as T;
    }

    /// <summary>
    /// Uncompressed data comes back as the open FileStream at the entry start, and the caller
    /// disposes it. Compressed data is read fully into a MemoryStream rewound to 0.
    /// </summary>
    Stream GetDataStream(bool isCompressed, Bhd5_FileStreamEntry bdt)
    {
        var dataStream = new FileStream(bdt.SourceDataFile, FileMode.Open, FileAccess.Read);
        dataStream.Position = bdt.SourceDataOffset + Offset;

        if (!isCompressed)
            return dataStream;

        dataStream.Position += 28; // 0x1C - 4byte Compressed Length
        // Big-endian 32-bit length at 0x1C, used as the number of bytes to inflate; bytes 00 01 86
        // A0 give 100000. A set high bit makes the value negative, and it is rejected.
        int len = (dataStream.ReadByte() << 24) | (dataStream.ReadByte() << 16) |
                        (dataStream.ReadByte() << 8) | (dataStream.ReadByte());
        if (len < 0)
        {
            dataStream.Dispose();
            throw new IOException("Invalid decompressed length in DCX header");
        }
        // The compressed payload starts 0x4C bytes into the entry.
        dataStream.Position = bdt.SourceDataOffset + Offset + 76; // 0x4C
        var output = new MemoryStream();
        using (
            var deflateStream = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(dataStream))
        {
            // Chunks are at most 40000 bytes. A length of 0 skips the loop and returns an empty
            // stream. A read of 0 ends the loop early, so the output can be shorter than len.
            var buf = new byte[Math.Min(len, 40000)];
            var remaining = len;
            while (remaining > 0)
            {
                var read = deflateStream.Read(buf, 0, Math.Min(remaining, buf.Length));
                if (read <= 0) break;
                output.Write(buf, 0, read);
                remaining -= read;
            }
        }

        output.Position = 0;
        return output;
    }

    /// <summary>
    /// Record layout is 8 skipped bytes, the 4-byte Offset, 4 skipped bytes, the name read through
    /// ReadStrFromAddress with the header's start position, then 4 skipped bytes.
    /// </summary>
    public void Deserialize(BinaryReader reader, long rootPos)
    {
        reader.BaseStream.Seek(8, SeekOrigin.Current); // Padding
        Offset = reader.ReadInt32();
        reader.BaseStream.Seek(4, SeekOrigin.Current); // Compressed Size
        Name = reader.ReadStrFromAddress(rootPos);
        reader.BaseStream.Seek(4, SeekOrigin.Current); // Padding
    }
}
