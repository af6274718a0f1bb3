/*
 * Builds a static hash-to-name table on first use of the class. The table comes from a text
 * resource holding one "hash:name" entry per line. It then answers name lookups and can dump every
 * entry as hash/name pairs.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Bhd5HashLookup {
  private static readonly Dictionary<uint, string> LookupTable;

  static Bhd5HashLookup() {
    LookupTable = new Dictionary<uint, string>();

    TextAsset bhd5data = (TextAsset)Resources.Load("data/bhd5data", typeof(TextAsset));

    using (StringReader reader = new StringReader(bhd5data.text)) {
      string line;
      while ((line = reader.ReadLine()) != null) {
        // A line must split into exactly two parts, so an empty line or a name containing ':' is
        // logged and skipped. The hash part parses as a decimal uint, so "12345:foo" maps 12345 to
        // "foo".
        var parts = line.Split(':');
        if (parts.Length != 2) {
          Debug.LogWarning(string.Format("Malformed BHD5 lookup entry: {0}", line));
          continue;
        }

        uint key;
        if (!uint.TryParse(parts[0], out key)) {
          Debug.LogWarning(string.Format("Invalid hash in BHD5 lookup: {0}", parts[0]));
          continue;
        }

        var humanReadableName = parts[1];

        // Indexer assignment lets a repeated hash overwrite the earlier name instead of throwing.
        LookupTable[key] = humanReadableName;
      }
    }
  }

  public static string GetHumanReadableName(uint hash) {
    // Unknown hashes yield an empty string, not null.
    return LookupTable.ContainsKey(hash) ? LookupTable[hash] : string.Empty;
  }

  internal class Bhd5HashToName {
    internal uint Hash;
    internal string Name;

    internal Bhd5HashToName(uint hash, string name) {
      Hash = hash;
      Name = name;
    }
  }

  /// <summary>
  /// Snapshot copy in the dictionary's enumeration order.
  /// </summary>
  internal static Bhd5HashToName[] AllEntries() {
    Bhd5HashToName[] output = new Bhd5HashToName[LookupTable.Count];
    var enumerator = LookupTable.GetEnumerator();
    int i = 0;

    while (enumerator.MoveNext()) {
      output[i] = new Bhd5HashToName(enumerator.Current.Key, enumerator.Current.Value);
      i++;
    }

    return output;
  }
}
