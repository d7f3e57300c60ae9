/*
 * Holds scene-wide references and settings in public fields that are set from outside. Awake puts
 * the component in the static Instance, so any code can reach it there, and onOrientationChange
 * raises orientationChanged for its subscribers.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
    public static Game Instance;

    public Material matHighlight;
    public Material matHighlightRoot;
    public PlayerScript playerScript;
    public Transform playerTransform;
    public Transform playerTrackerTransform;
    public Transform playerPositionTransform;
    public Transform camTrackerChaseTransform;
    public Transform camTrackerOrthoTransform;
    public Transform camTrackerPerspTransform;
    public Camera mainCamera;
    public GameObject cameraRotation;
    public Camera skyboxCamera;

    public string status = "";
    public bool playerToggling = false;
    public float animationSpeed = 1.0f;
    public bool filesystemAccess = true;
    public bool debugLogEnabled = false;
    public string pathRoot = "";
    public string pathScreenshots = "screenshots";

    public event System.Action orientationChanged;

    void Awake()
    {
        Instance = this;
    }

    public void Log(string message)
    {
        Debug.Log(message);
    }

    public void onOrientationChange()
    {
        // An event with no subscribers is null, and invoking it would throw.
        if (orientationChanged != null)
        {
            orientationChanged();
        }
    }
}
