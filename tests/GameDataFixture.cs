// A game data folder made by the writers: the four root archives holding character c2300 (mesh, textures,
// skeleton with a Tail bone the mesh lacks, two animations: 3000 moves Pelvis 6 units a second along x under
// a Master turned a quarter about y at scale 2, 3001 stands Pelvis at y 5), objects o0100 and o1357 (a copy of
// o0100) and map m10_01_00_00
// (layout, a map piece), and the shared files their loading reads (materials, common part textures, the m10
// area textures and the map's extra ones).
// Each texture is one colour by its use: diffuse red, bump map green, specular blue, light map white.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tests.Writers;
using UnityEngine;

namespace Tests;

public static class GameDataFixture
{
    public static readonly string[] Animations = { "3000", "3001" };
    const string Mtd = @"N:\FRPG\data\Material\mtd\P_Dif_Spc_Bmp.mtd";

    static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);

    const ushort Red = 0xF800, Green = 0x07E0, Blue = 0x001F, White = 0xFFFF;

    static byte[] Tpf(string name = null, ushort colour = Red) =>
        TpfWriter.Write(name == null ? new (string, byte[])[0] : new[] { (name, DdsWriter.Solid("DXT1", 4, 4, colour)) });

    // A quad from (-1,0,0) to (1,2,0) on the last of `bones` chained bones, with the given texture parameters.
    static byte[] Model(int bones, params (string, string)[] textures)
    {
        var names = new[] { "Master", "Pelvis", "Spine" };
        var list = Enumerable.Range(0, bones).Select(i => new FlverBone { Name = names[i], Parent = i - 1, Translation = new Vector3(0, i == 0 ? 0 : 0.5f, 0) }).ToList();
        var vertices = new[] { (-1, 0), (1, 0), (-1, 2), (1, 2) }.Select(p => new FlverVertex
        {
            Position = new Vector3(p.Item1, p.Item2, 0), Normal = new Vector3(0, 0, -1), Tangent = new Vector4(1, 0, 0, 1),
            Uv = new Vector2((p.Item1 + 1) / 2f, p.Item2 / 2f), Bones = new[] { (byte)(bones - 1), (byte)0, (byte)0, (byte)0 },
        }).ToList();
        return FlverWriter.Write(list, Mtd, textures, vertices, new ushort[] { 0, 1, 2, 3 }, Enumerable.Range(0, bones).ToList());
    }

    static IEnumerable<(string, byte[], bool)> TextureArchive(string path, params (string, byte[])[] files)
    {
        var (bhd, bdt) = Bhf3Writer.Write(files);
        return new[] { (path + ".tpfbhd", bhd, false), (path + ".tpfbdt", bdt, false) };
    }

    public static void Write(string folder)
    {
        var (chrBhd, chrBdt) = Bhf3Writer.Write(new[] { ("c2300_n.tpf", Tpf("c2300_n", Green)) });
        byte[] chrbnd = Bnd3Writer.Write(new[]
        {
            (100, @"N:\FRPG\data\Model\chr\c2300\c2300.tpf", Tpf("c2300_a")),
            (200, @"N:\FRPG\data\Model\chr\c2300\c2300.flver",
                Model(3, ("g_Diffuse", @"N:\FRPG\data\Model\chr\tex\c2300_a.tga"), ("g_Bumpmap", @"N:\FRPG\data\Model\chr\tex\c2300_n.tga"), ("g_Specular", @"N:\FRPG\data\Model\parts\tex\common_s.tga"))),
            (800, @"N:\FRPG\data\Model\chr\c2300\c2300.chrtpfbhd", chrBhd),
        });
        byte[] anibnd = Bnd3Writer.Write(new[]
        {
            (3000, @"N:\FRPG\data\Model\chr\c2300\hkxwin\a00_3000.hkx", Ascii("1\n0 1 0 0 0 0 0 0 1\n1 1 6 0 0 0 0 0 1\n0 0 0 0 0 0 0.7071068 0 0.7071068 2 2 2\n")),
            (3001, @"N:\FRPG\data\Model\chr\c2300\hkxwin\a00_3001.hkx", Ascii("1\n0 1 0 5 0 0 0 0 1\n")),
            (1000000, @"N:\FRPG\data\Model\chr\c2300\hkxwin\c2300.hkx", Ascii("-1 Master\n0 Pelvis\n1 Spine\n1 Tail\n")),
            (3000000, @"N:\FRPG\data\Model\chr\c2300\taeWin\c2300.tae",
                TaeWriter.Write("c2300.hkxwin", new[] { (3000, "a00_3000.hkxwin"), (3001, "a00_3001.hkxwin") })),
        });

        // Parts: two pieces of one model (the first at index 0, which the camera focuses), an object, an enemy.
        // Events: a light, a sound, an effect, another kind, and one without a point.
        byte[] msb = MsbWriter.Write(
            new[] { ("m1000B0", 0, "m1000B0.flver"), ("o0100", 1, "o0100.flver"), ("c2300", 2, "c2300.flver") },
            new[] { ("light", 0, 0), ("sound", 1, 1), ("sfx", 2, 2), ("area", 5, 3), ("nowhere", 0, -1) },
            new[] { ("p0", new Vector3(1, 0, 0)), ("p1", new Vector3(2, 0, 0)), ("p2", new Vector3(3, 0, 0)), ("p3", new Vector3(4, 0, 0)) },
            new[]
            {
                ("m1000B0_0000", 0, 0, new Vector3(0, 0, 0), Vector3.zero, Vector3.one),
                ("o0100_0000", 1, 1, new Vector3(0, 0, 5), Vector3.zero, Vector3.one),
                ("c2300_0000", 2, 2, new Vector3(0, 0, 6), Vector3.zero, Vector3.one),
                ("m1000B0_0001", 0, 0, new Vector3(10, 0, 0), new Vector3(0, 90, 0), new Vector3(2, 2, 2)),
            });
        var dvdbnd0 = new List<(string, byte[], bool)>
        {
            ("/chr/c2300.chrbnd", chrbnd, true),
            ("/chr/c2300.anibnd", anibnd, true),
            ("/chr/c2300.chrtpfbdt", chrBdt, false),
            ("/map/mapstudio/m10_01_00_00.msb", msb, false),
            ("/map/m10_01_00_00/m1000B0A10.flver", Model(1, ("g_Diffuse", @"N:\FRPG\data\Model\map\tex\m10_wall.tga"), ("g_Lightmap", @"N:\FRPG\data\Model\map\tex\m12_lit_B0m1500.tga")), true),
            ("/map/m10/m10_9999.tpf", Tpf("m10_metal_s", Blue), false),
            ("/map/m12/m12_9999.tpf", Tpf("m12_moss"), false),
        };
        dvdbnd0.AddRange(TextureArchive("/map/m10/m10_0000", ("m10_wall.tpf", Tpf("m10_wall"))));
        for (int i = 1; i < 4; i++) dvdbnd0.AddRange(TextureArchive("/map/m10/m10_000" + i));
        dvdbnd0.AddRange(TextureArchive("/map/m12/m12_0002", ("m12_lit_B0m1500.tpf", Tpf("m12_lit_B0m1500", White))));
        dvdbnd0.AddRange(TextureArchive("/map/m15/m15_0003", (@"\m15_tree_04.tpf", Tpf("m15_tree_04"))));
        Bhd5Writer.Write(folder, "dvdbnd0", dvdbnd0);

        byte[] o0100 = Bnd3Writer.Write(new[]
        {
            (100, @"N:\FRPG\data\Model\obj\o0100\o0100.tpf", Tpf("o0100_a")),
            (200, @"N:\FRPG\data\Model\obj\o0100\o0100.flver", Model(1, ("g_Diffuse", @"N:\FRPG\data\Model\obj\tex\o0100_a.tga"), ("g_Specular", @"N:\FRPG\data\Model\map\tex\m10_metal_s.tga"))),
        });
        byte[] mtd = MtdWriter.Write("P_Dif_Spc_Bmp.fx", new (string, object)[] { ("g_BlendMode", 0) }, new[] { "g_Diffuse", "g_Specular", "g_Bumpmap" });
        Bhd5Writer.Write(folder, "dvdbnd1", new[]
        {
            ("/mtd/Mtd.mtdbnd.dcx", Bnd3Writer.Write(new[] { (0, @"N:\FRPG\data\Material\mtd\P_Dif_Spc_Bmp.mtd", mtd) }), true),
            ("/parts/Common_Body.tpf", Tpf("common_s", Blue), false),
            ("/parts/Common_Ghost.tpf", Tpf(), false),
            ("/obj/o0100.objbnd", o0100, true),
            ("/obj/o1357.objbnd", o0100, true), // whose textures o1358, which is missing, would give
        });
        // Eighteen message files whose name hashes fall in two of the three tables a saved archive holds.
        var msgs = Enumerable.Range(0, 100).Select(n => $"/msg/m{n}.fmg").Where(n => n.GetHash() % 3 < 2)
            .GroupBy(n => n.GetHash() % 3).SelectMany(g => g.Take(9)).Select(n => (n, new byte[1], false)).ToArray();
        Bhd5Writer.Write(folder, "dvdbnd2", msgs);
        Bhd5Writer.Write(folder, "dvdbnd3", msgs);
    }
}
