/*
 * Drives a camera that steps through 90-degree orbits around the tracked player, 90-degree rolls
 * about its own view axis, and bounded zoom steps. Each step is spread over several frames by
 * Update until it completes. Orbit, Rotate and Zoom share one pattern: a call with a nonzero
 * direction starts a step, unless the step is restricted or another motion is running, and later
 * calls with no argument continue it. In chase mode, zoom blends the camera's pose, field of view
 * and near clip between two tracker transforms. Screenshot captures the frame, turns the image to
 * undo the current roll, and writes it as a PNG.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class CameraScript : MonoBehaviour
{
    Transform _transform;
    Game GI;
    Camera _camera;
    public float orbitSpeed = 200.0f;
    public float rotateSpeed = 200.0f;
    public float zoomOrthoSpeed = 10.0f;
    public float zoomOrthoMin = 1.0f;
    public float zoomOrthoMax = 40.0f;
    public float zoomOrthoStepSize = 1.0f;
    public float zoomPerspSpeed = 25.0f;
    public float zoomPerspMin = 40.0f;
    public float zoomPerspMax = 120.0f;
    public float zoomPerspStepSize = 2.0f;
    public float zoomChaseCurrent = 1.0f;
    public float zoomChaseSpeed = 10.0f;
    public float zoomChaseMin = 0.0f;
    public float zoomChaseMax = 1.0f;
    public float zoomChaseStepSize = 0.1f;
    public float chaseFOV = 52.0f;
    public float chaseNearClip = 0.5f;
    public float perspFOV = 8.0f;
    public float perspNearClip = 20.0f;
        
    public Vector3 chasePosition;
    public Vector3 chaseRotation;
    public Vector3 chaseSkyboxPosition;
    public Vector3 perspPosition;
    public Vector3 perspRotation;
    public Vector3 perspSkyboxPosition;
    
    public bool orbitRestricted = false;
    public bool rotateRestricted = false;
    public bool zoomRestricted = false;
    /// <summary>
    /// Progress within the current step, reset when the step finishes.
    /// </summary>
    float totalOrbit = 0.0f;
    float totalRotation = 0.0f;
    float zoomStepTotal = 0.0f;
    public bool orbiting = false;
    public bool rotating = false;
    public bool zooming = false;
    public bool chaseCamEnabled = false;
    /// <summary>
    /// Directions are stored when a step starts, because the continuing calls from Update pass no
    /// direction.
    /// </summary>
    int currentOrbitDirection;
    int currentRotateDirection;
    /// <summary>
    /// Kept in the range 0 to 359 by the wrap in Rotate and RotateTo; Screenshot turns the image
    /// only for 90, 180 and 270.
    /// </summary>
    public int currentRotationDegrees = 0;
    int currentZoomDirection;
    public int currentOrbitIndex = 3;  // three is (0, 0, 1), i.e. directly behind the cube

    void Awake()
    {
        _transform = transform;
        GI = Game.Instance;
        _camera = camera;
    }

    void Start ()
    {
    }
    
    /// <summary>
    /// The start checks in Zoom, Orbit and Rotate refuse to begin while another motion runs, so one
    /// motion at a time advances a step here.
    /// </summary>
    void Update ()
    {
        if (zooming)
        {
            Zoom();
        }
        if (orbiting)
        {
            Orbit();
        }
        if (rotating)
        {
            Rotate();
        }

        // Moves both player trackers to the player's position, shifted against the current up by
        // the trundle offset. This is skipped during a hinge roll or while the player is toggling.
        if (!GI.playerScript.hingeRoll && !GI.playerToggling)
        {
            Vector3 newPosition;
            newPosition = GI.playerTransform.position + (GI.playerScript.currentUp * -1 * GI.playerScript.currentPositionTrundleOffset);
            GI.playerTrackerTransform.position = newPosition;
            GI.playerPositionTransform.position = newPosition;
        }
    }
        
    /// <summary>
    /// Writes the raw value with no clamping and no chase-mode blending.
    /// </summary>
    public void ZoomSet (float metric)
    {
        if (_camera.orthographic)
        {
            _camera.orthographicSize = metric;
        }
        else
        {
            _camera.fieldOfView = metric;
        }
    }
    
    public float ZoomGet ()
    {
        float metric;

        if (_camera.orthographic)
        {
            metric = _camera.orthographicSize;
        }
        else
        {
            metric = _camera.fieldOfView;
        }
        return metric;
    }
        
    /// <summary>
    /// Ortho speed and step scale with the current size. At size 20, speed is 10*20*0.1 = 20
    /// units/s and the step is 1*20*0.1 = 2, so each step is a fixed fraction of the current zoom.
    /// At a perspective FOV of 60, the step is 2*60*0.05 = 6 degrees.
    /// </summary>
    public void Zoom (int zoomDirection=0)
    {
        float metric;
        float zoomMin;
        float zoomMax;
        float zoomSpeed;
        float zoomStepSize;        
        
        if (chaseCamEnabled)
        {
            metric = zoomChaseCurrent;
            zoomMin = zoomChaseMin;
            zoomMax = zoomChaseMax;
            zoomSpeed = zoomChaseSpeed;
            zoomStepSize = zoomChaseStepSize;
        }
        else if (GI.mainCamera.camera.orthographic)
        {
            metric = _camera.orthographicSize;
            zoomMin = zoomOrthoMin;
            zoomMax = zoomOrthoMax;
            zoomSpeed = zoomOrthoSpeed * _camera.orthographicSize * 0.1f;
            zoomStepSize = zoomOrthoStepSize * _camera.orthographicSize * 0.1f;
        }
        else
        {
            metric = _camera.fieldOfView;
            zoomMin = zoomPerspMin;
            zoomMax = zoomPerspMax;
            zoomSpeed = zoomPerspSpeed * _camera.fieldOfView * 0.05f;
            zoomStepSize = zoomPerspStepSize * _camera.fieldOfView * 0.05f;
        }
    
        if (!zooming && zoomDirection != 0)
        {
            // A new zoom is refused if it would push further past a limit already reached in that
            // direction.
            if (zoomRestricted == true || orbiting || rotating || (zoomDirection == -1 && metric <= zoomMin) || (zoomDirection == 1 && metric >= zoomMax))
            {
                return;
            }
            else
            {
                currentZoomDirection = zoomDirection;
            }
        }

        zooming = true;
        // The Min keeps the step from overshooting. With a step of 2, a total of 1.8 and a frame
        // amount of 0.5, only 0.2 is applied.
        float zoomAmount = Mathf.Min(Time.deltaTime * zoomSpeed, zoomStepSize - zoomStepTotal);
        metric += zoomAmount * currentZoomDirection;
        zoomStepTotal += zoomAmount;
        
        // Reaching either limit also ends the step early. The clamp is applied only here, when the
        // step ends.
        if (zoomStepTotal >= zoomStepSize || metric <= zoomMin || metric >= zoomMax)
        {
            zoomStepTotal = 0.0f;
            zooming = false;
            if (metric < zoomMin)
            {
                metric = zoomMin;
            }
            else if (metric > zoomMax)
            {
                metric = zoomMax;
            }
        }

        // In chase mode the metric runs from zoomChaseMin to zoomChaseMax. The y of each curve
        // point weights the blend between the chase settings (weight 0) and the perspective
        // settings (weight 1). Position and near clip follow one curve, while FOV and rotation
        // follow the other.
        if (chaseCamEnabled)
        {
            zoomChaseCurrent = metric;
            Vector2 positionBezierPoint = FenromexMath.Bezier2(new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), zoomChaseCurrent);
            Vector2 fovBezierPoint = FenromexMath.Bezier2(new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), zoomChaseCurrent);

            _camera.fieldOfView = chaseFOV - ((chaseFOV - perspFOV) * fovBezierPoint.y);
            _transform.localPosition = Vector3.Lerp(GI.camTrackerChaseTransform.localPosition, GI.camTrackerPerspTransform.localPosition, positionBezierPoint.y);
            // Weight 0 gives the smaller clip and weight 1 adds the full difference. With the
            // defaults 0.5 and 20, this runs from 0.5 to 20.
            _camera.nearClipPlane = Mathf.Abs(chaseNearClip - perspNearClip) * positionBezierPoint.y + Mathf.Min(chaseNearClip, perspNearClip);
            _transform.localRotation = Quaternion.Lerp(GI.camTrackerChaseTransform.localRotation, GI.camTrackerPerspTransform.localRotation, fovBezierPoint.y);
            
            // Snaps yaw to the nearest multiple of 90: a yaw of 30 gives 0, and 100 gives 90.
            float yRotOffset = Mathf.Round(_transform.localEulerAngles.y / 90) * 90;
            // Aligns the rotation helper to the player tracker, then turns it by the camera's
            // snapped yaw.
            GI.cameraRotation.transform.rotation = GI.playerTrackerTransform.rotation;
            GI.cameraRotation.transform.Rotate(0, yRotOffset, 0);
            GI.skyboxCamera.transform.localPosition = Vector3.Lerp(chaseSkyboxPosition, perspSkyboxPosition, positionBezierPoint.y);
        }
        else if (_camera.orthographic)
        {
            _camera.orthographicSize = metric;
        }
        else
        {
            _camera.fieldOfView = metric;
        }
    }

    /// <summary>
    /// The camera and all three tracker transforms orbit together about the tracker's up axis, so
    /// the chase blend in Zoom stays consistent after an orbit. With immediate set, the whole 90
    /// degrees is applied in one call.
    /// </summary>
    public void Orbit (int direction=0, bool immediate=false)
    {
        if (!orbiting && direction != 0)
        {
            if (orbitRestricted == true || zooming || rotating)
            {
                return;
            }
            else
            {
                currentOrbitDirection = direction;
            }
        }
        
        orbiting = true;
        float orbitAmount;
        if (immediate)
        {
            orbitAmount = 90 * currentOrbitDirection;
        }
        else
        {
            // The step rate is scaled by the game animation speed and by the cube speed divided by
            // 1000. The Min caps the final frame at the degrees left in the step.
            orbitAmount = Mathf.Min(Time.deltaTime * orbitSpeed * GI.animationSpeed * (GI.playerScript.cubeSpeed / 1000), 90.0f - totalOrbit) * currentOrbitDirection;
        }
        
        _transform.RotateAround(GI.playerTrackerTransform.position, GI.playerTrackerTransform.up, orbitAmount);

        GI.camTrackerChaseTransform.RotateAround(GI.playerTrackerTransform.position, GI.playerTrackerTransform.up, orbitAmount);
        GI.camTrackerOrthoTransform.RotateAround(GI.playerTrackerTransform.position, GI.playerTrackerTransform.up, orbitAmount);
        GI.camTrackerPerspTransform.RotateAround(GI.playerTrackerTransform.position, GI.playerTrackerTransform.up, orbitAmount);
                
        totalOrbit += Mathf.Abs(orbitAmount);

        if (totalOrbit >= Mathf.Abs(90 * currentOrbitDirection))
        {
            totalOrbit = 0.0f;
            // The double modulo keeps the index in 0 to 3 for negative directions: from 0 with
            // direction -1, (-1 % 4 + 4) % 4 = 3.
            currentOrbitIndex = ((currentOrbitIndex + currentOrbitDirection) % 4 + 4) % 4;
            orbiting = false;
        }
    }
    
    /// <summary>
    /// Rolls the camera about its local z axis in 90-degree steps. Each completed step updates
    /// currentRotationDegrees and fires onOrientationChange.
    /// </summary>
    public void Rotate (int direction=0)
    {
        if (!rotating && direction != 0)
        {
            if (rotateRestricted == true || zooming || orbiting)
            {
                return;
            }
            else
            {
                currentRotateDirection = direction;
            }
        }
        
        rotating = true;
        // Unlike Orbit, this rate is not scaled by the game animation speed.
        float rotateAmount = Mathf.Min(Time.deltaTime * rotateSpeed * (GI.playerScript.cubeSpeed / 1000), 90.0f - totalRotation);

        // skybox camera rotation
        GI.cameraRotation.transform.parent = null;

        _transform.Rotate(0, 0, rotateAmount * currentRotateDirection);

        // skybox camera rotation
        GI.cameraRotation.transform.parent = _transform;
                
        totalRotation += rotateAmount;

        if (totalRotation >= 90.0f)
        {
            totalRotation -= 90.0f;
            // From 0 with direction -1: -90 % 360 = -90, and adding 360 gives 270.
            currentRotationDegrees = ((currentRotationDegrees + currentRotateDirection*90) % 360 + 360) % 360;
            GI.Log("rotation = " + currentRotationDegrees);
            GI.onOrientationChange();
            rotating = false;
        }
    }
    
    /// <summary>
    /// Applies a roll instantly with no animation. The delta is always 0 to 359 and is applied as a
    /// positive roll. From 270 to a target of 90: (90 - 270) % 360 = -180, +360 = 180. Returns the
    /// previous rotation so a caller can restore it later.
    /// </summary>
    public int RotateTo(int degreesTarget)
    {
        int oldRotation = currentRotationDegrees;
        int delta = ((degreesTarget - oldRotation) % 360 + 360) % 360;
        _transform.Rotate(0, 0, delta);
        currentRotationDegrees = ((currentRotationDegrees + delta) % 360 + 360) % 360;
        GI.onOrientationChange();
        return oldRotation;
    }
    
    /// <summary>
    /// This is a coroutine and must be run with StartCoroutine. Debug logging is turned off while
    /// the capture is taken and restored once the file is written. It returns early when filesystem
    /// access is off.
    /// </summary>
    public IEnumerator Screenshot()
    {
        if (!GI.filesystemAccess)
        {
            GI.Log("Unable to save screenshot");
            yield break;
        }
        GI.Log("Saving screenshot...");
        bool logEnabled = GI.debugLogEnabled;
        GI.debugLogEnabled = false;
        // Waiting for the end of the frame lets ReadPixels copy the fully rendered image.
        yield return new WaitForEndOfFrame();

        // create a `Texture2D` of the size of the screen
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        // GetPixels returns rows from the bottom row upward. Each case walks the source in the
        // order the turned image needs and appends the colors to newColorList.
        if (currentRotationDegrees != 0)
        {
            // Rotate image
            int rotWidth = 0;
            int rotHeight = 0;
            int oldIndex = 0;

            // Get source colors as 1-dimensional list
            Color[] oldColorArray = tex.GetPixels();
            System.Collections.Generic.List<Color> newColorList = new System.Collections.Generic.List<Color>();
            
            int xStart;
            int xEnd;
            int xIncrement;
            int yStart;
            int yEnd;
            int yIncrement;
            
            switch (currentRotationDegrees) {
                case 90:
                    rotWidth = height;
                    rotHeight = width;
                    xStart = 0;
                    xEnd = width;
                    xIncrement = 1;
                    yStart = height;
                    yEnd = 0;
                    yIncrement = -1;
                    oldIndex = 0;
                    // Each source column becomes one output row, read from the top pixel down. The
                    // y - 1 converts the exclusive loop bound to a row index.
                    for (int x = xStart; x < xEnd; x += xIncrement)
                    {
                        for (int y = yStart; y > yEnd; y += yIncrement)
                        {
                            oldIndex = (y-1) * width + x;
                            newColorList.Add(oldColorArray[oldIndex]);
                        }
                    }
                    break;
                case 180:
                    rotWidth = width;
                    rotHeight = height;
                    xStart = width;
                    xEnd = 0;
                    xIncrement = -1;
                    yStart = height;
                    yEnd = 0;
                    yIncrement = -1;
                    oldIndex = 0;
                    // Reads rows from the top and columns from the right, which reverses the whole
                    // pixel order.
                    for (int y = yStart; y > yEnd; y += yIncrement)
                    {
                        for (int x = xStart; x > xEnd; x += xIncrement)
                        {
                            oldIndex = (y-1)*width + x-1;
                            newColorList.Add(oldColorArray[oldIndex]);
                        }
                    }
                    break;
                case 270:
                    rotWidth = height;
                    rotHeight = width;
                    xStart = width;
                    xEnd = 0;
                    xIncrement = -1;
                    yStart = 0;
                    yEnd = height;
                    yIncrement = 1;
                    oldIndex = 0;
                    // Walks columns from the right edge, each read from the bottom row upward.
                    for (int x = xStart; x > xEnd; x += xIncrement)
                    {
                        for (int y = yStart; y < yEnd; y += yIncrement)
                        {
                            oldIndex = y*width + x-1;
                            newColorList.Add(oldColorArray[oldIndex]);
                        }
                    }
                    break;
                default:
                    rotWidth = width;
                    rotHeight = height;
                    break;
            }

            // For 90 and 270, width and height are swapped, so the pixel count still matches the
            // collected list.
            Texture2D rotTex = new Texture2D(rotWidth, rotHeight, TextureFormat.RGB24, false);
            rotTex.SetPixels(newColorList.ToArray());
            rotTex.Apply();
            GameObject.Destroy(tex);
            tex = rotTex;
        }

        // encode texture into PNG
        byte[] bytes = tex.EncodeToPNG();
        // The texture is destroyed once it is encoded, since only the PNG bytes are needed from
        // here on.
        GameObject.Destroy(tex);

        // write encoded PNG texture to file
        string filename = "screenshot-" + System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png";

        // Creates the screenshot folder on first use.
        if (!System.IO.Directory.Exists(GI.pathRoot + GI.pathScreenshots))
        {
            System.IO.Directory.CreateDirectory(GI.pathRoot + GI.pathScreenshots);
        }
        System.IO.File.WriteAllBytes(GI.pathRoot + GI.pathScreenshots + "/" + filename, bytes);

        GI.debugLogEnabled = logEnabled;
        GI.Log("Saved screenshot to: " + GI.pathRoot + GI.pathScreenshots + "/" + filename);
    }
}
