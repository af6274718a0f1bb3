/*
 * Button handler that finishes the version check when clicked.
 */
using UnityEngine;

public class ContinueButton : MonoBehaviour {
    public VersionCheck VersionChecker;
    public void OnClick() {
        VersionChecker.Finish();
    }
}
