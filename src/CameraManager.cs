/*
 * Holds scene camera references and a windlines particle effect behind a static instance, which is
 * found on first access and cached, as is the main camera transform.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    private static CameraManager _instance;

    public static CameraManager instance
    {
      get {
        // Unity's overloaded null check also treats a destroyed instance as missing, so a fresh
        // search runs then; FindObjectOfType returns null if none exists.
        if (_instance == null) {
          _instance = (CameraManager)FindObjectOfType(typeof(CameraManager));
        }
        return _instance;
      }
    }

    public Camera mainCamera;
    public Camera uiCamera;

    public ParticleSystem fxWindlines;

    private Transform _mainCameraTransform;
    /// <summary>
    /// Handy reference to our cached transform component without overwriting the 'transform' variable.
    /// </summary>
    public Transform mainCameraTransform
    {
      get {
        if (!_mainCameraTransform) {
          _mainCameraTransform = mainCamera.transform;
        }
        return _mainCameraTransform;
      }
    }

    public Vector3 mainCameraPosition {
      get {
        Vector3 vPosition = Vector3.zero;
        if (mainCameraTransform != null) {
          vPosition = mainCameraTransform.position;
        }
        return vPosition;
      }
    }

    public Camera activeCamera {
      get { return mainCamera; }
    }


    public void PlayWindlines (bool doPlay) {
      if (fxWindlines != null) {
        // Checking isPlaying and isStopped first avoids restarting a playing effect or stopping
        // one already stopped.
        if (doPlay && !fxWindlines.isPlaying) {
          fxWindlines.Play();
        }
        else if (!doPlay && !fxWindlines.isStopped) {
          fxWindlines.Stop();
        }
      }
    }
}
