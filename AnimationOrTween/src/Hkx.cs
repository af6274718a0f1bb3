using UnityEngine;
using System.IO;
using System;
using System.Diagnostics;

/// <summary>
/// HKX loader helper class
/// </summary>
public class Hkx : IDisposable {
	protected Hkx (byte [] data) {
		_data = data;
     	}

	private bool _skeletonLoaded = false;
	private HavokDLLTypes.SkeletonData _skeleton;
	public HavokDLLTypes.SkeletonData Skeleton {
		get {
			// The skeleton is parsed from the raw bytes only on first access, then cached; later
			// reads return the same value without calling HavokDLL again.
			if (!_skeletonLoaded) {
				_skeleton = HavokDLL.LoadSkeleton (_data);
				_skeletonLoaded = true;
			}
			return _skeleton;
		}
	}
	private byte [] _data;

	public byte [] GetData () {
		return _data;
	}
	
	public static Hkx FromFile (string filename) {
		UnityEngine.Debug.Log (String.Format("Parsing {0}", filename)); 
		try {
			using (FileStream stream = new FileStream (
				filename,
				FileMode.Open, FileAccess.Read)) {

				return FromStream (stream);
			}
		} catch (FileNotFoundException) {
			UnityEngine.Debug.LogError (String.Format("Hkx: File not found: \"{0}\"", filename));
		}

		// Null is returned only for a missing file; any other exception from opening or reading
		// propagates to the caller.
		return null;
	}

	public static Hkx FromStream (Stream stream) {
		using (NonClosingStreamWrapper wrapper = new NonClosingStreamWrapper (stream))
			using (BinaryReader br = new BinaryReader(wrapper)) {
				// Reading the whole Length requires a stream that reports its length.
				byte [] data = br.ReadBytes ((int)br.BaseStream.Length);
				return new Hkx (data);
			}
		}

	public void Dispose() {   
		// A skeleton that was never accessed was never loaded, so disposal makes no unload call.
		if (_skeletonLoaded) {
			HavokDLL.UnloadSkeleton (_skeleton);
		}
	}
}
