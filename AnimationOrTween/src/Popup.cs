/*
 * Draws a clickable label that opens a one-column selection list. A press inside it opens the
 * list; the next release closes it and returns true, with the picked index in listEntry.
 */
using UnityEngine;

class Popup
{

    public static int PopupListHash = "PopupList".GetHashCode();

    public static bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle)
    {
        int controlID = GUIUtility.GetControlID(PopupListHash, FocusType.Passive);
        bool done = false;
        switch (Event.current.GetTypeForControl(controlID))
        {
            case EventType.MouseDown:
                if (position.Contains(Event.current.mousePosition))
                {
                    // Claiming hotControl on press makes GetTypeForControl report the later
                    // release to this control.
                    GUIUtility.hotControl = controlID;
                    showList = true;
                }
                break;
            case EventType.MouseUp:
                if (showList)
                {
                    done = true;
                }
                break;
        }

        GUI.Label(position, buttonContent, buttonStyle);
        if (showList)
        {
            // The list covers the button from its top-left, one row height per entry: 3 entries at
            // 20px gives 60px. It reads listContent[0], so it needs a non-empty list.
            Rect listRect = new Rect(position.x, position.y, position.width, listStyle.CalcHeight(listContent[0], 1) * listContent.Length);
            GUI.Box(listRect, string.Empty, boxStyle);
            listEntry = GUI.SelectionGrid(listRect, listEntry, listContent, 1, listStyle);
        }

        // The list closes only after SelectionGrid has handled the same release, so listEntry
        // already holds that click's choice.
        if (done)
        {
            showList = false;
        }
        return done;
    }
}
