/*
 * Reads and writes a two-file archive: a .bhd5 header of hashed entry records and a .bdt file
 * holding their bytes. Deserialize opens the header, and ParseStream checks its signature and
 * version. ParseStream then follows each table descriptor to its 16-byte records, turning each
 * into a Bhd5_FileStreamEntry that keeps the .bdt path, size and offset. GetFile hashes a name and
 * its .dcx form, scans Entries and has the match open its data, inflating it for a .dcx match,
 * before T's static FromStream parses it. Serialize copies each entry's bytes from its source file
 * into a new data file, grouped into hash buckets chosen by ModSortEntries.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

using UnityEngine;

[Serializable]
public class Bhd5
{
    // Header
    const int MainHeaderSize = 24;
    /// <summary>
    /// The first 4 bytes of the header must match these exactly.
    /// </summary>
    public static readonly byte[] Signature = new ASCIIEncoding().GetBytes("BHD5");

    // Table
    const int TableSize = 8;

    // Entries
    const int EntrySize = 16;

    /// <summary>
    /// Deserialize appends these extensions to a base path, so "data/x" opens data/x.bhd5.
    /// Serialize instead replaces the extension of the path it is given.
    /// </summary>
    public const string HeaderExt = ".bhd5";
    public const string DataExt = ".bdt";
    /// <summary>
    /// Written as the first 12 bytes of the data file, followed by a 4-byte zero, so payloads start
    /// at offset 16.
    /// </summary>
    public static readonly byte[] Signature_Bdt = new ASCIIEncoding().GetBytes("BDF307D7R6\0\0");

    /// <summary>
    /// Filled by ParseStream in table order, then record order. Lookups scan it linearly, and
    /// Serialize sorts it into buckets.
    /// </summary>
    public readonly System.Collections.Generic.List<Bhd5_EntryBase> Entries = new System.Collections.Generic.List<Bhd5_EntryBase>();

    public Bhd5() { }

    /// <summary>
    /// Returns null when the header is missing or fails to parse, and any entries read before the
    /// failure are dropped along with the instance.
    /// </summary>
    public static Bhd5 FromFile(string absolutePath)
    {
        var retVal = new Bhd5();
        return retVal.Deserialize(absolutePath) ? retVal : null;
    }

    /// <summary>
    /// Returns null when no hash matches. The bool decides whether the bytes are inflated as DCX.
    /// </summary>
    public T GetFile<T>(string filename) where T : class
    {
        Bhd5_FileStreamEntry entry;
        var compressed = GetEntry(filename, out entry);
        return entry == null ? null : entry.GetData<T>(compressed);
    }

    /// <summary>
    /// Drops the compressed flag and returns only the matched entry, or null.
    /// </summary>
    public Bhd5_FileStreamEntry GetEntry(string filename)
    {
        Bhd5_FileStreamEntry entry;
        GetEntry(filename, out entry);
        return entry;
    }

    /// <summary>
    /// Hashes both the plain and the .dcx form with GetHash, which lowercases first, so lookup
    /// ignores case. Returns true only for a match on the .dcx form. Each entry is checked against
    /// both hashes, so the first entry in list order that matches either one wins. Different names
    /// that share a hash cannot be told apart.
    /// </summary>
    bool GetEntry(string filename, out Bhd5_FileStreamEntry entry)
    {
        uint hash = 0;
        uint dcxHash = 0;

        var ext = Path.GetExtension(filename).ToLower();

        // Since uncompressed DCX files are rare, we have to create a dcx filename
        // manually from the source filename
        if (ext == ".dcx")
        {
            var unDcxName = filename.Substring(0, filename.Length - ".dcx".Length);
            hash = unDcxName.GetHash();
            dcxHash = filename.GetHash();
        }
        else
        {
            hash = filename.GetHash();
            dcxHash = (filename + ".dcx").GetHash();
        }

        for (var i = 0; i < Entries.Count; ++i)
        {
            if (Entries[i].Hash == hash)
            {
                entry = Entries[i] as Bhd5_FileStreamEntry;
                return false;
            }

            if (Entries[i].Hash == dcxHash)
            {
                entry = Entries[i] as Bhd5_FileStreamEntry;
                return true;
            }
        }

        entry = null;
        return false;
    }

    /// <summary>
    /// Opens only base path + .bhd5. The .bdt path is just recorded on each entry, so a missing
    /// data file shows up later, when an entry's data is read. Any exception thrown by ParseStream
    /// becomes false.
    /// </summary>
    public bool Deserialize(string absolutePath)
    {
        Debug.Log(string.Format("Parsing {0}", absolutePath));
        try
        {
            using (var bhd5FileStream = new FileStream(absolutePath + HeaderExt, FileMode.Open, FileAccess.Read))
            {
                bool retVal = true;
                try
                {
                    ParseStream(bhd5FileStream, absolutePath + DataExt);
                }
                catch
                {
                    retVal = false;
                }
                return retVal;
            }
        }
        catch (DirectoryNotFoundException)
        {
            Debug.LogError(string.Format("Bhd5: Directory not found for \"{0}\"", absolutePath));
        }
        catch (FileNotFoundException)
        {
            Debug.LogError(string.Format("Bhd5: File not found: \"{0}\"", absolutePath));
        }
        return false;
    }

    /// <summary>
    /// The header is a 4-byte signature, 4 more bytes, then little-endian version (must be 1), file
    /// size, table count (must be non-zero) and hash table position, 24 bytes in all. The table
    /// descriptors follow straight after.
    /// </summary>
    private void ParseStream(Stream stream, string sourceFile)
    {
        var sig = new byte[Signature.Length];
        var count = stream.Read(sig, 0, Signature.Length);

        if (count != Signature.Length)
            throw new EndOfStreamException("EOF during signature");

        for (var i = 0; i < sig.Length; i++)
            if (sig[i] != Signature[i])
                throw new IOException("Invalid Signature for BHD5 File");

        var endCheckBytes = new byte[4];
        var countLE = stream.Read(endCheckBytes, 0, 4);

        if (countLE != 4)
            throw new EndOfStreamException("EOF during endian check");

        var endCheck = (uint) ((endCheckBytes[0] << 24) | (endCheckBytes[1] << 16) | (endCheckBytes[2] << 8) |
                               endCheckBytes[3]);

        using (var nonClosingStreamWrapper = new NonClosingStreamWrapper(stream))
        using (var reader = new BinaryReader(nonClosingStreamWrapper))
        {
            uint version = reader.ReadUInt32();

            if (version != 1)
                throw new IOException("Invalid Version for BHD5 File");

            uint filesize = reader.ReadUInt32();
            uint tableCount = reader.ReadUInt32();

            if (tableCount == 0)
                throw new IOException("Archive reporting zero tables");

            uint hashtable_pos = reader.ReadUInt32();

            // Each 8-byte descriptor holds an entry count and an absolute entry offset. The reader
            // jumps to that offset, reads the 16-byte records, then returns so the next descriptor
            // is read in sequence.
            for (var j = 0; j < tableCount; j++)
            {
                int entryCount = reader.ReadInt32();
                int entryPos = reader.ReadInt32();
                long savedPos = reader.BaseStream.Position;
                reader.BaseStream.Position = entryPos;

                for (var i = 0; i < entryCount; i++)
                {
                    var entry = new Bhd5_FileStreamEntry();
                    entry.Deserialize(reader, sourceFile);
                    Entries.Add(entry);
                }

                reader.BaseStream.Position = savedPos;
            }
        }
    }

    /// <summary>
    /// Both output files are created before any entry's bytes are read from its SourceDataFile, so
    /// neither output may be the file the entries read from. Writes the header fields, then one
    /// descriptor per bucket, then one record per entry while appending that entry's bytes to the
    /// data file.
    /// </summary>
    internal void Serialize(string path)
    {
        string headerPath = Path.ChangeExtension(path, HeaderExt);
        string dataPath = Path.ChangeExtension(path, DataExt);

        // sort entries by hash
        var buckets = ModSortEntries();

        using (var headerFileStream = new FileStream(headerPath, FileMode.Create, FileAccess.Write))
        using (var headerStream = new BinaryWriter(headerFileStream))
        using (var dataFileStream = new FileStream(dataPath, FileMode.Create, FileAccess.Write))
        using (var dataStream = new BinaryWriter(dataFileStream))
        {
            dataStream.Write(Signature_Bdt);
            dataStream.Write(0); // Dummy filesize at 0x0C

            headerStream.Write(Signature);
            // Stored as the little-endian int 255, filling the 4 bytes that ParseStream reads
            // after the signature.
            headerStream.Write(0xFF);
            headerStream.Write(1);
            long fileSizePosition = headerFileStream.Position;
            // Placeholder at offset 12, overwritten at the end with the total length of the
            // header.
            headerStream.Write(0); // Dummy Filesize, filled later
            headerStream.Write(buckets.Count); // TableCount
            headerStream.Write(MainHeaderSize); // HashtablePosition

            // Descriptors take 8 bytes per bucket starting at 24, and the entry records come after
            // them. Each descriptor points at its bucket's first record; for example, buckets
            // holding 2, 0 and 1 entries get offsets 48, 80 and 80.
            var hashTablePos = buckets.Count * TableSize;
            int j = 0;
            for (var i = 0; i < buckets.Count; ++i)
            {
                Bhd5_Bucket bucket = buckets[i];
                headerStream.Write(bucket.Entries.Count);
                headerStream.Write(MainHeaderSize + hashTablePos + (j * EntrySize) /* EntriesBegin */);
                j += bucket.Entries.Count;
            }

            // Matches the 16-byte preamble already written to the data file.
            long dataPos = 16; // BDT Preamble

            // Entries are written in sorted bucket order, which matches the descriptor offsets
            // computed above.
            for (var i = 0; i < buckets.Count; ++i)
            {
                Bhd5_Bucket bucket = buckets[i];
                for (var e = 0; e < bucket.Entries.Count; ++e)
                {
                    Bhd5_EntryBase file = bucket.Entries[e];
                    byte[] data = file.Serialize();

                    headerStream.Write(file.Hash);
                    headerStream.Write(data.Length);
                    headerStream.Write(dataPos);

                    // Pads each payload to a 16-byte boundary, and adds a full 16 when it is
                    // already aligned. At dataPos 16, 20 bytes give padding 12 and the next
                    // position 48, while 32 bytes give padding 16 and the next position 64.
                    long padding = 16 - ((dataPos + data.Length) % 16);
                    dataPos += data.Length + padding;
                    dataStream.Write(data);
                    dataStream.Write(new byte[padding]);
                }
            }

            // The header's final length is written back into the placeholder as an int.
            long tableEndPos = headerFileStream.Position;
            headerFileStream.Position = fileSizePosition;
            headerStream.Write((int) tableEndPos); // TotalSize
        }
    }

    /// <summary>
    /// Holds the entries whose Hash modulo the bucket count equals Index, and sorting orders
    /// buckets by Index.
    /// </summary>
    class Bhd5_Bucket : IComparable<Bhd5_Bucket>
    {
        internal readonly int Index;
        internal readonly System.Collections.Generic.List<Bhd5_EntryBase> Entries = new System.Collections.Generic.List<Bhd5_EntryBase>();

        internal Bhd5_Bucket(int index)
        {
            Index = index;
        }

        #region IComparable<Bhd5_Bucket> Members

        public int CompareTo(Bhd5_Bucket other)
        {
            return Index.CompareTo(other.Index);
        }

        #endregion
    }

    /// <summary>
    /// Tries moduli from max(1, entries/6) upward, rebuilding the buckets each time, until no
    /// bucket holds more than 17 entries. For example, 60 entries start at modulus 10, and if any
    /// bucket reaches 18, modulus 11 is tried. With no entries the loop never runs and no buckets
    /// are returned.
    /// </summary>
    System.Collections.Generic.List<Bhd5_Bucket> ModSortEntries()
    {
        var initialCap = Math.Max(1, Entries.Count / 6);

        int bucketIndex;

        var buckets = new System.Collections.Generic.List<Bhd5_Bucket>();
        int maxEntryCount = 0;
        int maxHash = -1;
        var writtenHashIndexes = new System.Collections.Generic.List<int>();
        for (int i = initialCap; (buckets.Count == 0 && Entries.Count > 0) || maxEntryCount > 17; ++i)
        {
            buckets.Clear();
            maxEntryCount = 0;
            // Ends as the last modulus tried minus 1, which is the highest possible bucket index.
            maxHash = i - 1;
            writtenHashIndexes.Clear();

            foreach (Bhd5_EntryBase entry in Entries)
            {
                bucketIndex = (int) (entry.Hash % i);
                Bhd5_Bucket matchingBucket = GetOrCreateBucketByIndex(bucketIndex, buckets);
                matchingBucket.Entries.Add(entry);
                maxEntryCount = Math.Max(maxEntryCount, matchingBucket.Entries.Count);
                writtenHashIndexes.Add(bucketIndex);
            }
        }

        // Add blank buckets
        for (int i = 0; i <= maxHash; ++i)
        {
            // Empty buckets fill every unused index, so after sorting descriptor k is bucket k for
            // each k below the modulus.
            if (writtenHashIndexes.Contains(i)) continue;

            GetOrCreateBucketByIndex(i, buckets);
        }

        buckets.Sort();
        return buckets;
    }

    /// <summary>
    /// Searches linearly by Index and appends a new empty bucket when none matches.
    /// </summary>
    Bhd5_Bucket GetOrCreateBucketByIndex(int index, System.Collections.Generic.List<Bhd5_Bucket> buckets)
    {
        Bhd5_Bucket matchingBucket = null;
        for (int i = 0; i < buckets.Count; ++i)
        {
            if (buckets[i].Index != index) continue;
            matchingBucket = buckets[i];
            break;
        }

        if (matchingBucket != null) return matchingBucket;

        matchingBucket = new Bhd5_Bucket(index);
        buckets.Add(matchingBucket);
        return matchingBucket;
    }
}

/// <summary>
/// Hash is what lookups and bucketing use to identify an entry.
/// </summary>
public abstract class Bhd5_EntryBase
{
    #region Properties

    public abstract string Name { get; protected set; }

    public uint Hash { get; protected set; }

    #endregion

    #region Methods

    public abstract byte[] Serialize();

    #endregion
}

/// <summary>
/// Entry whose bytes are SourceDataSize bytes long, stored in SourceDataFile at SourceDataOffset.
/// </summary>
public class Bhd5_FileStreamEntry : Bhd5_EntryBase
{
    string _name;

    public Bhd5_FileStreamEntry() { }

    /// <summary>
    /// The getter returns a set name first, then a name looked up from Hash (cached once found),
    /// and otherwise the hash in decimal, which is not cached. The setter recomputes Hash so the
    /// name and hash agree.
    /// </summary>
    public override string Name
    {
        get
        {
            if (!string.IsNullOrEmpty(_name))
                return _name;

            var name = Bhd5HashLookup.GetHumanReadableName(Hash);
            if (!string.IsNullOrEmpty(name))
            {
                _name = name;
                return name;
            }

            return Hash.ToString();
        }
        protected set
        {
            _name = value;
            Hash = _name.GetHash();
        }
    }

    internal string SourceDataFile { get; set; }

    internal int SourceDataSize { get; private set; }

    internal long SourceDataOffset { get; private set; }

    /// <summary>
    /// Same contract as in Bhd_StreamEntry: T needs a public static FromStream(Stream) that returns
    /// T or a base of T. The stream is disposed after FromStream returns, and the inner exception
    /// of a TargetInvocationException is rethrown.
    /// </summary>
    internal T GetData<T>(bool isCompressed) where T : class
    {
        object data = null;
        using (var stream = GetDataStream(isCompressed))
        {
            var t = typeof (T);
            var fromStream = t.GetMethod("FromStream",
                BindingFlags.Static | BindingFlags.Public);

            if (fromStream != null && fromStream.ReturnType.IsAssignableFrom(t))
            {
                try
                {
                    data = fromStream.Invoke(null, new object[] {stream});
                }
                catch (Exception ex)
                {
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
    /// Non-DCX data comes back as the open FileStream at SourceDataOffset, and the caller disposes
    /// it. DCX data reads the big-endian length at 0x1C, inflates from 0x4C and returns a rewound
    /// MemoryStream, which is shorter than that length if the inflater ends early.
    /// </summary>
    private Stream GetDataStream(bool isDcx)
    {
        var dataStream = new FileStream(SourceDataFile, FileMode.Open, FileAccess.Read);
        dataStream.Position = SourceDataOffset;

        if (!isDcx)
            return dataStream;

        dataStream.Position += 28; // 0x1C - 4byte Compressed Length
        int len = (dataStream.ReadByte() << 24) | (dataStream.ReadByte() << 16) |
                       (dataStream.ReadByte() << 8) | (dataStream.ReadByte());
        if (len < 0)
        {
            dataStream.Dispose();
            throw new IOException("Invalid decompressed length in DCX header");
        }
        dataStream.Position = SourceDataOffset + 76; // 0x4C
        var output = new MemoryStream();
        using (
            var deflateStream = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(dataStream))
        {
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
    /// Reads one 16-byte record: a uint hash, an int size and a long offset. A zero hash or zero
    /// size throws with the hex offset of that field.
    /// </summary>
    public void Deserialize(BinaryReader reader, string sourceFile)
    {
        SourceDataFile = sourceFile;
        Hash = reader.ReadUInt32();

        if (Hash == 0)
            throw new IOException(string.Format("0x{0:X4}: Empty hash", reader.BaseStream.Position - 4));

        SourceDataSize = reader.ReadInt32();

        if (SourceDataSize == 0)
            throw new IOException(string.Format("0x{0:X4}: Zero size", reader.BaseStream.Position - 4));

        SourceDataOffset = reader.ReadInt64();
    }

    /// <summary>
    /// Copies the payload from the source data file. ReadBytes returns fewer bytes at end of file,
    /// and Bhd5.Serialize records the length actually read.
    /// </summary>
    public override byte[] Serialize()
    {
        using (var binData = new FileStream(SourceDataFile, FileMode.Open, FileAccess.Read))
        using (var binDataReader = new BinaryReader(binData))
        {
            binData.Position = SourceDataOffset;
            return binDataReader.ReadBytes(SourceDataSize);
        }
    }
}
