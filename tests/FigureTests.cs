/*
 * Drives a FigureScene through typed frame lines and checks the camera pose, cursor lock, handle
 * colour and pose, text objects and blink weights that result. Scene builds and starts a fresh
 * scene and plays its lines; Run feeds further lines to one already running, so a test can assert
 * between frames. Because each line lists everything held that frame, a key only counts as pressed
 * again after a frame without it, which is why empty lines sit between repeated presses.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so the scenes never run side by side on the engine's static state.
public class FigureTests
{
    static FigureScene Scene(params string[] lines)
    {
        var scene = new FigureScene();
        scene.Start();
        Run(scene, lines);
        return scene;
    }

    static void Run(FigureScene scene, params string[] lines)
    {
        foreach (string line in lines) scene.Frame(line);
    }

    // Angles compare modulo 360.
    static void Near(float x, float y, float z, Vector3 actual)
    {
        // With want 0 and got 359.995, the difference -359.995 has IEEERemainder 0.005 against 360
        // and passes; positions are compared the same way.
        foreach (var (want, got) in new[] { (x, actual.x), (y, actual.y), (z, actual.z) })
            Assert.True(Math.Abs(Math.IEEERemainder(want - got, 360)) < 0.01, $"expected ({x}, {y}, {z}), got {actual}");
    }

    static Color HandleColor(FigureScene scene) => scene.handle.GetComponent<MeshRenderer>().material.color;

    [Fact]
    public void RightButtonFlipsRoamAndInteract()
    {
        var scene = Scene();
        Assert.Equal((false, CursorLockMode.Locked, false), (scene.cameraManager.isCameraLocked, Cursor.lockState, Cursor.visible));
        Run(scene, "rmb");
        Assert.Equal((true, CursorLockMode.None, true), (scene.cameraManager.isCameraLocked, Cursor.lockState, Cursor.visible));
        Run(scene, "rmb"); // still held, not pressed again
        Assert.True(scene.cameraManager.isCameraLocked);
        Run(scene, "", "rmb");
        Assert.Equal((false, CursorLockMode.Locked, false), (scene.cameraManager.isCameraLocked, Cursor.lockState, Cursor.visible));
    }

    [Fact]
    public void RSwitchesModeOnlyInInteract()
    {
        var scene = Scene("R");
        Assert.Equal(CameraManager.InteractMode.Translate, scene.cameraManager.currentMode);
        Run(scene, "rmb", "R");
        Assert.Equal(CameraManager.InteractMode.Rotate, scene.cameraManager.currentMode);
        Run(scene, "", "R");
        Assert.Equal(CameraManager.InteractMode.Translate, scene.cameraManager.currentMode);
    }

    [Fact]
    public void RoamCameraTurnsAndMovesAlongItsView()
    {
        // The test expects 45 units of Mouse X to turn the yaw from 0 to 90°, facing +X.
        var scene = Scene("mx=45");
        Transform view = scene.cameraManager.transform;
        Near(0, 90, 0, view.eulerAngles);
        Run(scene, "W dt=0.5", "A dt=0.5", "Q E dt=0.2", "E dt=0.1");
        // From the start (0, 1, -3) the expected shift is 2.5 along +X, the view's forward, 2.5
        // along +Z, its left, and 0.5 down.
        Near(2.5f, 0.5f, -0.5f, view.position);
        Run(scene, "my=1");
        Near(358, 90, 0, view.eulerAngles);
        Run(scene, "my=-100", "W dt=0.2");
        // my=-100 is expected to stop at a pitch of 89°, tilted almost straight down.
        Near(89, 90, 0, view.eulerAngles);
        // W for 0.2 s is expected to move 1 unit along that view, so x grows by cos 89° and y
        // falls by sin 89°.
        Near(2.5f + MathF.Cos(89 * Mathf.Deg2Rad), 0.5f - MathF.Sin(89 * Mathf.Deg2Rad), -0.5f, view.position);
        Vector3 before = view.position;
        Run(scene, "rmb", "W mx=5 dt=1");
        Assert.Equal(before, view.position);
        Near(89, 90, 0, view.eulerAngles);
        // A scene pose tilted up keeps its pitch on the first roam frame.
        scene = new FigureScene();
        scene.cameraManager.transform.eulerAngles = new Vector3(350, 0, 0);
        scene.Start();
        Run(scene, "");
        Near(350, 0, 0, scene.cameraManager.transform.eulerAngles);
    }

    [Fact]
    public void HandleColoursFollowModeHoverAndDrag()
    {
        // The handle projects to (640, 360), so the cursor at (0, 0) stays off it; 650 later is 10
        // pixels away, inside the 20-pixel radius.
        var scene = Scene("mouse=0,0");
        IKTargetNode handle = scene.handle;
        Assert.Equal(handle.hiddenColor, HandleColor(scene));
        Run(scene, "rmb");
        Assert.Equal(handle.idleColor, HandleColor(scene));
        Run(scene, "mouse=650,360");
        Assert.Equal(handle.hoverColor, HandleColor(scene));
        Run(scene, "lmb");
        Assert.Equal(handle.translateDragColor, HandleColor(scene));
        Run(scene, "");
        Assert.Equal(handle.hoverColor, HandleColor(scene));
        Run(scene, "R", "lmb");
        Assert.Equal(handle.rotateDragColor, HandleColor(scene));
        // Slipping off keeps the drag colour; the release still ends the drag, then idle.
        Run(scene, "lmb mouse=0,0");
        Assert.Equal(handle.rotateDragColor, HandleColor(scene));
        // The empty line releases the button; the next press is off the handle, so mx=1 turns
        // nothing.
        Run(scene, "", "lmb mx=1");
        Assert.Equal(handle.idleColor, HandleColor(scene));
        Near(0, 0, 0, handle.transform.eulerAngles);
        // Unlocking mid-drag hides the handle and ends the drag; relocking over it shows hover.
        Run(scene, "mouse=640,360", "lmb", "lmb rmb");
        Assert.Equal(handle.hiddenColor, HandleColor(scene));
        // The left button stays held throughout, so no new press reaches the handle, and the test
        // expects mx=1 to leave it unturned.
        Run(scene, "lmb", "lmb rmb", "lmb mx=1");
        Assert.Equal(handle.hoverColor, HandleColor(scene));
        Near(0, 0, 0, handle.transform.eulerAngles);
    }

    [Fact]
    public void TranslateDragKeepsHandleUnderCursorAtItsDepth()
    {
        // rmb enters interact, lmb presses on the handle at the screen centre, and the third frame
        // moves the cursor 200 pixels right and up.
        var scene = Scene("rmb", "lmb", "lmb mouse=840,560");
        // 200 pixels at depth 3, with 360 pixels for tan(30°) at depth 1.
        float offset = 200 * 3 * MathF.Tan(30 * Mathf.Deg2Rad) / 360;
        Near(offset, 1 + offset, 0, scene.handle.transform.position);
    }

    [Fact]
    public void RotateDragTurnsAboutCameraAxes()
    {
        var scene = Scene("rmb", "R", "lmb", "lmb my=1");
        Near(10, 0, 0, scene.handle.transform.eulerAngles);
        Run(scene, "lmb mx=1");
        Near(10, 350, 0, scene.handle.transform.eulerAngles);
    }

    [Fact]
    public void ModeLineAndHelpText()
    {
        var scene = Scene("");
        var (mode, help) = (scene.ui.modeTextTMP, scene.ui.instructionsTextTMP);
        Assert.StartsWith("<b>【电子手办操作指南】</b>", help.text);
        Assert.Contains("移动视角模式", mode.text);
        Run(scene, "rmb");
        Assert.Contains("拖拽平移模式", mode.text);
        Run(scene, "R");
        Assert.Contains("关节旋转模式", mode.text);
        Run(scene, "C");
        Assert.False(mode.gameObject.activeSelf || help.gameObject.activeSelf);
        Run(scene, "", "C");
        Assert.True(mode.gameObject.activeSelf && help.gameObject.activeSelf);
    }

    [Fact]
    public void FaceBlinksTheNamedShape()
    {
        var scene = new FigureScene();
        (scene.face.minInterval, scene.face.maxInterval) = (2, 2);
        (scene.face.closeDuration, scene.face.openDuration) = (0.5f, 1);
        scene.Start();
        // Select is lazy: the 14 frames only run when ToArray enumerates it, and enumerating it
        // again would run 14 more.
        var blink = Enumerable.Range(0, 14).Select(_ => { scene.Frame("dt=0.25"); return scene.faceMesh.GetBlendShapeWeight(1); });
        // At 0.25 s a frame, the weight climbs 50 a frame over the 0.5 s close and falls 25 a
        // frame over the 1 s open.
        Assert.Equal(new float[] { 0, 0, 0, 0, 0, 0, 0, 50, 100, 100, 75, 50, 25, 0 }, blink.ToArray());
        Assert.Equal(0, scene.faceMesh.GetBlendShapeWeight(0));
    }

    [Fact]
    public void FaceWithoutMeshWarnsAndNeverBlinks()
    {
        var scene = new FigureScene();
        scene.face.faceMesh = null;
        var log = new StringWriter();
        // Debug.LogWarning in the stub writes to Console, so the warning lands in this writer.
        Console.SetOut(log);
        scene.Start();
        Run(scene, Enumerable.Repeat("dt=1", 10).ToArray());
        Assert.Contains("AutoBlink 脚本没有赋予 Face Mesh 引用！", log.ToString());
        Assert.Empty(scene.face.coroutines);
        Assert.Equal(0, scene.faceMesh.GetBlendShapeWeight(1));
    }
}
