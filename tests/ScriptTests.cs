/*
 * xUnit tests that drive the game's scripts through a Scene and check poses, camera values,
 * materials, events, printed messages and saved screenshots. xUnit builds a new instance for each
 * test, so each starts with a fresh Scene, its own captured console output and an
 * orientationChanges count of zero. Moves started by Zoom, Orbit and Rotate are run on with Frame
 * or Settle before checking, and the expected positions follow from the poses Scene sets up.
 * Screenshot tests write a small PNG to a new temporary folder and read back the file that is
 * saved.
 */
using System;
using System.IO;
using BigGustave;
using UnityEngine;
using Xunit;

public class ScriptTests
{
    Scene scene = new Scene();
    StringWriter output = new StringWriter();
    int orientationChanges = 0;

    public ScriptTests()
    {
        // Console output is captured so tests can search the messages the scripts print.
        Console.SetOut(output);
        scene.game.orientationChanged += () => orientationChanges++;
    }

    static void Near(float x, float y, float z, Vector3 actual)
    {
        Assert.Equal(x, actual.x, 3);
        Assert.Equal(y, actual.y, 3);
        Assert.Equal(z, actual.z, 3);
    }

    [Fact]
    public void FollowPutsTheTrackersAgainstCurrentUpUnlessHingeRollingOrToggling()
    {
        scene.playerScript.currentPositionTrundleOffset = 0.5f;
        scene.player.position = new Vector3(1, 2, 3);
        scene.Frame();
        // With currentUp (0, 1, 0), the trackers go 0.5 below the player: (1, 2, 3) - 0.5 × (0, 1,
        // 0) = (1, 1.5, 3).
        Near(1, 1.5f, 3, scene.game.playerTrackerTransform.position);
        Near(1, 1.5f, 3, scene.game.playerPositionTransform.position);

        scene.player.position = new Vector3(5, 5, 5);
        scene.playerScript.hingeRoll = true;
        scene.Frame();
        scene.playerScript.hingeRoll = false;
        scene.game.playerToggling = true;
        scene.Frame();
        // The player has moved to (5, 5, 5), but after a hinge-roll frame and a toggling frame the
        // tracker has not followed.
        Near(1, 1.5f, 3, scene.game.playerTrackerTransform.position);
    }

    [Fact]
    public void ZoomStepsTheSizeOrFovOverFramesAndZoomSetSetsIt()
    {
        scene.cameraScript.Zoom(1);
        Assert.True(scene.cameraScript.zooming);
        scene.Settle();
        // From the default 60, one step in perspective widens the field of view to between 66 and
        // 67 once settled.
        Assert.InRange(scene.camera.fieldOfView, 66.0f, 67.0f);

        scene.camera.orthographic = true;
        scene.cameraScript.Zoom(-1);
        scene.Settle();
        // In orthographic mode the step acts on the size instead: from the default 5, one step
        // down leaves it near 4.5.
        Assert.InRange(scene.camera.orthographicSize, 4.4f, 4.6f);

        scene.cameraScript.ZoomSet(20);
        Assert.Equal(20, scene.camera.orthographicSize);
        Assert.Equal(20, scene.cameraScript.ZoomGet());
        // ZoomSet takes effect at once and only on the current mode's value; the field of view
        // keeps its earlier step.
        Assert.InRange(scene.camera.fieldOfView, 66.0f, 67.0f);
    }

    [Fact]
    public void ZoomIsRefusedWhileRestrictedOrMovingAndClampedAtItsLimit()
    {
        scene.camera.orthographic = true;
        scene.cameraScript.ZoomSet(1);
        scene.cameraScript.zoomRestricted = true;
        scene.cameraScript.Zoom(1);
        scene.cameraScript.zoomRestricted = false;
        scene.cameraScript.Orbit(1);
        scene.cameraScript.Zoom(1);
        scene.Settle();
        scene.cameraScript.Rotate(1);
        scene.cameraScript.Zoom(1);
        scene.Settle();
        // Each Zoom was refused, by the restriction, the orbit under way and the roll under way,
        // so the size is still 1.
        Assert.Equal(1, scene.camera.orthographicSize);

        scene.cameraScript.ZoomSet(39.5f);
        scene.cameraScript.Zoom(1);
        scene.Settle();
        // A step up from 39.5 stops at 40, the upper limit.
        Assert.Equal(40, scene.camera.orthographicSize);
    }

    [Fact]
    public void ChaseZoomRunsBetweenTheChaseAndPerspTrackersAndStopsAtBothEnds()
    {
        scene.cameraScript.chaseCamEnabled = true;
        scene.cameraScript.Orbit(1, true);
        scene.cameraScript.Zoom(-1);
        scene.Settle();
        // One step takes zoomChaseCurrent from 1 to 0.9, yet the field of view has moved only 0.44
        // of its 44 degrees between 8 and 52, so the values in between are not linear in it.
        Assert.Equal(0.9f, scene.cameraScript.zoomChaseCurrent, 4);
        Assert.Equal(8.44f, scene.camera.fieldOfView, 3);
        Assert.Equal(16.295f, scene.camera.nearClipPlane, 3);
        Assert.Equal(90, scene.game.cameraRotation.transform.rotation.eulerAngles.y, 3);

        scene.cameraScript.zoomChaseCurrent = 0.05f;
        scene.cameraScript.Zoom(-1);
        scene.Settle();
        // From 0.05 the step stops at 0: the camera sits at (-3, 1, 0) pitched 18.435°, where the
        // turned chase tracker is, with field of view 52 and near plane 0.5.
        Assert.Equal(0, scene.cameraScript.zoomChaseCurrent);
        Assert.Equal(52, scene.camera.fieldOfView, 3);
        Assert.Equal(0.5f, scene.camera.nearClipPlane, 3);
        Near(-3, 1, 0, scene.camera.transform.localPosition);
        Assert.Equal(18.435f, scene.camera.transform.localEulerAngles.x, 3);
        Near(0, 0, 1, scene.game.skyboxCamera.transform.localPosition);
        // A refused step leaves the roll, which a chase step would undo.
        scene.cameraScript.RotateTo(90);
        scene.cameraScript.Zoom(-1);
        Assert.Equal(90, scene.camera.transform.localEulerAngles.z, 3);

        scene.cameraScript.zoomChaseCurrent = 0.95f;
        scene.cameraScript.Zoom(1);
        scene.Settle();
        // From 0.95 the step stops at 1, the persp end: (-4, 2, 0), field of view 8, near plane
        // 20.
        Assert.Equal(1, scene.cameraScript.zoomChaseCurrent);
        Assert.Equal(8, scene.camera.fieldOfView, 3);
        Assert.Equal(20, scene.camera.nearClipPlane, 3);
        Near(-4, 2, 0, scene.camera.transform.localPosition);
        Near(0, 0, 0, scene.game.skyboxCamera.transform.localPosition);
        scene.cameraScript.Rotate(1);
        scene.Settle();
        scene.cameraScript.Zoom(1);
        Assert.Equal(90, scene.camera.transform.localEulerAngles.z, 3);
    }

    [Fact]
    public void OrbitTurnsTheCameraAndTrackersAQuarterAroundThePlayerAndWrapsTheIndex()
    {
        scene.cameraScript.Orbit(1);
        Assert.True(scene.cameraScript.orbiting);
        scene.Settle();
        // A quarter turn about the player takes the camera from (0, 2, -4) to (-4, 2, 0), yawed
        // 90°, and the three trackers turn with it.
        Near(-4, 2, 0, scene.camera.transform.position);
        Assert.Equal(90, scene.camera.transform.localEulerAngles.y, 3);
        Near(-3, 1, 0, scene.game.camTrackerChaseTransform.position);
        Near(-4, 2, 0, scene.game.camTrackerOrthoTransform.position);
        Near(-4, 2, 0, scene.game.camTrackerPerspTransform.position);
        Assert.Equal(0, scene.cameraScript.currentOrbitIndex);

        scene.cameraScript.Orbit(-1, true);
        Assert.False(scene.cameraScript.orbiting);
        Near(0, 2, -4, scene.camera.transform.position);
        scene.cameraScript.Orbit(-1, true);
        // The index wraps: two steps down from 0 give 3 and then 2.
        Assert.Equal(2, scene.cameraScript.currentOrbitIndex);
    }

    [Fact]
    public void OrbitAndRollAreRefusedWhileRestrictedOrAnotherMoveIsUnderWay()
    {
        scene.cameraScript.orbitRestricted = true;
        scene.cameraScript.rotateRestricted = true;
        scene.cameraScript.Orbit(1);
        scene.cameraScript.Rotate(1);
        Assert.False(scene.cameraScript.orbiting || scene.cameraScript.rotating);

        scene.cameraScript.orbitRestricted = false;
        scene.cameraScript.rotateRestricted = false;
        scene.cameraScript.Zoom(1);
        scene.cameraScript.Orbit(1);
        scene.cameraScript.Rotate(1);
        // While a zoom runs, neither an orbit nor a roll starts; Settle then lets the zoom finish.
        Assert.False(scene.cameraScript.orbiting || scene.cameraScript.rotating);
        scene.Settle();

        scene.cameraScript.Orbit(1);
        scene.cameraScript.Rotate(1);
        // An orbit under way blocks a roll, and below a roll under way blocks an orbit.
        Assert.False(scene.cameraScript.rotating);
        scene.Settle();

        scene.cameraScript.Rotate(1);
        scene.cameraScript.Orbit(1);
        Assert.False(scene.cameraScript.orbiting);
    }

    [Fact]
    public void RollTurnsTheCameraOnlyAndTellsListenersAfterTheFullTurn()
    {
        scene.cameraScript.Rotate(-1);
        scene.Frame();
        // The event waits for the whole quarter roll, not its first frame.
        Assert.Equal(0, orientationChanges);
        scene.Settle();
        Assert.Equal(1, orientationChanges);
        Assert.Equal(270, scene.cameraScript.currentRotationDegrees);
        // Rolling down from 0 wraps to 270; the camera's own z turns, while cameraRotation keeps z
        // at 0 in world space.
        Assert.Equal(270, scene.camera.transform.localEulerAngles.z, 3);
        Assert.Equal(0, scene.game.cameraRotation.transform.rotation.eulerAngles.z, 3);
        Assert.Contains("rotation = 270", output.ToString());

        scene.cameraScript.Rotate(1);
        scene.Settle();
        Assert.Equal(0, scene.cameraScript.currentRotationDegrees);
    }

    [Fact]
    public void RotateToRollsAtOnceAndReturnsTheOldRotation()
    {
        Assert.Equal(0, scene.cameraScript.RotateTo(270));
        Assert.Equal(1, orientationChanges);
        Assert.Equal(270, scene.cameraScript.currentRotationDegrees);
        Assert.Equal(270, scene.camera.transform.localEulerAngles.z, 3);
        Assert.Equal(270, scene.cameraScript.RotateTo(-90));
    }

    /// <summary>
    /// Writes a 3×2 PNG whose pixel at column x and row y has red x·100 and green y·100, so pixel
    /// (2, 1) reads back as "21", then screenshots it under directory and returns the folder the
    /// shots go to.
    /// </summary>
    string TakeScreenshot(string directory)
    {
        PngBuilder frame = PngBuilder.Create(3, 2, true);
        for (int y = 0; y < 2; y++)
        {
            for (int x = 0; x < 3; x++)
            {
                frame.SetPixel((byte) (x * 100), (byte) (y * 100), 0, x, y);
            }
        }
        File.WriteAllBytes(Path.Combine(directory, "frame.png"), frame.Save());
        scene.game.pathRoot = directory + "/";
        scene.Screenshot(Path.Combine(directory, "frame.png"));
        return Path.Combine(directory, scene.game.pathScreenshots);
    }

    // Each pixel of the shot as its column and row in the frame, top row first.
    [Theory]
    [InlineData(0, "00 10 20|01 11 21")]
    [InlineData(90, "20 21|10 11|00 01")]
    [InlineData(180, "21 11 01|20 10 00")]
    [InlineData(270, "01 00|11 10|21 20")]
    public void ScreenshotWritesThePictureTurnedBack(int degrees, string expected)
    {
        // RotateTo rolls at once, so the shot is taken at that roll.
        scene.cameraScript.RotateTo(degrees);
        string[] files = Directory.GetFiles(TakeScreenshot(Directory.CreateTempSubdirectory().FullName), "screenshot-*.png");

        Png shot = Png.Open(Assert.Single(files));
        string[] rows = new string[shot.Height];
        for (int y = 0; y < shot.Height; y++)
        {
            string[] pixels = new string[shot.Width];
            for (int x = 0; x < shot.Width; x++)
            {
                // Integer division by 100 turns red and green back into column and row digits.
                pixels[x] = shot.GetPixel(x, y).R / 100 + "" + shot.GetPixel(x, y).G / 100;
            }
            rows[y] = string.Join(" ", pixels);
        }
        // At 90 the shot is 2 wide and 3 tall, its top row being the frame's right-hand column,
        // "20 21".
        Assert.Equal(expected, string.Join("|", rows));
        Assert.Contains("Saving screenshot...", output.ToString());
        Assert.Contains("Saved screenshot to: " + files[0], output.ToString());
    }

    [Fact]
    public void ScreenshotWithoutFilesystemAccessWritesNothing()
    {
        scene.game.filesystemAccess = false;
        // With filesystemAccess off, not even the screenshots folder is made.
        Assert.False(Directory.Exists(TakeScreenshot(Directory.CreateTempSubdirectory().FullName)));
        Assert.Contains("Unable to save screenshot", output.ToString());
    }

    [Fact]
    public void ColumnStatusShowsHighlightOverTheLightsMaterial()
    {
        scene.game.status = "lightsout";
        scene.column.setStatus("highlightRoot");
        Assert.Equal("highlightRoot", scene.column.renderer.material.name);
        scene.column.setStatus("highlight");
        Assert.Equal("highlight", scene.column.renderer.material.name);
        scene.column.setStatus();
        // Highlight materials win over the lights status; with no status the column falls back to
        // the lightsout default.
        Assert.Equal("default_lightsout", scene.column.renderer.material.name);
        scene.game.status = "lightsdim";
        scene.column.setStatus("other");
        Assert.Equal("default_lightsout", scene.column.renderer.material.name);
        scene.game.status = "";
        scene.column.setStatus();
        Assert.Equal("default", scene.column.renderer.material.name);
    }
}
