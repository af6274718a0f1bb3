using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

namespace Tests;

/// <summary>Animations: skeletons bound to mesh bones and the library's lifetime.</summary>
public class AnimationTests : IDisposable
{
    // Skeleton: Master > Pelvis > (Spine, Tail); the mesh has no Tail bone.
    const string Skeleton = "-1 Master\n0 Pelvis\n1 Spine\n1 Tail\n";
    // A: Pelvis moves 60 units along x a second; Master holds a quarter turn about y at scale 2.
    const string AnimA = "1\n0 1 0 0 0 0 0 0 1\n1 1 60 0 0 0 0 0 1\n0 0 0 0 0 0 0.7071068 0 0.7071068 2 2 2\n";
    // B: Pelvis stands at y 5.
    const string AnimB = "1\n0 1 0 5 0 0 0 0 1\n";

    readonly string _dir = Path.Combine(Path.GetTempPath(), "anim-" + Guid.NewGuid().ToString("N"));
    GameObject _root, _master, _pelvis, _spine;

    public AnimationTests()
    {
        Player.Reset();
    }

    public void Dispose()
    {
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
    }

    static Hkx Bytes(string text) => Hkx.FromStream(new MemoryStream(Encoding.ASCII.GetBytes(text)));

    // A character root with a MeshBoneBinder, whose mesh bones lie flat under it, as a mesh can have them.
    void BuildCharacter()
    {
        _root = new GameObject("c0000");
        _root.AddComponent<MeshBoneBinder>();
        GameObject Bone(string name)
        {
            var go = new GameObject(name);
            go.transform.parent = _root.transform;
            return go;
        }
        (_master, _pelvis, _spine) = (Bone("Master"), Bone("Pelvis"), Bone("Spine"));
    }

    [Fact]
    public void MeshBoneBinder_BindsDrivesAndUnloadsSkeleton()
    {
        Directory.CreateDirectory(_dir);
        string path = Path.Combine(_dir, "c0000.hkx");
        File.WriteAllText(path, Skeleton);
        byte[] anim = Encoding.ASCII.GetBytes(AnimA);
        Player.Build(BuildCharacter);
        var binder = _root.GetComponent<MeshBoneBinder>();

        binder.BindBones(path, _root);
        Assert.Same(_root.transform, _master.transform.parent);
        Assert.Same(_master.transform, _pelvis.transform.parent);
        Assert.Same(_pelvis.transform, _spine.transform.parent);
        Assert.Equal(2, _pelvis.transform.childCount); // Spine and a bone made for Tail
        int animId = HavokDLL.LoadAnimation(binder.Skeleton, anim);
        HavokDLL.StepAnimation(animId, 0.25f);
        binder.UpdateBones(animId);
        Assert.Equal(15f, _pelvis.transform.localPosition.x, 3);
        Assert.Equal(2f, _master.transform.localScale.x, 4);

        // Binding again unloads the first skeleton; Reset unloads the second.
        var first = binder.Skeleton;
        binder.BindBones(path, _root);
        var second = binder.Skeleton;
        Assert.Equal(0, HavokDLL.LoadAnimation(first, anim));
        Assert.NotEqual(0, HavokDLL.LoadAnimation(second, anim));
        binder.Reset();
        Assert.Null(binder.Skeleton.Bones);
        Assert.Equal(0, HavokDLL.LoadAnimation(second, anim));
    }

    [Fact]
    public void HavokGlobal_StartsLibraryAndShutsItDownWithTheLastInstance()
    {
        HavokDLL.Init(null); // no error callback until a HavokGlobal starts the library
        TextWriter console = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            GameObject havok = null;
            Player.Build(() =>
            {
                havok = new GameObject("Havok");
                havok.AddComponent<HavokGlobal>();
                new GameObject("Havok again").AddComponent<HavokGlobal>(); // a later scene's copy
            });
            var skeleton = Bytes(Skeleton).Skeleton;
            Player.Frame();
            Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(HavokGlobal)));
            Assert.Equal(0, HavokDLL.LoadAnimation(skeleton, Encoding.ASCII.GetBytes("not an animation")));
            Assert.Contains("Warning: Havok: animation line 1 does not parse", log.ToString());
            Assert.NotEqual(0, HavokDLL.LoadAnimation(skeleton, Encoding.ASCII.GetBytes(AnimB))); // the copy's end kept it running

            UnityEngine.Object.Destroy(havok);
            Player.Frame();
            Assert.Equal(0, HavokDLL.LoadAnimation(skeleton, Encoding.ASCII.GetBytes(AnimB)));
        }
        finally
        {
            Console.SetError(console);
        }
    }
}
