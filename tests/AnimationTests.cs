using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using com.ootii.Messages;
using UnityEngine;
using Xunit;

namespace Tests;

/// <summary>Animations: skeletons bound to mesh bones, the animation list and the library's lifetime.</summary>
public class AnimationTests : IDisposable
{
    // Skeleton: Master > Pelvis > (Spine, Tail); the mesh has no Tail bone.
    const string Skeleton = "-1 Master\n0 Pelvis\n1 Spine\n1 Tail\n";
    // A: Pelvis moves 60 units along x a second; Master holds a quarter turn about y at scale 2.
    const string AnimA = "1\n0 1 0 0 0 0 0 0 1\n1 1 60 0 0 0 0 0 1\n0 0 0 0 0 0 0.7071068 0 0.7071068 2 2 2\n";
    // B: Pelvis stands at y 5.
    const string AnimB = "1\n0 1 0 5 0 0 0 0 1\n";

    readonly List<object> _feedback = new List<object>();
    readonly string _dir = Path.Combine(Path.GetTempPath(), "anim-" + Guid.NewGuid().ToString("N"));
    UIPopupList _popup;
    AnimationListController _list;
    NextAnimationButton _next;
    PrevAnimationButton _prev;
    GameObject _buttons, _root, _master, _pelvis, _spine;

    public AnimationTests()
    {
        Player.Reset();
        MessageDispatcher.AddListener(Messages.Feedback, OnFeedback);
    }

    public void Dispose()
    {
        MessageDispatcher.RemoveListener(Messages.Feedback, OnFeedback);
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
    }

    void OnFeedback(IMessage m) => _feedback.Add(m.Data);

    static Hkx Bytes(string text) => Hkx.FromStream(new MemoryStream(Encoding.ASCII.GetBytes(text)));

    static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

    // A character root whose mesh bones lie flat under it, as a mesh can have them.
    void BuildCharacter(Type binder)
    {
        _root = new GameObject("c0000");
        if (binder != null) _root.AddComponent(binder);
        GameObject Bone(string name)
        {
            var go = new GameObject(name);
            go.transform.parent = _root.transform;
            return go;
        }
        (_master, _pelvis, _spine) = (Bone("Master"), Bone("Pelvis"), Bone("Spine"));
    }

    void AssertSkeletonHierarchy()
    {
        Assert.Same(_root.transform, _master.transform.parent);
        Assert.Same(_master.transform, _pelvis.transform.parent);
        Assert.Same(_pelvis.transform, _spine.transform.parent);
        Assert.Equal(2, _pelvis.transform.childCount); // Spine and a bone made for Tail
    }

    // The workspace scene's animation list, its buttons and their visibility, then a character.
    void BuildScene()
    {
        Player.Build(() =>
        {
            new GameObject("Havok").AddComponent<HavokGlobal>();
            var listGo = new GameObject("AnimationList");
            _popup = listGo.AddComponent<UIPopupList>();
            _list = listGo.AddComponent<AnimationListController>();
            _list.AnimationListDropdown = _popup;
            _buttons = new GameObject("AnimationButtons");
            _buttons.transform.parent = listGo.transform;
            _next = new GameObject("Next").AddComponent<NextAnimationButton>();
            _prev = new GameObject("Prev").AddComponent<PrevAnimationButton>();
            _next.transform.parent = _prev.transform.parent = _buttons.transform;
            _next.Controller = _prev.Controller = _list;
            var visible = listGo.AddComponent<VisibleIfAnimationsAvailable>();
            visible.Controller = _list;
            visible.Target = _buttons;
            BuildCharacter(null);
        });
    }

    // What a selected character does with its skeleton and animations (CharacterElement).
    void Animate(Dictionary<int, Hkx> anims)
    {
        var binding = _root.AddComponent<UnityBoneBinding>();
        Call(binding, "BindBones", Bytes(Skeleton).Skeleton);
        var animator = _root.AddComponent<UnityAnimation>();
        typeof(UnityAnimation).GetField("BoneBinding", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(animator, binding);
        Call(animator, "PrepareToAnimate", Bytes(Skeleton).Skeleton, anims);
        Call(_list, "PopulateAnimationList", animator);
    }

    [Fact]
    public void SelectedCharacter_BindsBonesPlaysFirstAnimationAndShowsButtons()
    {
        BuildScene();
        Player.Frame();
        Assert.False(_buttons.activeSelf);

        Animate(new Dictionary<int, Hkx> { [3000] = Bytes(AnimA), [3001] = Bytes(AnimB) });
        Player.Frames(3);

        Assert.True(_buttons.activeSelf);
        Assert.Equal(new[] { "3000", "3001" }, _popup.items);
        Assert.Equal("3000", _popup.value);
        AssertSkeletonHierarchy();
        Assert.Equal(3f, _pelvis.transform.localPosition.x, 3); // three steps of 1/60 s
        Quaternion q = _master.transform.localRotation;
        Assert.Equal(new[] { 0f, 0.7071f, 0f, 0.7071f }, new[] { q.x, q.y, q.z, q.w }.Select(v => MathF.Round(v, 4)));
        Assert.Equal(2f, _master.transform.localScale.z, 4);

        // Selecting an object or a map empties the list and hides the buttons.
        Call(_list, "PopulateAnimationList", new object[] { null });
        Player.Frame();
        Assert.False(_buttons.activeSelf);
        Assert.Empty(_popup.items);
    }

    [Fact]
    public void NextAndPreviousWrap_DropdownPicks_MissingAnimationSendsFeedback()
    {
        BuildScene();
        Animate(new Dictionary<int, Hkx> { [3000] = Bytes(AnimA), [3001] = Bytes(AnimB), [3002] = null });
        Assert.Empty(_feedback);

        _prev.OnClick(); // from the first to the last, which is missing
        Assert.Equal("3002", _popup.value);
        Assert.Contains(Localization.Get("Feedback_MissingAnimation"), _feedback);

        _next.OnClick(); // from the last to the first
        Assert.Equal("3000", _popup.value);
        _next.OnClick();
        Player.Frame();
        Assert.Equal("3001", _popup.value);
        Assert.Equal(5f, _pelvis.transform.localPosition.y, 4);

        _popup.value = "3000"; // the user picks it in the dropdown
        Player.Frame();
        Assert.Equal(new Vector3(1f, 0f, 0f).ToString(), _pelvis.transform.localPosition.ToString());
    }

    [Fact]
    public void MeshBoneBinder_BindsDrivesAndUnloadsSkeleton()
    {
        Directory.CreateDirectory(_dir);
        string path = Path.Combine(_dir, "c0000.hkx");
        File.WriteAllText(path, Skeleton);
        byte[] anim = Encoding.ASCII.GetBytes(AnimA);
        Player.Build(() => BuildCharacter(typeof(MeshBoneBinder)));
        var binder = _root.GetComponent<MeshBoneBinder>();

        binder.BindBones(path, _root);
        AssertSkeletonHierarchy();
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
