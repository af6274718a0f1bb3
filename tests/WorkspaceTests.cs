/*
 * These tests drive the Workspace scene through Player and the TestScene helpers, and check the
 * scene by looking up objects by path. The constructor writes the fixture data and moves the
 * current directory to a temporary folder. It also sends PLAYERPREFS_PATH and Console.Error into
 * that test's own sinks, then loads the scene and runs one frame. Dispose undoes these steps and
 * deletes the folder. The helpers read the entity list's ten reused row slots and switch or click
 * through its popup. AssertNoErrors checks the error text captured during the test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Tests.TestScene;

namespace Tests;

/// <summary>
/// The Workspace scene on the fixture's data folder: browsing, the language's names, selecting a character, an
/// object and a map, playing a character's animations, saving a changed element, saving the root archives.
/// With FIXTURE_DATA_DIR set, the fixture is written there and kept.
/// </summary>
public class WorkspaceTests : IDisposable
{
    /// <summary>
    /// Path prefix for the entity list's widgets; the helpers append "Grid", "Display" or "Scroll
    /// Bar" to it.
    /// </summary>
    const string List = "Workspace UI/Entity List/";
    /// <summary>
    /// Leave appends "/Title", "/Yes" or "/No" to this path to reach the dialog's parts.
    /// </summary>
    const string Dialog = "Workspace UI/Modal Dialog";
    /// <summary>
    /// Field initializers run before the constructor changes the directory, so this holds the
    /// caller's directory for Dispose to restore.
    /// </summary>
    readonly string _cwd = Directory.GetCurrentDirectory();
    /// <summary>
    /// A new folder name for each test instance, for example "workspace-" followed by 32 hex
    /// digits, because format "N" leaves out the dashes.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), "workspace-" + Guid.NewGuid().ToString("N"));
    readonly TextWriter _console = Console.Error;
    /// <summary>
    /// Collects everything written to Console.Error while the scene runs, so AssertNoErrors can
    /// scan it afterwards.
    /// </summary>
    readonly StringWriter _errors = new StringWriter();

    public WorkspaceTests()
    {
        Player.Reset();
        Directory.CreateDirectory(_dir);
        // GetFullPath makes the path absolute before the current directory changes, so a relative
        // FIXTURE_DATA_DIR still points where the caller meant.
        string data = Path.GetFullPath(System.Environment.GetEnvironmentVariable("FIXTURE_DATA_DIR") ?? Path.Combine(_dir, "data"));
        GameDataFixture.Write(data);
        // user.toc and the save folder are relative to the current directory; the program's own files are not.
        Directory.SetCurrentDirectory(_dir);
        // Keeps the player prefs inside the temporary folder; Dispose sets the variable back to
        // null.
        System.Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(_dir, "prefs.txt"));
        // The global:: and System. qualifiers keep the program's Environment singleton apart from
        // System.Environment.
        global::Environment.Instance.DarkSoulsDataDir = data;
        // The redirect is set before the scene loads, so errors raised while loading are captured
        // too.
        Console.SetError(_errors);
        Scenes.Register();
        Player.LoadScene(Scenes.WorkspaceScene);
        // One frame runs before any test reads the list, and the first test reads the labels
        // straight away.
        Player.Frame();
    }

    public void Dispose()
    {
        // The original directory is restored before the folder is deleted, because Windows refuses
        // to delete a process's current directory.
        Player.Reset();
        Console.SetError(_console);
        Directory.SetCurrentDirectory(_cwd);
        System.Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", null);
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// The grid keeps ten row objects and only changes their labels and visibility as the list
    /// scrolls.
    /// </summary>
    static GameObject Entry(int i) => Find(List + "Grid").transform.GetChild(i).gameObject;
    static string Label(GameObject go) => go.GetComponentInChildren<UILabel>().text;
    /// <summary>
    /// Hidden rows are skipped, so the eight-map list yields eight labels, not ten.
    /// </summary>
    static string[] Labels() => Enumerable.Range(0, 10).Select(Entry).Where(e => e.activeSelf).Select(Label).ToArray(); // the rows shown
    /// <summary>
    /// The popup's value is a localization key such as "Popup_Display_Characters", not the text
    /// shown.
    /// </summary>
    static void Show(string list) => Find(List + "Display").GetComponent<UIPopupList>().value = list;

    /// <summary>
    /// The name must be on the rows currently shown, or First throws; the test then requires
    /// Player.Wait to report that loading finished.
    /// </summary>
    static void Select(string list, string name)
    {
        Show(list);
        Click(Enumerable.Range(0, 10).Select(Entry).First(e => Label(e) == name));
        Assert.True(Player.Wait());
    }

    static SkinnedMeshRenderer Mesh(string path) => Find(path).GetComponentInChildren<SkinnedMeshRenderer>();
    // The colour of the material's texture in the slot (the fixture colours textures by their use).
    static string Texture(SkinnedMeshRenderer r, string slot) =>
        r.sharedMaterial.GetTexture(slot) is Texture2D t ? ((Color32)t.GetPixels(0, 0, 1, 1)[0]) switch
        { { r: 255, g: 0, b: 0 } => "diffuse", { r: 0, g: 255, b: 0 } => "bump", { r: 0, g: 0, b: 255 } => "specular", { r: 255, g: 255, b: 255 } => "light", _ => "?" } : null;
    /// <summary>
    /// Lists the direct children only, in their hierarchy order.
    /// </summary>
    static Transform[] Kids(GameObject go) => Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).ToArray();
    static string[] Children(string path) => Kids(Find(path)).Select(t => t.name).ToArray();

    /// <summary>
    /// With (?m), ^ matches at every line start, so any captured line beginning with Error or
    /// Exception fails the test.
    /// </summary>
    void AssertNoErrors() => Assert.DoesNotMatch("(?m)^(Error|Exception)", _errors.ToString());

    /// <summary>
    /// The two positions are compared as strings, so they only need to match to the precision
    /// Vector3.ToString prints.
    /// </summary>
    static void AssertFocusedOn(SkinnedMeshRenderer r) =>
        Assert.Equal(r.bounds.center.ToString(), Find("Orbit Target").transform.position.ToString());

    [Fact]
    public void Browse_ListsEachKindSortedTenAtATime_PopupSwitchesList_WheelAndBarScroll_ShortListShowsOnlyItsOwn()
    {
        Assert.All(new[] { 0, 1 }, i => Assert.NotEmpty(Workspace.Instance.RootArchives[i].Entries));
        // The eight maps fit within the ten rows, so the maps list, shown when the scene opens,
        // never scrolls.
        var maps = new[] { "m10_01", "m12_00", "m12_01", "m14_01", "m15_01", "m16_00", "m17_00", "m18_00" }.Select(m => "Map " + m + "_00_00");
        Assert.Equal(maps, Labels());

        Show("Popup_Display_Characters");
        string[] top = Labels();
        Assert.Equal("Character c2300", top[0]);
        Assert.All(top, l => Assert.StartsWith("Character ", l));
        // Rows must already be in ordinal order, the same order OrderBy gives with
        // StringComparer.Ordinal.
        Assert.Equal(top.OrderBy(l => l, StringComparer.Ordinal), top);

        var bar = Find(List + "Scroll Bar").GetComponent<UIScrollBar>();
        // A negative wheel delta moves the list down by one row.
        Entry(3).SendMessage("OnScroll", -1f); // the wheel, sent to the entry under the pointer
        Assert.Equal(top.Skip(1), Labels().Take(9));
        // With 19 characters and 10 rows there are 9 scroll positions, so one row down puts the
        // bar at 1/9, about 0.1111.
        Assert.Equal(1f / 9, bar.value, 4); // 19 characters, 10 shown
        // At 1 the last page shows, characters 10 to 19, from c2909 to c5362.
        bar.value = 1f;
        Assert.Equal(new[] { "Character c2909", "Character c5362" }, new[] { Labels()[0], Labels()[9] });
        // Scrolling down at the end leaves the list where it is.
        Entry(3).SendMessage("OnScroll", -1f);
        Assert.Equal("Character c2909", Labels()[0]);
        // A positive delta moves up one row, so the character before c2909 comes first.
        Entry(3).SendMessage("OnScroll", 1f);
        Assert.Equal("Character c2861", Labels()[0]);

        Show("Popup_Display_Objects");
        Assert.Equal("Object o0100", Labels()[0]);
        // Switching lists returns to the top and resets the bar to 0.
        Assert.Equal(0f, bar.value);

        Show("Popup_Display_Maps"); // back to the list shorter than the rows, scrolled both ways
        // Neither the wheel nor the bar may move a list that is shorter than the rows.
        Entry(3).SendMessage("OnScroll", -1f);
        bar.value = 0.5f;
        Entry(3).SendMessage("OnScroll", 1f);
        Assert.Equal(maps, Labels());

        Player.Reset(); // the scene loaded anew scrolls its own list
        Scenes.Register();
        Player.LoadScene(Scenes.WorkspaceScene);
        Player.Frame();
        Show("Popup_Display_Characters");
        // After the reload, one wheel step again moves exactly one row.
        Entry(3).SendMessage("OnScroll", -1f);
        Assert.Equal(top.Skip(1), Labels().Take(9));
        AssertNoErrors();
    }

    [Fact]
    public void LanguagePopup_RenamesAndResortsTheLists()
    {
        Show("Popup_Display_Objects");
        // Scrolled one row down, so english starts with the second object.
        Entry(0).SendMessage("OnScroll", -1f);
        string[] english = Labels();

        // Setting the popup to a language's name switches Localization.language and relabels the
        // rows.
        Find("Workspace UI/Options/Language").GetComponent<UIPopupList>().value = "日本語";
        Assert.Equal("日本語", Localization.language);
        string[] japanese = Labels();
        Assert.Equal("オブジェクト o0100", japanese[0]); // renamed and back at the top
        Assert.Equal(japanese.OrderBy(l => l, StringComparer.Ordinal), japanese);

        Find("Workspace UI/Options/Language").GetComponent<UIPopupList>().value = "English";
        Assert.Equal("Object o0100", Labels()[0]);
        // Switching back shows the list from the top again: o0100 first, then the rows that
        // english began with.
        Assert.Equal(english.Take(9), Labels().Skip(1));
        AssertNoErrors();
    }

    [Fact]
    public void SelectCharacter_LoadsMeshBonesTexturesAndMaterial_FocusesIt()
    {
        Select("Popup_Display_Characters", "Character c2300");

        Assert.Equal("Loading Character c2300", Find("Workspace UI/Feedback/Label").GetComponent<UILabel>().text);
        // c2300 sorts first among the characters, so row 0 carries the highlight.
        Assert.True(Kids(Entry(0)).Single(t => t.name == "Highlight").gameObject.activeSelf);
        var r = Mesh("Scene/Entities/c2300");
        Assert.Equal(new[] { "Master", "Pelvis", "Spine" }, r.bones.Select(b => b.name));
        // The bones form a chain: Master under the entity's root c2300, Pelvis under Master, Spine
        // under Pelvis.
        Assert.Equal(new[] { "c2300", "Master", "Pelvis" }, r.bones.Select(b => b.parent.name));
        Assert.Equal(2, r.bones[1].childCount); // Spine and a bone made for the skeleton's Tail
        Assert.Equal(4, r.sharedMesh.vertexCount);
        // Index 2 is Spine, so vertex 0's first weight goes to Spine.
        Assert.Equal(2, r.sharedMesh.boneWeights[0].boneIndex0);
        Assert.Equal("DarkSouls/Phn_DifSpcBmp______Csd", r.sharedMaterial.shader.name);
        Assert.Equal(new[] { "diffuse", "bump", "specular" }, new[] { "_MainTex", "_BumpMap", "_SpecMap" }.Select(s => Texture(r, s)));
        AssertFocusedOn(r);
        AssertNoErrors();
    }

    [Fact]
    public void CharacterAnimations_FirstPlaysEachFrame_NextAndPreviousWrap_PopupPicks_ButtonsOnlyWithAnimations()
    {
        const string anim = "Workspace UI/Animation/";
        // The animation buttons stay hidden until something with animations is selected.
        Assert.False(Find(anim + "Next").activeSelf);
        Select("Popup_Display_Characters", "Character c2300");
        var popup = Find(anim + "Animations").GetComponent<UIPopupList>();
        // The popup lists the fixture's animations, and the first one, 3000, starts playing.
        Assert.Equal(GameDataFixture.Animations, popup.items);
        Assert.Equal("3000", popup.value);
        Assert.True(Find(anim + "Next").activeSelf && Find(anim + "Prev").activeSelf);

        var bones = Mesh("Scene/Entities/c2300").bones;
        float x = bones[1].localPosition.x;
        Player.Frame(); // a step of 1/60 s: Pelvis moves 0.1 along x while the one-second animation loops
        Assert.Equal((x + 0.1f) % 6f, bones[1].localPosition.x, 3);
        Quaternion q = bones[0].localRotation;
        // A 90 degree turn about y gives (0, sin 45°, 0, cos 45°), and both non-zero parts round
        // to 0.7071.
        Assert.Equal(new[] { 0f, 0.7071f, 0f, 0.7071f }, new[] { q.x, q.y, q.z, q.w }.Select(v => MathF.Round(v, 4)));
        Assert.Equal(2f, bones[0].localScale.z, 4);

        Click(Find(anim + "Next"));
        Player.Frame();
        // Animation 3001 sets Pelvis's y to 5 and Master's z scale to 1.
        Assert.Equal(("3001", 5f, 1f), (popup.value, bones[1].localPosition.y, bones[0].localScale.z));
        Click(Find(anim + "Next")); // from the last to the first
        Assert.Equal("3000", popup.value);
        Click(Find(anim + "Prev")); // from the first to the last
        Assert.Equal("3001", popup.value);
        popup.value = "3000"; // the user picks it in the dropdown
        Player.Frame();
        // Choosing 3000 in the dropdown brings back its own values: Pelvis y 0 and scale z 2.
        Assert.Equal((0f, 2f), (bones[1].localPosition.y, bones[0].localScale.z));

        Select("Popup_Display_Objects", "Object o0100"); // an object has no animations
        Player.Frame();
        // Selecting an object empties the popup and hides both buttons.
        Assert.Empty(popup.items);
        Assert.False(Find(anim + "Next").activeSelf || Find(anim + "Prev").activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void SelectObject_LoadsMeshWithItsOwnAndItsAreasTextures()
    {
        Select("Popup_Display_Objects", "Object o0100");

        var r = Mesh("Scene/Objects/o0100");
        Assert.Equal(new[] { "Master" }, r.bones.Select(b => b.name));
        Assert.Equal(new[] { "diffuse", "specular" }, new[] { "_MainTex", "_SpecMap" }.Select(s => Texture(r, s)));
        AssertFocusedOn(r);
        Select("Popup_Display_Objects", "Object o1357"); // it also reads o1358's textures, which the data lacks
        Assert.Equal("diffuse", Texture(Mesh("Scene/Objects/o1357"), "_MainTex"));
        AssertNoErrors();
    }

    [Fact]
    public void SelectMap_PlacesIconsAndMapPieces()
    {
        Select("Popup_Display_Maps", "Map m10_01_00_00");

        Assert.Equal("Loading map piece m1000B0", Find("Workspace UI/Feedback/Label").GetComponent<UILabel>().text);
        // Each icon is named after its kind and the map entry's name, for example "Entity: 2".
        Assert.Equal(new[] { "Entity: 2" }, Children("Scene/Icons/Entity Icons"));
        Assert.Equal(new[] { "Object: 1" }, Children("Scene/Icons/Object Icons"));
        Assert.Equal(new[] { "Light: light" }, Children("Scene/Icons/Light Icons"));
        Assert.Equal(new[] { "Audio: sound" }, Children("Scene/Icons/Audio Icons"));
        Assert.Equal(new[] { "Particles: sfx" }, Children("Scene/Icons/Particles Icons"));
        Assert.Equal(new[] { "Other: area" }, Children("Scene/Icons/Other Icons"));
        Assert.Equal(new Vector3(0, 0, 6), Find("Scene/Icons/Entity Icons/Entity: 2").transform.position);
        Assert.Equal(new Vector3(2, 0, 0), Find("Scene/Icons/Audio Icons/Audio: sound").transform.position);

        var pieces = Kids(Find("Scene/Map Pieces"));
        // Both map parts use the same piece model; the second is moved 10 along x, doubled in size
        // and turned 90 degrees about y.
        Assert.Equal(new[] { "m1000B0", "m1000B0" }, pieces.Select(p => p.name));
        Assert.Equal(new Vector3(10, 0, 0), pieces[1].localPosition);
        Assert.Equal(new Vector3(2, 2, 2), pieces[1].localScale);
        Assert.Equal(90f, pieces[1].localEulerAngles.y, 3);
        foreach (var p in pieces)
        {
            var r = p.GetComponentInChildren<SkinnedMeshRenderer>();
            Assert.Equal(new[] { "diffuse", "light" }, new[] { "_MainTex", "_LightMap" }.Select(s => Texture(r, s)));
        }
        AssertFocusedOn(pieces[0].GetComponentInChildren<SkinnedMeshRenderer>());
        AssertNoErrors();
    }

    [Fact]
    public void LeavingChangedElement_AsksToSave_YesRecordsIt_NoJustSelects_ClearOptionEmptiesScene()
    {
        // The property is non-public, so reflection reads it; Leave reads it to mark the loaded
        // element as changed.
        var change = typeof(Element).GetProperty("DynamicData", BindingFlags.Instance | BindingFlags.NonPublic);
        // user.toc is relative to the current directory, so it lands in the temporary folder.
        string toc = Path.Combine(_dir, "user.toc");
        var clear = Find("Workspace UI/Options/Clear Meshes").GetComponent<UIToggle>();
        void Leave(string answer)
        {
            change.GetValue(Workspace.Instance.LoadedElement); // an edit takes the loaded model
            Show("Popup_Display_Objects");
            Click(Entry(0));
            Assert.True(Find(Dialog).activeSelf);
            Assert.Equal("Save changes?", Find(Dialog + "/Title").GetComponent<UILabel>().text);
            Click(Find(Dialog + "/" + answer));
            Assert.True(Player.Wait());
            Assert.False(Find(Dialog).activeSelf);
        }

        Select("Popup_Display_Characters", "Character c2300"); // nothing changed: no question
        clear.value = false;
        // Answering No with clearing off writes no toc file and keeps the character beside the
        // newly loaded object.
        Leave("No");
        Assert.False(File.Exists(toc));
        Assert.Equal(new[] { "c2300" }, Children("Scene/Entities")); // kept
        Assert.Equal(new[] { "o0100" }, Children("Scene/Objects"));

        Select("Popup_Display_Characters", "Character c2300");
        clear.value = true;
        // Answering Yes records the change as a single "Custom Data" line, and with clearing on
        // the character leaves the scene.
        Leave("Yes");
        Assert.Equal(new[] { "Custom Data" }, File.ReadAllLines(toc));
        Assert.Empty(Children("Scene/Entities")); // cleared
        Assert.Equal(new[] { "o0100" }, Children("Scene/Objects"));
        AssertNoErrors();
    }

    [Fact]
    public void SaveButton_WritesTheFourRootArchivesAnew()
    {
        // On Windows, Path.Combine with this rooted path returns it unchanged; elsewhere it is not
        // rooted, so both CreateDirectory and Combine resolve it under the temporary folder.
        const string folder = @"X:\Share\DSMODT Workspace\_working";
        Directory.CreateDirectory(folder);
        Click(Find("Workspace UI/Menu/Save"));

        for (int i = 0; i < 4; i++)
        {
            var saved = Bhd5.FromFile(Path.Combine(_dir, folder, "dvdbnd" + i));
            // Both sides are sorted by hash, so the entries may be written in any order as long as
            // each hash keeps identical serialized bytes.
            Assert.Equal(Workspace.Instance.RootArchives[i].Entries.Select(e => (e.Hash, Convert.ToHexString(e.Serialize()))).OrderBy(e => e.Hash),
                saved.Entries.Select(e => (e.Hash, Convert.ToHexString(e.Serialize()))).OrderBy(e => e.Hash));
            // Each entry sits in the table its hash picks among the tables written.
            byte[] h = File.ReadAllBytes(Path.Combine(_dir, folder, "dvdbnd" + i + ".bhd5"));
            // The BHD5 header holds the table count at byte 16; table t's entry count is at 24 +
            // 8t and its entries' offset at 28 + 8t. Each 16-byte entry starts with its hash, so
            // with 3 tables, hash 7 must sit in table 1.
            uint tables = BitConverter.ToUInt32(h, 16);
            for (int t = 0; t < tables; t++)
                for (int e = 0; e < BitConverter.ToInt32(h, 24 + 8 * t); e++)
                    Assert.Equal((uint)t, BitConverter.ToUInt32(h, BitConverter.ToInt32(h, 28 + 8 * t) + 16 * e) % tables);
        }
        // The save must write nothing to the error stream.
        AssertNoErrors();
    }
}
