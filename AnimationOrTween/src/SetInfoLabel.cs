/*
 * In Awake, writes the current version into InfoLabel, using Format as the string.Format pattern.
 */
using UnityEngine;

public class SetInfoLabel : MonoBehaviour
{
	public VersionCheck VersionChecker;
	public UILabel InfoLabel;
	public string Format;

	public void Awake()
	{
		InfoLabel.text = string.Format(Format, VersionChecker.CurrentVersion);
	}
}
