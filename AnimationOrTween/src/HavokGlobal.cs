/*
 * Starts the Havok library when the first instance wakes and shuts it down when the live count
 * drops back to zero.
 */
using UnityEngine;

public class HavokGlobal : UnitySingleton<HavokGlobal>
{
    private static int RefCount;
    public override void Awake()
    {
        base.Awake();
        if (RefCount == 0)
        {
            HavokDLL.Init(ErrorHandler);
        }
        // A duplicate destroyed in base.Awake still counts here and is subtracted again in
        // OnDestroy, so the count stays balanced.
        RefCount++;
    }

    public void OnDestroy()
    {
        RefCount--;
        if (RefCount == 0)
        {
            HavokDLL.Shutdown();
        }
    }

    private static void ErrorHandler(string text)
    {
        Debug.LogWarning(text);
    }
}
