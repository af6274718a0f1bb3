/*
 * Plays position tweens when the workspace element mode changes. Each entry whose Mode matches the
 * current mode plays its tween forward or in reverse, per Forward.
 */
using UnityEngine;
using com.ootii.Messages;

public class TweenByElementMode : MonoBehaviour
{
    public ModeTween[] ModeTweens;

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
        for (int i = 0; i < ModeTweens.Length; i++)
        {
            var modeTween = ModeTweens[i];
            // Entries for other modes do not play, so moving a panel back needs its own entry with
            // Forward false.
            if (Workspace.Instance.Mode == modeTween.Mode)
            {
                modeTween.Tween.Play(modeTween.Forward);
            }
        }
    }

    [System.Serializable]
    public class ModeTween
    {
        public Workspace.ElementMode Mode;
        public TweenPosition Tween;
        /// <summary>
        /// New entries play forward unless set otherwise.
        /// </summary>
        public bool Forward = true;
    }
}
