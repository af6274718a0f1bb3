/*
 * The Workspace scene's hub. Start loads the four root archives (dvdbnd0..3 in the data folder)
 * and then raises OnWorkspaceLoaded once, so listeners may subscribe in Awake. It selects
 * elements, clears what they loaded under the roots, keeps the element mode, logs feedback and
 * focuses the camera. The roots, icon templates, mesh generator and animation list are scene
 * fields.
 */
using System;
using System.IO;
using UnityEngine;
using com.ootii.Messages;

public class Workspace : UnitySingleton<Workspace>
{
    public enum ElementMode { Map, Character, Object }

    public Transform EntitiesRoot;
    public Transform ObjectsRoot;
    public Transform MapPiecesRoot;
    public Transform EntityIconsRoot;
    public Transform ObjectIconsRoot;
    public Transform AudioIconsRoot;
    public Transform ParticlesIconsRoot;
    public Transform LightIconsRoot;
    public Transform OtherIconsRoot;

    public GameObject EntityIconTemplate;
    public GameObject ObjectIconTemplate;
    public GameObject AudioIconTemplate;
    public GameObject ParticlesIconTemplate;
    public GameObject LightIconTemplate;
    public GameObject OtherIconTemplate;

    public UnityMeshGenerator MeshGenerator;
    public AnimationListController AnimationController;

    public readonly Bhd5[] RootArchives = new Bhd5[4];
    public event Action OnWorkspaceLoaded;

    private ElementMode _mode;

    public Element LoadedElement { get; private set; }

    public ElementMode Mode
    {
        get { return _mode; }
        set
        {
            _mode = value;
            MessageDispatcher.SendMessage(this, Messages.ElementModeChanged, value, 0f);
        }
    }

    public void Start()
    {
        for (int i = 0; i < RootArchives.Length; i++)
        {
            RootArchives[i] = Bhd5.FromFile(Path.Combine(Environment.Instance.DarkSoulsDataDir, string.Format("dvdbnd{0}", i)));
        }

        if (OnWorkspaceLoaded != null)
        {
            OnWorkspaceLoaded();
        }
    }

    public void Select(Element element)
    {
        element.Select(loaded =>
        {
            LoadedElement = loaded;
            MessageDispatcher.SendMessage(this, Messages.ElementLoaded, loaded, 0f);
        });
    }

    public void ClearDynamicData()
    {
        Transform[] roots = { EntitiesRoot, ObjectsRoot, MapPiecesRoot, EntityIconsRoot, ObjectIconsRoot, AudioIconsRoot, ParticlesIconsRoot, LightIconsRoot, OtherIconsRoot };
        for (int r = 0; r < roots.Length; r++)
        {
            for (int i = roots[r].GetChildCount() - 1; i >= 0; i--)
            {
                Destroy(roots[r].GetChild(i).gameObject);
            }
        }
    }

    public YieldInstruction Feedback(string message)
    {
        Debug.Log(message);
        return new WaitForEndOfFrame();
    }

    public void FocusCameraOn(GameObject go)
    {
        CameraManager.Instance.CameraController.FocusOn(go);
    }
}
