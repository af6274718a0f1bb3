/*
 * Copies the entries of the first four root archives, in order, into new Bhd5 objects and
 * serializes each one to a file in a fixed working folder.
 */
using UnityEngine;
using System.IO;

public class SaveButton : MonoBehaviour
{
    #region Event Callbacks
    public void OnClick()
    {
        // RootArchives must hold at least four archives.
        for(int i = 0; i < 4; i++)
        {
            Bhd5 origBHD = UnitySingleton<Workspace>.Instance.RootArchives[i];
            Bhd5 newBHD = new Bhd5();

            for(int ep = 0; ep < origBHD.Entries.Count; ep++)
            {
                Bhd5_EntryBase entry = origBHD.Entries[ep];
                newBHD.Entries.Add(entry);
            }

            // The file name is dvdbnd followed by the archive index, so i = 2 writes dvdbnd2.
            string tempFile = Path.Combine("X:\\Share\\DSMODT Workspace\\_working", string.Format("dvdbnd{0}", i));
            newBHD.Serialize(tempFile);
        }
    }
    #endregion
}
