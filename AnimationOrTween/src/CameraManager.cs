/*
 * Singleton that holds a Y-axis sign and finds the active DSMODTCameraController on any camera.
 * Normal is 1 and Flipped is -1, so the value can serve as a sign multiplier.
 */
using System.Linq;

public class CameraManager : UnitySingleton<CameraManager>
{
    internal enum AxisFlip : int { Normal = 1, Flipped = -1 }
    
    internal AxisFlip YAxisFlipped = AxisFlip.Normal;

    internal DSMODTCameraController CameraController
    {
        get
        {
            DSMODTCameraController cameraController = null;
            for (int c = 0; c < UnityEngine.Camera.allCameras.Length; c++)
            {
                // The scan runs on every read and is not cached. If several cameras carry an
                // enabled controller, the last one in allCameras wins; if none does, the result is
                // null.
                DSMODTCameraController dsmodtCameraController = UnityEngine.Camera.allCameras[c].GetComponents<DSMODTCameraController>().FirstOrDefault(ctrl => ctrl != null && ctrl.enabled);
                if (dsmodtCameraController != null)
                {
                    cameraController = dsmodtCameraController;
                }

            }
            return cameraController;
        }
    }
}
