/*
 * Shows or hides GameObjects when the workspace element mode changes. On each "ElementModeChanged"
 * message, every entry whose Mode equals the current Workspace mode sets its Target's active state
 * to Active.
 */
using UnityEngine;
using com.ootii.Messages;

public class ActiveByElementMode : MonoBehaviour
{
    public ModeActive[] ModeActives;

    public void Awake()
    {
        MessageDispatcher.AddListener("ElementModeChanged", HandleElementModeChanged);
    }

    public void OnDestroy()
    {
        MessageDispatcher.RemoveListener("ElementModeChanged", HandleElementModeChanged);
    }

    private void HandleElementModeChanged(IMessage m)
    {
        for (int i = 0; i < ModeActives.Length; i++)
        {
            var modeActive = ModeActives[i];
            // Entries for other modes are left untouched, so hiding an object in some mode needs
            // its own entry with Active false.
            if (modeActive.Mode == Workspace.Instance.Mode)
            {
                modeActive.Target.SetActive(modeActive.Active);
            }
        }
    }

    [System.Serializable]
    public class ModeActive
    {
        public Workspace.ElementMode Mode;
        public GameObject Target;
        public bool Active;
    }
}
