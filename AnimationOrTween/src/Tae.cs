/*
 * Reads an animation table stream into a skeleton filename and a map from animation id to
 * animation filename, then resolves those names against a directory. FromStream records its
 * starting position and adds every offset in the header and table to it. It jumps out to read each
 * string and restores the table cursor after every entry. GetValidFilenames needs
 * AnimIds2Filenames already filled by FromStream.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Tae
{
    private static readonly byte[] Signature = new ASCIIEncoding().GetBytes("TAE ");

    public string SkeletonFilename { get; private set; }

    /// <summary>
    /// Ids whose target has a non-zero first field are absent; ids whose string is empty or starts
    /// with 0x01 map to an empty string.
    /// </summary>
    public Dictionary<int, string> AnimIds2Filenames;
    /// <summary>
    /// Returns null only for a missing file; a bad signature or other failure reaches the caller.
    /// </summary>
    public static Tae FromFile(string filename)
    {
        Debug.Log(string.Format("Parsing {0}", filename));
        try
        {
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                return FromStream(file);
            }
        }
        catch (FileNotFoundException)
        {
            Debug.LogError(string.Format("Tae: File not found: \"{0}\"", filename));
        }
        return null;
    }
    public static Tae FromStream(Stream stream)
    {
        // Taken before any read, so that every stored offset can be added to it wherever the table
        // sits in the stream.
        long startPos = stream.Position;
        using (var wrappedStream = new NonClosingStreamWrapper(stream))
        using (var reader = new BinaryReader(wrappedStream))
        {
            var ret = new Tae();

            byte[] signature = reader.ReadBytes(Signature.Length);
            for (int i = 0; i < signature.Length; i++) if (signature[i] != Signature[i]) throw new IOException("Invalid Signature for TAE File");

            reader.BaseStream.Seek(8, SeekOrigin.Current); // Platform, Big Endian (4 bytes), Version.

            reader.BaseStream.Seek(4, SeekOrigin.Current); // null (always? not good for modding, but fine)
            reader.BaseStream.Seek(68, SeekOrigin.Current); // unk68. Usually same value of file size, but not when the file grows enough. So maybe padding?

            // The 4 signature bytes plus 8, 4 and 68 skipped bytes place the count at byte 84 and
            // the table offset at byte 88.
            int animFilenameSectionCount = reader.ReadInt32();
            int animFilenameSectionOffset = reader.ReadInt32();

            reader.BaseStream.Seek(8, SeekOrigin.Current); // Sections 7 and 8 counts?
            reader.BaseStream.Seek(48, SeekOrigin.Current); // text section offsets? Up to section 12.

            // Sits at byte 148 from the start: 92 plus the 8 and 48 skipped bytes.
            int skeletonFilenamesOffset = reader.ReadInt32(); // also a text section.


            reader.BaseStream.Position = startPos + skeletonFilenamesOffset;
            string sklFilename = reader.ReadWStrFromAddress(startPos);
            // Can use case to get more data from name.
            ret.SkeletonFilename = sklFilename.Remove(sklFilename.Length - 3); // remove 'hkx' extension
            reader.BaseStream.Seek(4, SeekOrigin.Current); // null

            reader.BaseStream.Position = startPos + animFilenameSectionOffset;
            ret.AnimIds2Filenames = new Dictionary<int, string>(animFilenameSectionCount);

            // Each table entry is 8 bytes, id then section offset. The cursor after it is saved so
            // that the next entry reads in sequence despite the jumps.
            for (int i = 0; i < animFilenameSectionCount; i++)
            {
                int id = reader.ReadInt32();
                int secOffset = reader.ReadInt32();

                //move and read anim file data
                long savedPos = reader.BaseStream.Position; //save position
                reader.BaseStream.Position = startPos + secOffset;
                reader.BaseStream.Seek(24, SeekOrigin.Current); //move over a few ints we don't need
                int filenameOffset = reader.ReadInt32();
                reader.BaseStream.Position = startPos + filenameOffset;

                int unk0 = reader.ReadInt32();

                string filename = string.Empty;
                // Only entries whose first field is zero are recorded; for any other value the id
                // is left out of the map.
                if (unk0 == 0)
                {
                    int strOffset = reader.ReadInt32();
                    reader.BaseStream.Position = startPos + strOffset;

                    string str = reader.ReadWStrFromAddress(startPos);
                    //skip emtpy strings and some non-filename data
                    if (!string.IsNullOrEmpty(str) && str[0] != '\x01' )
                    {
                        filename = str.Remove(str.Length - 3); // remove 'hkx' extension
                    }
                    // A repeated id keeps the filename from its last entry.
                    ret.AnimIds2Filenames[id] = filename; //dictionary indexer doesn't throw if already existing
                }

                reader.BaseStream.Position = savedPos; //restore position
            }
            return ret;
        }
    }

    /// <summary>
    /// Paths come out in dictionary enumeration order. Empty names are skipped silently, and
    /// missing files are skipped with a warning, so the result can be shorter than the map.
    /// </summary>
    public string[] GetValidFilenames(string directory)
    {
        var ret = new List<string>();
        foreach (var animPair in AnimIds2Filenames)
        {
            if (string.IsNullOrEmpty(animPair.Value))
                continue;

            string path = Path.Combine(directory, animPair.Value);
            if (!File.Exists(path))
            {
                Debug.LogWarning(string.Format("TAE lists file \"{0}\", which doesn't exist in the filesystem", path));
                continue;
            }

            ret.Add(path);
        }
        return ret.ToArray();
    }
}
