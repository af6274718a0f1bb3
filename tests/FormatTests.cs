/*
 * Reads each file format the application uses from bytes built by test writers, and checks what
 * the readers give back. Most tests build an archive, texture pack, model, material, map layout or
 * animation table with a writer from Tests.Writers. They save it into a per-instance temporary
 * folder when the reader needs a path, then compare parsed fields or decoded pixels with the
 * values written. Pixels are read one at a time through Px and the Texture2D stub's GetPixels,
 * where row height - 1 is what the comments here call the top row. The last test checks that bad
 * signatures throw and missing files give null.
 */
using System;
using System.IO;
using System.Linq;
using Tests.Writers;
using UnityEngine;
using Xunit;

namespace Tests;

/// <summary>Each file format read the way the application reads it, from writers' bytes.</summary>
public class FormatTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder, named with a
    /// fresh GUID, which Dispose deletes with all its contents.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), "formats-" + Guid.NewGuid().ToString("N"));

    public FormatTests() => Directory.CreateDirectory(_dir);

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Writes the bytes under the test's folder and returns the full path, for readers that open
    /// files by path rather than from a stream.
    /// </summary>
    string Save(string name, byte[] bytes)
    {
        string path = Path.Combine(_dir, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>
    /// A one-texture pack holding a solid 4x4 DXT1 image of colour 0xF800, which the
    /// texture-archive test reads back as opaque red (255, 0, 0, 255).
    /// </summary>
    static byte[] RedTpf(string name) => TpfWriter.Write(new[] { (name, DdsWriter.Solid("DXT1", 4, 4, 0xF800)) });

    /// <summary>
    /// Returns one pixel as a byte tuple, so an assert compares all four channels at once; the
    /// Color from GetPixels is converted to Color32.
    /// </summary>
    static (byte, byte, byte, byte) Px(Texture2D t, int x, int y)
    {
        Color32 c = t.GetPixels(x, y, 1, 1)[0];
        return (c.r, c.g, c.b, c.a);
    }

    [Fact]
    public void RootArchive_ReadsPlainAndDcxEntries()
    {
        // The archive gets two entries: the pack stored as it is, and a binder holding the same
        // pack under id 100 with its flag set to true; the asserts find the flagged entry both as
        // .chrbnd and as .chrbnd.dcx.
        byte[] bnd = Bnd3Writer.Write(new[] { (100, @"N:\chr\c0000.tpf", RedTpf("c0000_a")) });
        Bhd5Writer.Write(_dir, "dvdbnd0", new[] { ("/chr/c0000.tpf", RedTpf("c0000_a"), false), ("/chr/c0000.chrbnd", bnd, true) });

        // FromFile takes the same name, with no extension, that Bhd5Writer was given, here dvdbnd0
        // in the test folder.
        var root = Bhd5.FromFile(Path.Combine(_dir, "dvdbnd0"));
        Assert.Equal(2, root.Entries.Count);
        Assert.Equal(1, root.GetFile<Tpf>("/chr/c0000.tpf").TextureCount);
        Assert.Equal(1, root.GetFile<Bnd>("/chr/c0000.chrbnd").GetFile<Tpf>(100).TextureCount);
        Assert.NotNull(root.GetFile<Bnd>("/chr/c0000.chrbnd.dcx"));
        // A path not in the archive gives null from both GetFile and GetEntry rather than an
        // exception.
        Assert.Null(root.GetFile<Tpf>("/chr/missing.tpf"));
        Assert.Null(root.GetEntry("/chr/missing.tpf"));
    }

    [Fact]
    public void TextureArchive_ReadsFilesFromItsPairedData()
    {
        // Bhf3Writer returns a header and a data blob; the second file is compressed with
        // DcxWriter and stored under a name ending in .dcx.
        var (bhd, bdt) = Bhf3Writer.Write(new[] { ("m10_a.tpf", RedTpf("a")), ("m10_b.tpf.dcx", DcxWriter.Compress(RedTpf("b"))) });
        Bhd5Writer.Write(_dir, "dvdbnd1", new[] { ("/map/m10_0000.tpfbhd", bhd, false), ("/map/m10_0000.tpfbdt", bdt, false) });
        var root = Bhd5.FromFile(Path.Combine(_dir, "dvdbnd1"));

        Bhd header = root.GetFile<Bhd>("/map/m10_0000.tpfbhd");
        // Before PairWithBinary the header cannot read files, and GetFile throws
        // InvalidOperationException, so pairing must come first.
        Assert.Throws<InvalidOperationException>(() => header.GetFile<Tpf>("m10_a.tpf"));
        header.PairWithBinary(root.GetEntry("/map/m10_0000.tpfbdt"));

        // Files keeps the names as stored, .dcx included, while GetFile below finds m10_b by its
        // name without the suffix and returns the decompressed pack.
        Assert.Equal(new[] { "m10_a.tpf", "m10_b.tpf.dcx" }, header.Files.Select(f => f.Name));
        Assert.True(header.GetFile<Tpf>("m10_a.tpf").TryGetTexture("a", out Texture2D a));
        Assert.True(header.GetFile<Tpf>("m10_b.tpf").TryGetTexture("b", out Texture2D b));
        Assert.Equal((255, 0, 0, 255), Px(b, 3, 3));
        Assert.Null(header.GetFile<Tpf>("missing.tpf"));
    }

    [Fact]
    public void Binder_GivesFilesByIdAndByName()
    {
        // One material is stored under two different paths, so name lookups can tell the two
        // entries apart only by path.
        byte[] mtd = MtdWriter.Write("P_Dif.fx", new (string, object)[] { ("g_BlendMode", 0) }, new[] { "g_Diffuse" });
        // The same checks run for binders written in each of the two formats given to the writer.
        foreach (int format in new[] { 0x54, 0x74 })
        {
            var bnd = Bnd.FromStream(new MemoryStream(Bnd3Writer.Write(new[] {
                (100, @"N:\FRPG\data\chr\c0000.tpf", RedTpf("c0000_a")),
                (200, "N:/FRPG/data/Material/mtd/P_Dif.mtd", mtd),
                (300, @"N:\FRPG\素材\P_Bmp.mtd", mtd) }, format)));

            Assert.Equal(1, bnd.GetFile<Tpf>(100).TextureCount);
            // A bare file name finds the entry whose stored path uses forward slashes; the full
            // backslash path on the next line finds the entry whose folder name is not ASCII.
            Assert.Equal("P_Dif.fx", bnd.GetFile<Mtd>("P_Dif.mtd").OriginalFilename);
            Assert.NotNull(bnd.GetFile<Mtd>(@"N:\FRPG\data\Material\mtd\P_Bmp.mtd"));
            // An unknown id and an unknown name both give null.
            Assert.Null(bnd.GetFile<Tpf>(999));
            Assert.Null(bnd.GetFile<Mtd>("None.mtd"));
        }
    }

    [Fact]
    public void TexturePack_DecodesDxt1AndDxt5ToTheirColours()
    {
        // DXT1: red and blue ends; the top row's first pixels take red, blue, then 2/3 red.
        byte[] dxt1 = DdsWriter.Write("DXT1", 4, 4, new byte[] { 0x00, 0xF8, 0x1F, 0x00, 0x24, 0, 0, 0 });
        // DXT5: all green, alpha 255 but the first pixel, which takes the second alpha (0).
        byte[] dxt5 = DdsWriter.Write("DXT5", 4, 4, new byte[] { 255, 0, 1, 0, 0, 0, 0, 0, 0xE0, 0x07, 0xE0, 0x07, 0, 0, 0, 0 });
        var tpf = Tpf.FromFile(Save("c0000.tpf", TpfWriter.Write(new[] { ("c0000_a", dxt1), ("c0000_n", dxt5) })));

        Assert.Equal(2, tpf.TextureCount);
        Assert.True(tpf.TryGetTexture("c0000_a", out Texture2D a));
        Assert.Equal((255, 0, 0, 255), Px(a, 0, 3));
        Assert.Equal((0, 0, 255, 255), Px(a, 1, 3));
        // The third pixel mixes two thirds red with one third blue: 2 × 255 / 3 = 170 red and 255
        // / 3 = 85 blue.
        Assert.Equal((170, 0, 85, 255), Px(a, 2, 3));
        Assert.Equal((255, 0, 0, 255), Px(a, 0, 0));
        Assert.True(tpf.TryGetTexture("c0000_n", out Texture2D n));
        Assert.Equal((0, 255, 0, 0), Px(n, 0, 3));
        Assert.Equal((0, 255, 0, 255), Px(n, 1, 3));

        // Decodes DDS bytes straight from memory to a Texture2D, asking for RGBA output.
        static Texture2D Decode(byte[] dds) => Dds.ParseStream(new MemoryStream(dds), Dds.PixelFormat.RGBA).Texture;
        // DXT3, six wide (two blocks a row): the alpha block first (4 bits, 8 for the first pixel), then blue and
        // red ends, blue not above red yet four colours: the top row takes blue at alpha 136, then 2/3 red.
        byte[] b3 = { 0xF8, 255, 255, 255, 255, 255, 255, 255, 0x1F, 0, 0, 0xF8, 0x0C, 0, 0, 0 };
        // Six pixels wide needs two 4-pixel blocks per row, so b3 is given twice; the last two of
        // those eight columns lie beyond the texture.
        Texture2D dxt3 = Decode(DdsWriter.Write("DXT3", 6, 4, b3.Concat(b3).ToArray()));
        Assert.Equal((0, 0, 255, 136), Px(dxt3, 0, 3));
        Assert.Equal((170, 0, 85, 255), Px(dxt3, 1, 3));
        // Sides not multiples of four take whole blocks; levels halve rounding down (5, 2, 1) as the texture's:
        // DXT1 red but for the last level's top row, blue.
        Assert.Equal((0, 255, 0, 255), Px(Decode(DdsWriter.Solid("DXT5", 4, 6, 0x07E0)), 3, 5));
        byte[] red = { 0x00, 0xF8, 0x00, 0xF8, 0, 0, 0, 0 }, blueTop = { 0x00, 0xF8, 0x1F, 0x00, 0x55, 0, 0, 0 };
        // Five across gives levels of 5, 2 and 1 pixels, needing 2 × 2 = 4 blocks, then 1, then 1:
        // six blocks in all, so the five red blocks fill levels 0 and 1 and blueTop is the whole
        // last level.
        Texture2D mips = Decode(DdsWriter.Write("DXT1", 5, 5, Enumerable.Repeat(red, 5).Append(blueTop).SelectMany(b => b).ToArray(), 3));
        Assert.Equal((255, 0, 0, 255), Px(mips, 4, 4));
        Assert.Equal((0, 0, 255, 255), Last(mips));
        // No fourcc: the masks say which byte holds each channel (B, G, R, A here); each level is read at its
        // own size; with no alpha mask (24 bits) the pixels are opaque.
        uint[] bgra = { 0xFF0000, 0xFF00, 0xFF, 0xFF000000 };
        // Levels of 16, 4 and 1 pixels at four bytes each: 20 copies of 0x10 0x20 0x30 0x40 fill
        // the first two levels, and 1 2 3 4 is the single pixel of the third.
        byte[] levels = Enumerable.Repeat(new byte[] { 0x10, 0x20, 0x30, 0x40 }, 20).SelectMany(b => b).Concat(new byte[] { 1, 2, 3, 4 }).ToArray();
        // No fourcc, three levels, 32 bits a pixel and four masks; the red mask 0xFF0000 picks the
        // third byte, so pixel (0, 0) reads red 0x30, green 0x20, blue 0x10 and alpha 0x40.
        Texture2D raw = Decode(DdsWriter.Write(null, 4, 4, levels, 3, 32, bgra));
        Assert.Equal((0x30, 0x20, 0x10, 0x40), Px(raw, 0, 0));
        Assert.Equal((3, 2, 1, 4), Last(raw));
        // A 1x1 texture at 24 bits with three masks only: bytes 1 2 3 give red 3, green 2 and blue
        // 1, and alpha is filled as 255.
        Assert.Equal((3, 2, 1, 255), Px(Decode(DdsWriter.Write(null, 1, 1, new byte[] { 1, 2, 3 }, 1, 24, bgra[..3])), 0, 0));

        static (byte, byte, byte, byte) Last(Texture2D t)
        {
            Color32 c = t.GetPixels(0, 0, 1, 1, 2)[0]; // the third level's
            return (c.r, c.g, c.b, c.a);
        }
    }

    [Fact]
    public void Model_ReadsBonesMaterialFacesAndVertices()
    {
        // The first bone leaves Parent unset and reads back with parent id 65535; Scale.z reads 1
        // although the initializers set no scale.
        var bones = new[] {
            new FlverBone { Name = "Master", Translation = new Vector3(0, 1, 0) },
            new FlverBone { Name = "Spine", Parent = 0, Translation = new Vector3(0, 0.5f, 0) } };
        // Texture paths are cut to the file name without directory or extension, so c0000_a.tga
        // becomes c0000_a; no specular texture is written, so SpecularTexName is null.
        var textures = new[] { ("g_Diffuse", "N:/FRPG/data/chr/c0000_a.tga"), ("g_Bumpmap", "c0000_n.tga") };
        var vertices = new[] {
            new FlverVertex { Position = new Vector3(1, 2, 3), Normal = new Vector3(0, 1, 0), Tangent = new Vector4(1, 0, 0, -1),
                Uv = new Vector2(0.5f, 0.25f), Uv2 = new Vector2(1, 0), Color = new Color32(10, 20, 30, 40),
                Bones = new byte[] { 0, 1, 0, 0 }, Weights = new[] { 0.5f, 0.5f, 0, 0 } },
            new FlverVertex { Position = new Vector3(0, 1, 0) },
            new FlverVertex { Position = new Vector3(1, 0, 0) } };

        // Runs once with one UV set and once with two; the second UV array stays empty unless two
        // are written.
        foreach (bool twoUvs in new[] { false, true })
        {
            // The arguments before the flag are the face indices and the list {1, 0}; the expected
            // bone indices below match looking each vertex's local index up in that list.
            var flver = Flver.FromFile(Save("c0000.flver", FlverWriter.Write(bones, "N:/mtd/P_Dif.mtd", textures,
                vertices, new ushort[] { 0, 1, 2 }, new[] { 1, 0 }, twoUvs)));

            Assert.Equal(new[] { "Master", "Spine" }, flver.Bones.Select(b => b.Name));
            Assert.Equal(new[] { 65535, 0 }, flver.Bones.Select(b => b.ParentId));
            Assert.Equal(0.5f, flver.Bones[1].Translation.y);
            Assert.Equal(1f, flver.Bones[1].Scale.z);

            Flver_Mesh mesh = Assert.Single(flver.Meshes);
            Assert.Equal("N:/mtd/P_Dif.mtd", mesh.Material.MtdName);
            Assert.Equal(("c0000_a", "c0000_n", null), (mesh.Diffuse1TexName, mesh.Bumpmap1TexName, mesh.SpecularTexName));
            Assert.Equal(new[] { 0, 1, 2 }, mesh.Facesets[0].Indices);

            Assert.Equal(3, mesh.VertexPositions.Length);
            Vector3 p = mesh.VertexPositions[0], n = mesh.VertexNormals[0];
            Vector4 t = mesh.VertexTangents[0];
            Assert.Equal((1f, 2f, 3f, 0f, 1f, 0f), (p.x, p.y, p.z, n.x, n.y, n.z));
            Assert.Equal((1f, -1f), (t.x, t.w));
            Assert.Equal((0.5f, 0.25f), (mesh.VertexUV1s[0].x, mesh.VertexUV1s[0].y));
            Assert.Equal(twoUvs ? 3 : 0, mesh.VertexUV2s.Length);
            if (twoUvs)
                Assert.Equal((1f, 0f), (mesh.VertexUV2s[0].x, mesh.VertexUV2s[0].y));
            Color32 c = mesh.VertexColors[0];
            Assert.Equal((10, 20, 30, 40), (c.r, c.g, c.b, c.a));

            BoneWeight w = mesh.VertexBoneWeights[0];
            // Local bones 0 and 1 read as 1 and 0; the second vertex, given no bones or weights,
            // reads as bone 1 at full weight.
            Assert.Equal((1, 0), (w.boneIndex0, w.boneIndex1));
            Assert.Equal(0.5f, w.weight0, 3);
            Assert.Equal(0.5f, w.weight1, 3);
            Assert.Equal((1, 1f), (mesh.VertexBoneWeights[1].boneIndex0, mesh.VertexBoneWeights[1].weight0));
        }
    }

    [Fact]
    public void Material_ReadsConstantsAndNamesItsShader()
    {
        // Four constants, of type int, float, float pair and bool, then two texture parameters;
        // the asserts expect them back in written order.
        var mtd = Mtd.FromFile(Save("P_Dif.mtd", MtdWriter.Write("P_Dif.fx",
            new (string, object)[] { ("g_BlendMode", 1), ("g_SpecularPower", 2.5f), ("g_DetailBump_UVScale", new[] { 2f, 3f }), ("g_Lit", true) },
            new[] { "g_Diffuse", "g_Bumpmap" })));

        Assert.Equal("P_Dif.fx", mtd.OriginalFilename);
        Assert.Equal(new[] { "g_BlendMode", "g_SpecularPower", "g_DetailBump_UVScale", "g_Lit" }, mtd.Constants.Select(c => c.Name));
        Assert.All(mtd.Constants, c => Assert.Equal(Mtd_ParameterType.External, c.ParameterType));
        Assert.Equal((Mtd_ParameterValueType.Int, 1), (mtd.Constants[0].ValueType, mtd.Constants[0].Value_Int));
        Assert.Equal(2.5f, mtd.Constants[1].Value_Float);
        Assert.Equal(new[] { 2f, 3f }, mtd.Constants[2].Value_Float2);
        Assert.True(mtd.Constants[3].Value_Bool);
        Assert.Equal(new[] { "g_Diffuse", "g_Bumpmap" }, mtd.Parameters.Select(c => c.Name));

        var tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        // Shader.Find in the Rendering stub returns a shader for any name, so this checks only the
        // name GetMaterial builds, with one blank texture passed twice and three nulls.
        Assert.Equal("DarkSouls/Cutout/Phn_Dif___Bmp______Csd", mtd.GetMaterial(tex, tex, null, null, null).shader.name);
    }

    [Fact]
    public void MapLayout_ReadsModelsEventsPointsAndParts()
    {
        var one = new Vector3(1, 1, 1);
        // Each section mixes in empty or non-ASCII names; the asserts show that the empty-named
        // model and point are left out and that non-ASCII names read back unchanged.
        var msb = Msb.FromFile(Save("m10_00_00_00.msb", MsbWriter.Write(
            new[] { ("m1000B0", 0, @"N:\map\m1000B0.sib"), ("", 0, ""), ("o1234", 1, "o1234.sib") },
            new[] { ("灯り", 0, 1), ("reverb", 1, 0) },
            new[] { ("地点", new Vector3(1, 2, 3)), ("", one) },
            new[] { ("m1000B0_0000", 0, 0, one, one, one), ("o1234_0000", 1, 1, one, one, one), ("c2300_0000", 2, 2, one, one, one) })));

        Assert.Equal(new[] { "m1000B0", "o1234" }, msb.Models.Select(m => m.Name));
        Assert.Equal((1, "o1234.sib"), (msb.Models[1].Type, msb.Models[1].Filename));
        // Event type 0 reads as PointLight and keeps its point index 1.
        Assert.Equal(("灯り", Msb_Event.EventType.PointLight, 1), (msb.Events[0].Name, msb.Events[0].Type, msb.Events[0].PointIndex));
        Assert.Equal(new[] { 1 }, msb.Events[0].Op2Elements);
        Assert.Equal(new[] { 1, 2 }, msb.Events[1].Op2Elements);
        Msb_Point point = Assert.Single(msb.Points);
        Assert.Equal(("地点", 1f, 2f, 3f), (point.Name, point.Pos.x, point.Pos.y, point.Pos.z));
        // Part types follow the writer's order of parts: map piece, object, then entity.
        Assert.Equal(new[] { Msb_Parts.MsbPartType.MapPiece, Msb_Parts.MsbPartType.Objects, Msb_Parts.MsbPartType.Entities },
            msb.Parts.Select(p => p.Type));
    }

    [Fact]
    public void AnimationTable_ReadsIdsAndFindsTheirFiles()
    {
        // The skeleton is written with a .hkxwin extension, with four animations: two named, one
        // with an empty name and one with a null name.
        var tae = Tae.FromFile(Save("c2300.tae", TaeWriter.Write("c2300.hkxwin",
            new[] { (0, "a00_0000.hkxwin"), (3000, "a00_3000.hkxwin"), (5, ""), (6, null) })));

        // .hkxwin becomes .hkx, both in the skeleton's name and in each animation's file name.
        Assert.Equal("c2300.hkx", tae.SkeletonFilename);
        // Id 6, written with a null name, is left out, while id 5 keeps its empty name; the keys
        // are sorted because a dictionary's order is not fixed.
        Assert.Equal(new[] { 0, 5, 3000 }, tae.AnimIds2Filenames.Keys.OrderBy(k => k));
        Assert.Equal(("a00_0000.hkx", ""), (tae.AnimIds2Filenames[0], tae.AnimIds2Filenames[5]));
        Save("a00_3000.hkx", new byte[1]);
        // Only a00_3000.hkx exists in the folder, so it alone is returned, as a full path;
        // a00_0000.hkx is absent and id 5 has no name.
        Assert.Equal(new[] { Path.Combine(_dir, "a00_3000.hkx") }, tae.GetValidFilenames(_dir));
    }

    [Fact]
    public void Dds_SerializedTextureReadsBack()
    {
        // 8x4 with no mipmaps; index i is row i / 8 and column i % 8, so columns 0 to 3 are red
        // and 4 to 7 blue.
        var tex = new Texture2D(8, 4, TextureFormat.RGBA32, false);
        tex.SetPixels32(Enumerable.Range(0, 32).Select(i => i % 8 < 4 ? new Color32(255, 0, 0, 255) : new Color32(0, 0, 255, 255)).ToArray(), 0);

        // GetSerializingBytes fills data and returns how many of its bytes are used, so the stream
        // is cut to that size.
        int size = Dds.GetSerializingBytes(tex, Dds.PixelFormat.RGBA, out byte[] data);
        Texture2D back = Dds.ParseStream(new MemoryStream(data, 0, size), Dds.PixelFormat.RGBA).Texture;

        Assert.Equal((8, 4), (back.width, back.height));
        Assert.Equal((255, 0, 0, 255), Px(back, 0, 0));
        Assert.Equal((0, 0, 255, 255), Px(back, 7, 3));

        // Six high: blocks run down from the top, the lowest reaching below the texture. Its first pixel is an end
        // colour (black); the top row's alpha 0 stays in the top row.
        var odd = new Texture2D(4, 6, TextureFormat.RGBA32, false);
        // Indices 20 to 23 form row 5, the top row, and get alpha 0; index 0 is pixel (0, 0), the
        // black one.
        odd.SetPixels32(Enumerable.Range(0, 24).Select(i => i == 0 ? new Color32(0, 0, 0, 255) : new Color32(255, 255, 255, (byte)(i < 20 ? 255 : 0))).ToArray(), 0);
        size = Dds.GetSerializingBytes(odd, Dds.PixelFormat.RGBA, out data);
        back = Dds.ParseStream(new MemoryStream(data, 0, size), Dds.PixelFormat.RGBA).Texture;
        Assert.Equal((0, 0, 0, 255), Px(back, 0, 0));
        Assert.Equal((255, 255, 255, 255), Px(back, 1, 0));
        Assert.Equal((255, 255, 255, 0), Px(back, 0, 5));
    }

    [Fact]
    public void Parsers_RejectBadSignaturesAndMissingFiles()
    {
        Func<Stream> junk = () => new MemoryStream(Blob.Ascii(new string('x', 256)));
        // Assert.Throws matches the exact type, so each of these readers must throw IOException
        // itself and not a subclass.
        Assert.Throws<IOException>(() => Bnd.FromStream(junk()));
        Assert.Throws<IOException>(() => Bhd.FromStream(junk()));
        Assert.Throws<IOException>(() => Tpf.FromStream(junk()));
        Assert.Throws<IOException>(() => Flver.FromStream(junk()));
        Assert.Throws<IOException>(() => Mtd.FromStream(junk()));
        Assert.Throws<IOException>(() => Tae.FromStream(junk()));
        Assert.Throws<IOException>(() => Dds.ParseStream(junk(), Dds.PixelFormat.RGBA));
        // Msb must throw a plain Exception; a more specific exception type would fail this assert.
        Assert.Throws<Exception>(() => Msb.FromStream(junk()));
        Save("bad.bhd5", Blob.Ascii(new string('x', 256)));
        // Bhd5.FromFile takes a name without extension, as in the archive tests; with junk saved
        // as bad.bhd5 it must give null rather than throw.
        Assert.Null(Bhd5.FromFile(Path.Combine(_dir, "bad")));

        string missing = Path.Combine(_dir, "missing");
        // For a path that does not exist, each FromFile and Dds.Parse give null instead of
        // throwing.
        Assert.Null(Bhd5.FromFile(missing));
        Assert.Null(Bhd.FromFile(missing));
        Assert.Null(Tpf.FromFile(missing));
        Assert.Null(Flver.FromFile(missing));
        Assert.Null(Mtd.FromFile(missing));
        Assert.Null(Msb.FromFile(missing));
        Assert.Null(Tae.FromFile(missing));
        Assert.Null(Dds.Parse(missing, Dds.PixelFormat.RGBA));
    }
}
