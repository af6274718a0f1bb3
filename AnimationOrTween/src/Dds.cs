using System;
using System.IO;
using System.Text;
using UnityEngine;

public class Dds
{
	private Texture2D m_Texture;
	public Texture2D Texture { get { return m_Texture; } set { m_Texture = value; } }

	/// Texture pixel data format.
	public enum PixelFormat
	{
		/// Red, Green, Blue, Alpha.
		RGBA,

		/// Special case for Unity's _U_V extension.
		_U_V
	}

	#region DDS

	private const string FourCC_DXT1 = "DXT1";
	private const string FourCC_DXT2 = "DXT2";
	private const string FourCC_DXT3 = "DXT3";
	private const string FourCC_DXT4 = "DXT4";
	private const string FourCC_DXT5 = "DXT5";
	private const string FourCC_DX10 = "DX10";

	private const int IterPower = 4;

	private static readonly byte[] Signature = new ASCIIEncoding().GetBytes("DDS ");

	/// <summary>
	/// DDpf - DDS Pixel Format is used to indicate which compression is used.
	/// </summary>
	[Flags]
	enum DDPF
	{
		DDPF_ALPHAPIXELS = 0x1,
		DDPF_ALPHA = 0x2,
		DDPF_FOURCC = 0x4,
		DDPF_RGB = 0x40,
		DDPF_YUV = 0x200,
		DDPF_LUMINANCE = 0x20000
	}

	/// <summary>
	/// DDS Surface is complex if it's not simple!
	/// </summary>
	[Flags]
	enum DDSCAPS
	{
		DDSCAPS_COMPLEX = 0x8,
		DDSCAPS_TEXTURE = 0x1000,
		DDSCAPS_MIPMAP = 0x400000,
	}

	/// <summary>
	/// DDS Surface is a cubemap or a volume texture
	/// </summary>
	[Flags]
	enum DDSCAPS2
	{
		DDSCAPS2_CUBEMAP = 0x200,
		DDSCAPS2_CUBEMAP_POSITIVEX = 0x400,
		DDSCAPS2_CUBEMAP_NEGATIVEX = 0x800,
		DDSCAPS2_CUBEMAP_POSITIVEY = 0x1000,
		DDSCAPS2_CUBEMAP_NEGATIVEY = 0x2000,
		DDSCAPS2_CUBEMAP_POSITIVEZ = 0x4000,
		DDSCAPS2_CUBEMAP_NEGATIVEZ = 0x8000,
		DDSCAPS2_VOLUME = 0x200000,
	}


	/// <summary>
	/// DDS Flags determine which members of the header structure contain valid data.
	/// </summary>
	[Flags]
	enum DDSD
	{
		DDSD_CAPS_DONOTUSE	    = 0x1,		// Not Required when used with Create*Surface calls.
		DDSD_HEIGHT				= 0x2,		// Surface height (required)
		DDSD_WIDTH				= 0x4,      // Surface width (required)
		DDSD_PITCH				= 0x8,      // For uncompressed textures, Pitch is defined as the number of bytes in the scan line
		DDSD_PIXELFORMAT_DONOTUSE		= 0x1000,     // Required
		DDSD_MIPMAPCOUNT_DONOTUSE	    = 0x20000,     // Required in a mipmapped texture
		DDSD_LINEARSIZE			= 0x80000,     // For compressed textures, linear size is the total number of bytes in the top level texture for an API field
		DDSD_DEPTH				= 0x800000,     // Required in a depth texture, cube map height is stored in DDSCAPS2.dwDepth
	}



	#endregion

	/// <summary>
	/// A utility function to map RGBA bytes to the <see cref="Color32"/> struct with the right format.
	/// </summary>
	/// <param name="r">Red</param>
	/// <param name="g">Green</param>
	/// <param name="b">Blue</param>
	/// <param name="a">Alpha</param>
	/// <param name="format">The selected format to map</param>
	private static Color32 PackRGBA(byte r, byte g, byte b, byte a, PixelFormat format)
	{
		switch (format)
		{
                case PixelFormat.RGBA:
                        return new Color32(r, g, b, a);

                case PixelFormat._U_V:
                        return new Color32(g, (byte)(255 - g), g, r);

                default:
                        return new Color32(0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Uses Nvidia DXT Texture format (DXT1 or DXT5)
	/// </summary>
	/// <param name="filename">File path</param>
	/// <param name="format">DDS format</param>
	/// <returns>A DDS instance</returns>
	public static Dds Parse(string filename, PixelFormat format)
	{
		Debug.Log (String.Format("Parsing {0}", filename));
		try {
			using (FileStream fileStream = new FileStream (filename, FileMode.Open, FileAccess.Read))
			{
				return ParseStream(fileStream, format);
			}
		} catch (FileNotFoundException ) {
			Debug.LogError (String.Format ("DdsParser: File not found: \"{0}\"", filename));
		}
		return null;
	}
		
	/// <summary>
	/// Uses Nvidia DXT Texture format (DXT1 or DXT5)
	/// </summary>
	/// <param name="stream">A input stream to read from</param>
	/// <param name="format">DDS format</param>
	/// <returns>A DDS instance</returns>
	public static Dds ParseStream(Stream stream, PixelFormat format)
	{
		using (var nstream = new NonClosingStreamWrapper (stream))
		using (var reader = new BinaryReader(nstream))
		{
			var signature = reader.ReadBytes(Signature.Length);
			for (int i = 0; i < signature.Length; i++)
			{
				if (signature[i] != Signature[i])
					throw new IOException("Invalid Signature for DDS File");
			}

			// DDS_HEADER
			uint headerSize = reader.ReadUInt32();
			if (headerSize != 124)
			{
				throw new IOException("Invalid header size for DDS File");
			}
			reader.BaseStream.Seek(4, SeekOrigin.Current);

			uint height = reader.ReadUInt32();
			uint width = reader.ReadUInt32();

			// unused
			reader.BaseStream.Seek(2 * 4, SeekOrigin.Current);
	
			uint mipMapCount = reader.ReadUInt32();
			if (mipMapCount == 0)
				mipMapCount = 1;

			// reserved
			reader.BaseStream.Seek(11 * 4, SeekOrigin.Current);

			// DDS_PIXELFORMAT
			uint pfSize = reader.ReadUInt32();
			if (pfSize != 32)
			{
				throw new IOException("Invalid Pixel Format size for DDS File");
			}

			// pfFlags, not used.
			reader.BaseStream.Seek(4, SeekOrigin.Current);
			byte[] fourcc = reader.ReadBytes(4);

			uint rgbBitCount = reader.ReadUInt32();
			uint rBitMask = reader.ReadUInt32();
			uint gBitMask = reader.ReadUInt32();
			uint bBitMask = reader.ReadUInt32();
			uint aBitMask = reader.ReadUInt32();

			// The last part of the header is not used at all.
			reader.BaseStream.Seek(5 * 4, SeekOrigin.Current);

			string fourccStr = Encoding.ASCII.GetString(fourcc);
			if (fourccStr == FourCC_DX10)
			{
				throw new NotImplementedException();
			}


			width = Math.Max(1, width);
			height = Math.Max(1, height);

			uint maxMipMapCount = 1;
			for (uint w = width, h = height; w > 1 || h > 1; w /= 2, h /= 2)
				maxMipMapCount++;
			if (mipMapCount > maxMipMapCount)
			{
				throw new IOException("Invalid mipmap count for DDS File");
			}

			long topLevelSize = 0;
			if (fourccStr == FourCC_DXT1 || fourccStr == FourCC_DXT3 || fourccStr == FourCC_DXT5)
			{
				topLevelSize = ((width + 3L) / 4) * ((height + 3L) / 4) * (fourccStr == FourCC_DXT1 ? 8L : 16L);
			}
			else if (fourccStr != FourCC_DXT2 && fourccStr != FourCC_DXT4)
			{
				topLevelSize = (long)width * height * (rgbBitCount / 8);
			}
			if (topLevelSize > reader.BaseStream.Length - reader.BaseStream.Position)
			{
				throw new IOException("Not enough pixel data for DDS File");
			}

		    int blockSize = 16;
			Dds_Level[] levels = new Dds_Level[mipMapCount];
			if (fourccStr == FourCC_DXT1)
			{
			    blockSize = 8;
					
 			    for (int level = 0; level < mipMapCount; level++)
			    {
					int size = (int)((width + 3) / 4 * ((height + 3) / 4) * blockSize);
					byte[] data = reader.ReadBytes(size);

					using (MemoryStream msData = new MemoryStream(data))
					using (BinaryReader br = new BinaryReader(msData))
					{
						var l = new Dds_Level();
						levels[level] = l;
						l.Width = (int)width;
						l.Height = (int)height;

						var pixelCount = width * height;
						var columnCount = (width + 3) / 4;
						var rowCount = (height + 3) / 4;
						l.Pixels = new Color32[pixelCount];
							
						for (int row = 0; row < rowCount; row++)
							for (int col = 0; col < columnCount; col++)
								DecompressBlockDXT1(col * 4, row * 4, (int)width, (int)height, br, l, format);
					}

					width = Math.Max(1, width / 2);
					height = Math.Max(1, height / 2);
				}
			}
            else if (fourccStr == FourCC_DXT2)
            {
                throw new NotImplementedException();
             }
			else if (fourccStr == FourCC_DXT3)
			{
			    for (int level = 0; level < mipMapCount; level++)
				{	
					int size = (int)((width + 3) / 4 * ((height + 3) / 4) * blockSize);

					byte[] data = reader.ReadBytes(size);

					using (MemoryStream msData = new MemoryStream(data))
					using (BinaryReader br = new BinaryReader(msData))
					{
						var l = new Dds_Level();
						levels[level] = l;
						l.Width = (int)width;
						l.Height = (int)height;

						var pixelCount = width * height;
						var columnCount = (width + 3) / 4;
						var rowCount = (height + 3) / 4;
						l.Pixels = new Color32[pixelCount];
							
						for (int row = 0; row < rowCount; row++)
							for (int col = 0; col < columnCount; col++)
								DecompressBlockDXT3(col * 4, row * 4, (int)width, (int)height, br, l, format);
					}

					width = Math.Max(1, width / 2);
					height = Math.Max(1, height / 2);
				}
			}
            else if (fourccStr == FourCC_DXT4)
			{
                throw new NotImplementedException();
			}
			else if (fourccStr == FourCC_DXT5)
			{
			    for (int level = 0; level < mipMapCount; level++)
			    {
					int size = (int)((width + 3) / 4 * ((height + 3) / 4) * blockSize);
					byte[] data = reader.ReadBytes(size);

					using (MemoryStream msData = new MemoryStream(data))
					using (BinaryReader br = new BinaryReader(msData))
					{
						var l = new Dds_Level();
						levels[level] = l;
						l.Width = (int)width;
						l.Height = (int)height;

						var pixelCount = width * height;
						var columnCount = (width + 3) / 4;
						var rowCount = (height + 3) / 4;
						l.Pixels = new Color32[pixelCount];
							
						for (int row = 0; row < rowCount; row++)
							for (int col = 0; col < columnCount; col++)
								DecompressBlockDXT5(col * 4, row * 4, (int)width, (int)height, br, l, format);
					}

					width = Math.Max(1, width / 2);
					height = Math.Max(1, height / 2);
				}
			}
			else if (fourccStr == FourCC_DX10)
			{
				throw new NotImplementedException();
			}
			else
			{
			    uint sizeInByte = rgbBitCount / 8;			// only 32 bit RGBA or RGB supported
			    int[] bitMasks = {(int)rBitMask, (int)gBitMask, (int)bBitMask, (int)aBitMask};
			    int levelSize = (int) (width * height * sizeInByte);

			    for (int level = 0; level < mipMapCount; level++)
			    {
					var l = new Dds_Level();
					levels[level] = l;
					l.Width = (int)width;
					l.Height = (int)height;

					var pixelCount = width * height;
					l.Pixels = new Color32[pixelCount];

					byte[] data = reader.ReadBytes(levelSize);
					for (int i = 0; i < height; i++)
						for (int j = 0; j < width; j++)
					{
						int index = (int) (i * width * sizeInByte + j * sizeInByte);

						int bit32 = 0;
						for (int byteIndex = 0; byteIndex < sizeInByte; byteIndex++)
							for (int k = 0; k < 4; k++)	// channel k takes the bits its mask picks from this byte
								bit32 |= ((data[index + byteIndex] & (bitMasks[k] >> (byteIndex * 8))) << (24 - k * 8));
						byte r = (byte)(bit32 >> 24);
						byte g = (byte)((bit32 >> 16) & 0xFF);
						byte b = (byte)((bit32 >>  8) & 0xFF);
						byte a = aBitMask == 0 ? (byte)255 : (byte)((bit32 >>  0) & 0xFF);

						l.Pixels[(height - 1 - i) * (int)width + j] = new Color32(r, g, b, a);
					}

					width = Math.Max(1, width / 2);
					height = Math.Max(1, height / 2);
					levelSize = (int) (width * height * sizeInByte);
				}
			}


			Dds outDds = new Dds();
			Texture2D outTexture2D = new Texture2D(levels[0].Width, levels[0].Height, TextureFormat.RGBA32, true);

			for (int i = 0; i < levels.Length; i++) {
				outTexture2D.SetPixels32 (levels[i].Pixels, i);
				if(i == 0)
					outTexture2D.Apply(true);
			}
			outTexture2D.Apply(false);
			outDds.Texture = outTexture2D;
			return outDds;
		}
	}

	/// <summary>
	/// A DXT1 decompression algorithm
	/// </summary>
	private static void DecompressBlockDXT1(int x, int y, int width, int height, BinaryReader reader, Dds_Level level, PixelFormat format)
	{
		// get 565 as rgb
		ushort color1 = reader.ReadUInt16();
		ushort color2 = reader.ReadUInt16();

		// expand to 888 (fast)
		int c = (color1 >> 11) * 255 + 16;
		byte r0 = (byte)((c / 32 + c) / 32);
		c = ((color1 & 0x07E0) >> 5) * 255 + 32;
		byte g0 = (byte)((c / 64 + c) / 64);
		c = (color1 & 0x001F) * 255 + 16;
		byte b0 = (byte)((c / 32 + c) / 32);

		c = (color2 >> 11) * 255 + 16;
		byte r1 = (byte)((c / 32 + c) / 32);
		c = ((color2 & 0x07E0) >> 5) * 255 + 32;
		byte g1 = (byte)((c / 64 + c) / 64);
		c = (color2 & 0x001F) * 255 + 16;
		byte b1 = (byte)((c / 32 + c) / 32);

		uint code = reader.ReadUInt32();

		for (int j = 0; j < Math.Min(4, height); j++)
		{
			for (int i = 0; i < Math.Min(4, width); i++)
			{
				Color32 c0 = Color.clear;
				uint positionCode = (code >> (2 * (4 * j + i))) & 0x03;

				if (color1 > color2)
				{
					switch (positionCode)
					{
						case 0:
							c0 = PackRGBA(r0, g0, b0, 255, format);
							break;
						case 1:
							c0 = PackRGBA(r1, g1, b1, 255, format);
							break;
						case 2:
							c0 = PackRGBA( (byte)((2 * r0 + r1) / 3), (byte)((2 * g0 + g1) / 3), (byte)((2 * b0 + b1) / 3), 255, format);
							break;
						case 3:
							c0 = PackRGBA( (byte)((r0 + 2 * r1) / 3), (byte)((g0 + 2 * g1) / 3), (byte)((b0 + 2 * b1) / 3), 255, format);
							break;
					}
				}
				else
				{
					switch (positionCode)
					{
						case 0:
							c0 = PackRGBA(r0, g0, b0, 255, format);
							break;
						case 1:
							c0 = PackRGBA(r1, g1, b1, 255, format);
							break;
						case 2:
							c0 = PackRGBA( (byte)((r0 + r1) / 2), (byte)((g0 + g1) / 2), (byte)((b0 + b1) / 2), 255, format);
							break;
						case 3:
							c0 = PackRGBA(0, 0, 0, 0, format);
							break;
					}
				}

				if (x + i < width && y + j < height)
				{	
					int index = ((height - 1 - (y + j)) * width) + x + i;
					if (width == 40 && height == 30)
					Debug.Log(string.Format("Index {0} ||| x {1} y {2} i {3} j {4}", index, x, y, i, j));
					level.Pixels[index] = c0;
				}
			}
		}
	}

	/// <summary>
	/// A DXT3 decompression algorithm, using alpha channel as well
	/// </summary>
	private static void DecompressBlockDXT3(int x, int y, int width, int height, BinaryReader reader, Dds_Level level, PixelFormat format)
	{
		// alpha
		ulong alpha = reader.ReadUInt64();

		// get 565 as rgb
		ushort color1 = reader.ReadUInt16();
		ushort color2 = reader.ReadUInt16();

		// expand to 888 (fast)
		int c = (color1 >> 11) * 255 + 16;
		byte r0 = (byte)((c/32 + c)/32);
		c = ((color1 & 0x07E0) >> 5) * 255 + 32;
		byte g0 = (byte)((c/64 + c)/64);
		c = (color1 & 0x001F) * 255 + 16;
		byte b0 = (byte)((c/32 + c)/32);

		c = (color2 >> 11) * 255 + 16;
		byte r1 = (byte)((c/32 + c)/32);
		c = ((color2 & 0x07E0) >> 5) * 255 + 32;
		byte g1 = (byte)((c / 64 + c) / 64);
		c = (color2 & 0x001F) * 255 + 16;
		byte b1 = (byte)((c / 32 + c) / 32);

		// pixel color
		uint code = reader.ReadUInt32();

		for (int j = 0; j < Math.Min(4, height); j++)
		{
			for (int i = 0; i < Math.Min(4, width); i++)
			{
				Color32 c0 = Color.clear;
				byte alphaValue = (byte)(((alpha >> (4 * (4 * j + i))) & 0x0F) * 17);
				uint positionCode = (code >> (2 * (4 * j + i))) & 0x03;

				switch (positionCode)
				{
					case 0:
						c0 = PackRGBA(r0, g0, b0, alphaValue, format);
						break;
					case 1:
						c0 = PackRGBA(r1, g1, b1, alphaValue, format);
						break;
					case 2:
						c0 = PackRGBA((byte)((2 * r0 + r1) / 3), (byte)((2 * g0 + g1) / 3), (byte)((2 * b0 + b1) / 3), alphaValue, format);
						break;
					case 3:
						c0 = PackRGBA((byte)((r0 + 2 * r1) / 3), (byte)((g0 + 2 * g1) / 3), (byte)((b0 + 2 * b1) / 3), alphaValue, format);
						break;
				}

				if (x + i < width && y + j < height)
					level.Pixels[((height - 1 - (y + j)) * width) + x + i] = c0;
			}
		}
	}

	/// <summary>
	/// A DXT5 decompression algorithm
	/// </summary>
	private static void DecompressBlockDXT5(int x, int y, int width, int height, BinaryReader reader, Dds_Level level, PixelFormat format)
	{
		// extract alpha min and max
		byte alpha0 = reader.ReadByte();
		byte alpha1 = reader.ReadByte();

		// extract alpha position code
		byte[] bit = reader.ReadBytes(6);

		int alphaBits = bit[2] | (bit[3] << 8) | (bit[4] << 16) | (bit[5] << 24);
		int alphaBits2 = bit[0] | (bit[1] << 8);
			

		// get 5-6-5 color as RGB
		ushort color1 = reader.ReadUInt16();
		ushort color2 = reader.ReadUInt16();

		// expand using fast bit conversions
		int c = (color1 >> 11) * 255 + 16;
		byte r0 = (byte)((c / 32 + c) / 32);
		c = ((color1 & 0x07E0) >> 5) * 255 + 32;
		byte g0 = (byte)((c / 64 + c) / 64);
		c = (color1 & 0x001F) * 255 + 16;
		byte b0 = (byte)((c / 32 + c) / 32);

		c = (color2 >> 11) * 255 + 16;
		byte r1 = (byte)((c / 32 + c) / 32);
		c = ((color2 & 0x07E0) >> 5) * 255 + 32;
		byte g1 = (byte)((c / 64 + c) / 64);
		c = (color2 & 0x001F) * 255 + 16;
		byte b1 = (byte)((c / 32 + c) / 32);

		// remaining color position codes are in bit array, this is decoded later on the fly
		uint code = reader.ReadUInt32();

		for (int j = 0; j < Math.Min(4, height); j++)
		{
			for (int i = 0; i < Math.Min(4, width); i++)
			{
				// Alpha to apply to the output pixel
				byte alphaFinal;

				int alphaCodeIndex = 3 * (4 * j + i);
				int alphaCode;

				// currently, the alpha codes are currently stored across two Int samples. Extract it from the appropriate bits.
				if (alphaCodeIndex <= 12)
				{
					alphaCode = (alphaBits2 >> alphaCodeIndex) & 0x07;
				}
				else if (alphaCodeIndex == 15)
				{
					alphaCode = (alphaBits2 >> 15) | ((alphaBits << 1) & 0x06);
				}
				else // alphaCodeIndex >= 18 && alphaCodeIndex <= 45
				{
					alphaCode = (alphaBits >> (alphaCodeIndex - 16)) & 0x07;
				}

				// Finally process the alphacode as specified in the specification
				if (alphaCode == 0)
				{
					alphaFinal = alpha0;
				}
				else if (alphaCode == 1)
				{
					alphaFinal = alpha1;
				}
				else
				{
					if (alpha0 > alpha1)
						alphaFinal = (byte)(((8 - alphaCode) * alpha0 + (alphaCode - 1) * alpha1) / 7);
					else
					{
						if (alphaCode == 6)
							alphaFinal = 0;
						else if (alphaCode == 7)
							alphaFinal = 255;
						else
							alphaFinal = (byte)(((6 - alphaCode) * alpha0 + (alphaCode - 1) * alpha1) / 5);
					}
				}

				// color position index code used for R G B values
				byte positionCode = (byte)(((code >> 2 * (4*j+i)) & 0x03));

				Color32 c0 = Color.clear;
				switch (positionCode)
				{
					case 0:
						c0 = PackRGBA(r0, g0, b0, alphaFinal, format);
						break;
					case 1:
						c0 = PackRGBA(r1, g1, b1, alphaFinal, format);
						break;
					case 2:
						c0 = PackRGBA((byte)((2 * r0 + r1) / 3), (byte)((2 * g0 + g1) / 3), (byte)((2 * b0 + b1) / 3), alphaFinal, format);
						break;
					case 3:
						c0 = PackRGBA((byte)((r0 + 2 * r1) / 3), (byte)((g0 + 2 * g1) / 3), (byte)((b0 + 2 * b1) / 3), alphaFinal, format);
						break;
				}
				if (x + i < width && y + j < height)
					level.Pixels[((height - 1 - (y + j)) * width) + x + i] = c0;
			}
		}
	}

	#region DXT

	private static bool CompressionDataInited = false;

	/// <summary>
	/// Parses the texture to a <seealso cref="System.IO.MemoryStream"/> at the end of the call this
	/// will return a byte buffer representing a DDS file with compressed texture.
	/// </summary>
	/// <param name="texture">The texture instance</param>
	/// <param name="format">The pixel format</param>
	/// <param name="data">The serialized buffer with data</param>
	/// <returns>The size of data buffer</returns>
	public static int GetSerializingBytes(Texture2D texture, PixelFormat format, out byte[] data)
	{
		using (MemoryStream msStream = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(msStream))
		{
			// save file signature to the beginning of the file
			writer.Write(Signature);

			// size of the next structure
			writer.Write(124);

			// set to unused flags (caps, height, width, pitch)
			bool isCompressed = true;
			DDSD fl = 
				DDSD.DDSD_CAPS_DONOTUSE | 
				DDSD.DDSD_HEIGHT | 
				DDSD.DDSD_WIDTH | 
				DDSD.DDSD_PIXELFORMAT_DONOTUSE |
				DDSD.DDSD_MIPMAPCOUNT_DONOTUSE;

			fl |= (isCompressed ? DDSD.DDSD_LINEARSIZE : DDSD.DDSD_PITCH);

			writer.Write((int)fl);
			writer.Write(texture.height);
			writer.Write(texture.width);
			writer.Write(texture.height * texture.width); // linear size

			// since we dont use the volume texture, we dont write the depth
			writer.Write(0);

			bool noMipMaps = true;

			int mipLevels;
			int windowWidth = texture.width;
			int windowHeight = texture.height;

			if (noMipMaps) // Compatibility mode
			{
				mipLevels = 1;
			}
			else
			{
				mipLevels = 0;
				while (windowWidth >= 4 && windowHeight >= 4)
				{
					mipLevels++;
					windowWidth /= 2;
					windowHeight /= 2;
				}
			}
			writer.Write(mipLevels);

			// write unused 11 ints
			for (int i = 0; i < 11; i++)
			{
				writer.Write(0);
			}

			// ddspf
			writer.Write(32); // size of DDS_PIXELFORMAT
			DDPF ddsFlags = DDPF.DDPF_ALPHAPIXELS;
			ddsFlags |= (isCompressed ? DDPF.DDPF_FOURCC : DDPF.DDPF_RGB);
			writer.Write((int)ddsFlags);

			writer.Write(Encoding.ASCII.GetBytes(FourCC_DXT5)); // FourCC
			writer.Write(0);            // RGBBitCount
			writer.Write(0);            // RBitMask
			writer.Write(0);            // GBitMask
			writer.Write(0);            // BBitMask
			writer.Write(0);            // ABitMask

			// write caps
			DDSCAPS caps = DDSCAPS.DDSCAPS_COMPLEX | DDSCAPS.DDSCAPS_TEXTURE | DDSCAPS.DDSCAPS_MIPMAP;
			writer.Write((int)caps);

			int caps2 = 0;
			writer.Write(caps2);

			// DDSCAPS3 and DDSCAPS4 is not used according to MSDN
			int caps3 = 0;
			int caps4 = 0;
			writer.Write(caps3);
			writer.Write(caps4);

			writer.Write(0);            // dwReserved2

			int width = Math.Max(1, texture.width);
			int height = Math.Max(1, texture.height);
			int blockSize = 16;
			for (int mipLevel = 0; mipLevel < mipLevels; ++mipLevel)
			{
				int xBlockCount = (width + 3) / 4;
				int yBlockCount = (height + 3) / 4;
			    Debug.Log (string.Format ("Mipmap data: {0} x-blocks, {1} y-blocks", xBlockCount, yBlockCount));

				long basePos = writer.BaseStream.Position;
				int blockStride = xBlockCount * blockSize;
				int mipMapStride = blockStride * yBlockCount;

			    Debug.Log (string.Format ("BasePos {0}    Stride {1}    Total {2}", basePos, blockStride, mipMapStride));

				for (int y = 0; y < yBlockCount; ++y)
				{
					long real_start = basePos + mipMapStride - (y + 1) * blockStride;

					for (int x = 0; x < xBlockCount; ++x)
					{
						long real_pos = real_start + x * blockSize;
						writer.BaseStream.Position = real_pos;

						ushort unityDxtFormatWorkAround = format == PixelFormat._U_V ? (ushort)24 : (ushort)5;
					    try {
						  // blocks run down from the top row; a pixel past the right or bottom edge repeats the edge one
						  int left = x * 4, top = y * 4 + height - yBlockCount * 4, bottom = Math.Max(top, 0), w = Math.Min(4, width - left);
						  Pixel32[] part = texture.GetPixels (left, bottom, w, top + 4 - bottom).ToPixel32 ();
						  Pixel32[] subBlock = new Pixel32[16];
						  for (int i = 0; i < 16; i++)
							subBlock[i] = part[(Math.Max(top + i / 4, 0) - bottom) * w + Math.Min(i % 4, w - 1)];
						  CompressBlockDXT5 (x * 4, y * 4, width, height, unityDxtFormatWorkAround, subBlock, writer);
					    }
					    catch {
					      Debug.Log (string.Format ("Exception: x={0}, y={1}", x, y));
						  throw;
					    }
					}
				}

				// jump to next mipmap in image
				writer.BaseStream.Position = basePos + mipMapStride;

				width = Math.Max(1, width / 2);
				height = Math.Max(1, height / 2);
			}

			data = msStream.GetBuffer();
			return (int)msStream.Position;
		}
	}

	private static void InitCompressionData()
	{
		for (int i = 0; i < 32; i++)
		{
			Expand5[i] = (byte)((i << 3) | (i >> 2));
		}
		for (int i = 0; i < 64; i++)
		{
			Expand6[i] = (byte)((i << 2) | (i >> 4));
		}

		for (int i = 0; i < 256 + 16; i++)
		{
			int v = i - 8 < 0 ? 0 : i - 8 > 255 ? 255 : i - 8;
			QuantRBTab[i] = Expand5[Mul8Bit(v, 31)];
			QuantGTab[i] = Expand6[Mul8Bit(v, 63)];
		}

		PrepareOptTable(OMatch5, Expand5, 32);
		PrepareOptTable(OMatch6, Expand6, 64);
	}
	#endregion

	#region NvCompression
	// Helper data for compression
	private static byte[] Expand5 = new byte[32];
	private static byte[] Expand6 = new byte[64];
	private static byte[,] OMatch5 = new byte[256, 2];
	private static byte[,] OMatch6 = new byte[256, 2];
	private static byte[] QuantRBTab = new byte[256 + 16];
	private static byte[] QuantGTab = new byte[256 + 16];

	private static int Mul8Bit(int a, int b)
	{
		int t = a * b + 128;
		return (t + (t >> 8)) >> 8;
	}

	private static void PrepareOptTable(byte[,] table, byte[] expand, int size)
	{
		for (int i = 0; i < 256; i++)
		{
			int bestErr = 256;

			for (byte min = 0; min < size; min++)
			{
				for (byte max = 0; max < size; max++)
				{
					byte mine = expand[min];
					byte maxe = expand[max];
					int err = Math.Abs(Lerp13(maxe, mine) - i);
					err += Math.Abs(maxe - mine) * 3 / 100;

					if (err < bestErr)
					{
						table[i, 0] = max;
						table[i, 1] = min;
						bestErr = err;
					}
				}
			}
		}
	}

	private static int Lerp13(int a, int b)
	{
		return (2 * a + b) / 3;
	}


	/// <summary>
	/// Compresses a 16-bytes block DXT5
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="width"></param>
	/// <param name="height"></param>
	/// <param name="format"></param>
	/// <param name="pixels"></param>
	/// <param name="writer"></param>
	private static void CompressBlockDXT5(int x, int y, int width, int height, ushort format, Pixel32[] pixels, BinaryWriter writer)
	{
		if (!CompressionDataInited)
		{
			InitCompressionData();
			CompressionDataInited = true;
		}

		CompressBlockDXT5_Alpha(writer, pixels);
		CompressBlockDXT5_Color(writer, pixels);
	}

	/// <summary>
	/// Compress an alpha value to a DXT5 alpha block
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="pixels"></param>
	private static void CompressBlockDXT5_Alpha(BinaryWriter writer, Pixel32[] pixels)
	{
		int minAlpha = pixels[0].A;
		int maxAlpha = minAlpha;
		for (int i = 1; i < 16; ++i)
		{
			if (pixels[i].A < minAlpha)
				minAlpha = pixels[i].A;
			else if (pixels[i].A > maxAlpha)
				maxAlpha = pixels[i].A;
		}

		writer.Write((byte)maxAlpha);
		writer.Write((byte)minAlpha);

		int ap1 = maxAlpha - minAlpha;
		int ap2 = (maxAlpha - minAlpha) * 2;
		int ap3 = (maxAlpha - minAlpha) * 4;
		int amod = ((ap1 < 8) ? (ap1 - 1) : (ap1 / 2 + 2)) - minAlpha * 7;

		int b = 0; // bit offset
		int o = 0; // output buffer

		// Currently Nvidia's algorithm. There are many options for DXT5 encoding.
		for (int i = 0; i < 16; i++)
		{
			int a = pixels[i ^ 12].A * 7 + amod;	// rows from the top, as the colour indices are written

			// signed math because a or b may be < 0 !
			int t = (a >= ap3) ? -1 : 0;
			int s = t & 4;
			a -= ap3 & t;

			t = (a >= ap2) ? -1 : 0;
			s += t & 2;
			a -= ap2 & t;

			t = ((a >= ap1) ? -1 : 0) & 1;
			s += t;

			s = -s & 7;
			s ^= ((2 > s) ? 1 : 0);

			o |= s << (b & 0x1f);

			if ((b += 3) >= 8)
			{
				writer.Write((byte)o);
				o = o >> 8;
				b -= 8;
			}
		}
	}

	/// <summary>
	/// Compresses the RGB-Output of the pixel sample (16 pixels 8x8 bits)
	/// to the DXT5_COLOR block. Max and Min colors are calculated within
	/// OptimizeColorsBlock from pixel color information. Compressed data is
	/// written to given writer.
	/// </summary>
	/// <param name="writer">The writer that contains the destination byte buffer.</param>
	/// <param name="pixels">The input block of pixels</param>
	private static void CompressBlockDXT5_Color(BinaryWriter writer, Pixel32[] pixels)
	{
		ushort max16;
		ushort min16;
		uint mask;

		var color = new byte[4][];
		for (int i = 0; i < 4; i++)
			color[i] = new byte[4];

		int i2 = 1;
		for (; i2 < 16; ++i2)
		{
			if (pixels[i2].AsInt() != pixels[0].AsInt())
				break;
		}

		if (i2 == 16) // Single color block.. Just average
		{
			byte r = pixels[0].R;
			byte g = pixels[0].G;
			byte b = pixels[0].B;

			mask = 0xaaaaaaaa;
			max16 = (ushort)((OMatch5[r, 0] << 11) | (OMatch6[g, 0] << 5) | OMatch5[b, 0]);
			min16 = (ushort)((OMatch5[r, 1] << 11) | (OMatch6[g, 1] << 5) | OMatch5[b, 1]);
		}
		else
		{
			OptimizeColorsBlock(pixels, out max16, out min16);
			if (max16 != min16)
			{
				EvalColors(color, max16, min16);
				mask = MatchColorsBlock(pixels, color);
			}
			else
			{
				mask = 0;
			}

			if (RefineBlock(pixels, ref max16, ref min16, mask))
			{
				if (max16 != min16)
				{
					EvalColors(color, max16, min16);
					mask = MatchColorsBlock(pixels, color);
				}
				else
				{
					mask = 0;
				}
			}
		}

		// Order max16 and min16
		if (max16 < min16)
		{
			ushort t = min16;
			min16 = max16;
			max16 = t;
			mask ^= 0x55555555;
		}

		writer.Write((byte)((max16 >> 0) & 0xFF));
		writer.Write((byte)((max16 >> 8) & 0xFF));
		writer.Write((byte)((min16 >> 0) & 0xFF));
		writer.Write((byte)((min16 >> 8) & 0xFF));

		//write out mask
		uint value = (( ((mask >> 0) & 0x3) << 24) |
							(((mask >> 2) & 0x3) << 26) |
							(((mask >> 4) & 0x3) << 28) |
							(((mask >> 6) & 0x3) << 30) |
							(((mask >> 8) & 0x3) << 16) |
							(((mask >> 10) & 0x3) << 18) |
							(((mask >> 12) & 0x3) << 20) |
							(((mask >> 14) & 0x3) << 22) |
							(((mask >> 16) & 0x3) << 8) |
							(((mask >> 18) & 0x3) << 10) |
							(((mask >> 20) & 0x3) << 12) |
							(((mask >> 22) & 0x3) << 14) |
							(((mask >> 24) & 0x3) << 0) |
							(((mask >> 26) & 0x3) << 2) |
							(((mask >> 28) & 0x3) << 4) |
							(((mask >> 30) & 0x3) << 6));

		writer.Write((byte)((value >> 0) & 0xFF));
		writer.Write((byte)((value >> 8) & 0xFF));
		writer.Write((byte)((value >> 16) & 0xFF));
		writer.Write((byte)((value >> 24) & 0xFF));
	}




	# region CompressionAlgorithms

	/// <summary>
	/// An utility implementation to find an approximation to the colors to compress
	/// </summary>
	/// <param name="pixels"></param>
	/// <param name="max16"></param>
	/// <param name="min16"></param>
	private static void OptimizeColorsBlock(Pixel32[] pixels, out ushort max16, out ushort min16)
	{
		int rWeight, gWeight, bWeight;
		int maxSum = -int.MaxValue;
		int minSum = int.MaxValue;
		int[] mu = new int[3];
		int[] max = new int[3];
		int[] min = new int[3];

		for (int i = 0; i < 3; i++)
		{
			byte initialValue = pixels[0][i];
			byte minValue = initialValue, maxValue = initialValue;
			int avgValue = (int)(initialValue);

			for (int j = 1; j < 16; j++)
			{
				byte value = pixels[j][i];
				avgValue += value;
				if (value < minValue)
					minValue = value;
				else if (value > maxValue)
					maxValue = value;	
			}

			mu[i] = (avgValue + 8) >> 4;
			min[i] = minValue;
			max[i] = maxValue;
		}

		int[] covariance = new int[6];
		for (int k = 0; k < 6; k++)
			covariance[k] = 0;

		for (int j = 0; j < 16; j++)
		{
			int r = pixels[j].R - mu[0];
			int g = pixels[j].G - mu[1];
			int b = pixels[j].B - mu[2];
			covariance[0] += (r * r);
			covariance[1] += (r * g);
			covariance[2] += (r * b);
			covariance[3] += (g * g);
			covariance[4] += (g * b);
			covariance[5] += (b * b);
		}
        
		float[] floatCovariance = new float[6];
		for (int k = 0; k < 6; k++)
			floatCovariance[k] = covariance[k] / 255f;

		// Decompose the covariance matrix with help of a eigenvectors algorithm
		float vr = (max[0] - min[0]); 
		float vg = (max[1] - min[1]);
		float vb = (max[2] - min[2]);

		for (int i = 0; i < IterPower; i++)
		{
			float r = vr * floatCovariance[0] + vg * floatCovariance[1] + vb * floatCovariance[2];
			float g = vr * floatCovariance[1] + vg * floatCovariance[3] + vb * floatCovariance[4];
			float b = vr * floatCovariance[2] + vg * floatCovariance[4] + vb * floatCovariance[5];
			vr = r;
			vg = g;
			vb = b;
		}

		// Normalize the entire covariance matrix.
		float m = Mathf.Abs(vr);
		if (Mathf.Abs(vg) > m)
			m = Mathf.Abs(vg);
		if (Mathf.Abs(vb) > m)
			m = Mathf.Abs(vb);

		if (m < 4.0f)
		{
			rWeight = 299;
			gWeight = 587;
			bWeight = 114;
		}
		else
		{
			m = 512f / m;
			rWeight = (int)(vr * m);
			gWeight = (int)(vg * m);
			bWeight = (int)(vb * m);
		}

		Pixel32 maxPixel = new Pixel32();
		Pixel32 minPixel = new Pixel32();

		for (int i = 0; i < 16; i++)
		{
			int dot = pixels[i].R * rWeight + pixels[i].G * gWeight + pixels[i].B * bWeight;
			if (dot < minSum)
			{
				minSum = dot;
				minPixel = pixels[i];
			}
			if (dot > maxSum)
			{
				maxSum = dot;
				maxPixel = pixels[i];
			}
		}
        
		max16 = As16Bit(maxPixel.R, maxPixel.G, maxPixel.B);
		min16 = As16Bit(minPixel.R, minPixel.G, minPixel.B);

	}

	/// <summary>
	/// Returns a 16bits from 848 color components. RGB in that order.
	/// </summary>
	private static ushort As16Bit(byte r, byte g, byte b)
	{
		return (ushort)((Mul8Bit(r, 31) << 11) + (Mul8Bit(g, 63) << 5) + Mul8Bit(b, 31));
	}

	/// <summary>
	/// Converts Unity color output (4 bytes, 8 bit per channel to a 16 bit representation)
	/// </summary>
	private static void EvalColors(byte[][] color /* 4 * 4 */, ushort c0, ushort c1)
	{
		From16Bit(color[0], c0);
		From16Bit(color[1], c1);
		Lerp13RGB(color[2], color[0], color[1]);
		Lerp13RGB(color[3], color[1], color[0]);
	}

	private static void From16Bit(byte[] outData, ushort v)
	{
		int r = (v & 0xf800) >> 11;
		int g = (v & 0x7E0) >> 5;
		int b = (v & 0x1F);

		outData[0] = Expand5[r];
		outData[1] = Expand6[g];
		outData[2] = Expand5[b];
		outData[3] = 0;
	}

	private static void Lerp13RGB(byte[] outData /* 3 */, byte[] p1 /* 3 */, byte[] p2 /* 3 */)
	{
		outData[0] = (byte)Lerp13(p1[0], p2[0]);
		outData[1] = (byte)Lerp13(p1[1], p2[1]);
		outData[2] = (byte)Lerp13(p1[2], p2[2]);
	}

	private static uint MatchColorsBlock(Pixel32[] pixels, byte[][] color /* 4 * 4 */)
	{
		uint mask = 0;
		int dirR = color[0][0] - color[1][0];
		int dirG = color[0][1] - color[1][1];
		int dirB = color[0][2] - color[1][2];

		int[] values = new int[16];
		for (int i = 0; i < 16; ++i)
			values[i] = pixels[i].R * dirR + pixels[i].G * dirG + pixels[i].B * dirB;

		int[] colorKernels = new int[4];
		for (int v = 0; v < 4; v++)
			colorKernels[v] = color[v][0] * dirR + color[v][1] * dirG + color[v][2] * dirB;

		int dot4 = (colorKernels[1] + colorKernels[3]) >> 1;
		int dot2 = (colorKernels[3] + colorKernels[2]) >> 1;
		int dot0 = (colorKernels[2] + colorKernels[0]) >> 1;

		for (int i = 15; i >= 0; i--)
		{
			int dot = values[i];

			mask <<= 2;
			if (dot < dot2)
				mask |= (uint)((dot < dot4) ? 1 : 3);
			else
				mask |= (uint)((dot < dot0) ? 2 : 0);
		}

		return mask;
	}

	private static readonly int[] w1Tab = { 3, 0, 2, 1 };
	private static readonly int[] prods = { 0x090000, 0x000900, 0x040102, 0x010402 };

	/// <summary>
	/// Remember input pixels always are 16 only.
	/// </summary>
	private static bool RefineBlock(Pixel32[] pixels, ref ushort pmax16, ref ushort pmin16, uint mask)
	{
		ushort min16;
		ushort max16;

		// check if all pixels have the same index
		if ((mask ^ (mask << 2)) < 4)
		{
			int avgR = 8;
			int avgG = 8;
			int avgB = 8;

			// all the block's pixels are the same index, so average them per channel
			for (int i = 0; i < 16; i++)
			{
				avgR += pixels[i].R;
				avgG += pixels[i].G;
				avgB += pixels[i].B;
			}

			avgR >>= 4;
			avgG >>= 4;
			avgB >>= 4;

			// DXT OMatch conversion table: highest 5/6/5 bits -> two lowest bits based 5/6/5 bits
			max16 = (ushort)((OMatch5[avgR, 0] << 11) |
							 (OMatch6[avgG, 0] << 5) |
							  OMatch5[avgB, 0]);
			min16 = (ushort)((OMatch5[avgR, 1] << 11) |
							 (OMatch6[avgG, 1] << 5) |
							 OMatch5[avgB, 1]);
		}
		else
		{
			int akr = 0;
			int akg = 0;
			int akb = 0;

			int amr = 0;
			int amg = 0;
			int amb = 0;

			int ag = 0;

			uint maskpart = mask;

			for (int i = 0; i < 16; i++)
			{
				uint step = maskpart & (uint)0x3;
				int w1 = w1Tab[step];

				int r = pixels[i].R;
				int g = pixels[i].G;
				int b = pixels[i].B;

				ag += prods[step];
				akr += w1 * r;
				akg += w1 * g;
				akb += w1 * b;

				amr += r;
				amg += g;
				amb += b;

				maskpart >>= 2;
			}

			amr = 3 * amr - akr;
			amg = 3 * amg - akg;
			amb = 3 * amb - akb;

			int ab = (ag >> 16) & 0xFF;
			int aag = (ag >> 8) & 0xFF;
			int aar = (ag >> 0) & 0xFF;

			float abm = 0.36470588235294f / (ab * aag - aar * aar);
			float mab = abm * 63.0f / 31.0f;

			max16 = (ushort)(SClamp((akr * aag - amr * aar) * abm + 0.5f, 0, 31) << 11);
			max16 |= (ushort)(SClamp((akg * aag - amg * aar) * mab + 0.5f, 0, 63) << 5) ;
			max16 |= (ushort)(SClamp((akb * aag - amb * aar) * abm + 0.5f, 0, 31) << 0);
			
			min16 = (ushort)(SClamp((amr * ab - akr * aar) * abm + 0.5f, 0, 31) << 11);
			min16 |= (ushort)(SClamp((amg * ab - akg * aar) * mab + 0.5f, 0, 63) << 5);
			min16 |= (ushort)(SClamp((amb * ab - akb * aar) * abm + 0.5f, 0, 31) << 0);
		} 

		ushort oldMin16 = pmin16;
		ushort oldMax16 = pmax16;

		pmin16 = min16;
		pmax16 = max16;

		return oldMin16 != min16 || oldMax16 != max16;
	} 

	private static int SClamp(float y, int p0, int p1)
	{
		int x = (int)y;
		if (x < p0) return p0;
		if (x > p1) return p1;
		return x;
	}

	#endregion

	#endregion
}
