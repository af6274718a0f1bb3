/*
 * Closes every open menu by clicking its toggle button.
 */
using UnityEngine;

public class CloseAllMenus : MonoBehaviour
{
    public MenuData[] Menus;

    public void OnClick()
    {
        for (int i = 0; i < Menus.Length; i++)
        {
            var menu = Menus[i];
            // A positive amountPerDelta means the tween last played forward, so only those menus'
            // buttons receive OnClick.
            if (menu.Tween.amountPerDelta > 0)
            {
                menu.Button.SendMessage("OnClick");
            }
        }
    }

    [System.Serializable]
    public class MenuData
    {
        public UITweener Tween;
        public GameObject Button;
    }
}
