// The host's part: builds the figure scene in code and runs the engine's frame loop, one typed line a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

/// <summary>
/// Owns the engine's static Input and Time between frames: each Frame call rewrites them from one
/// typed line, then sends mouse messages, Update and coroutine steps in that order, and reports the
/// result as one line.
/// </summary>
public class FigureScene
{
    public readonly CameraManager cameraManager;
    public readonly IKTargetNode handle;
    public readonly Face face;
    public readonly SkinnedMeshRenderer faceMesh;
    public readonly FigureUIManager ui;
    readonly MonoBehaviour[] scripts;
    /// <summary>
    /// Seconds added up so far by each routine waiting on a WaitForSeconds; the entry is dropped
    /// once the routine moves on, so its next wait starts again from zero.
    /// </summary>
    readonly Dictionary<IEnumerator, float> waited = new Dictionary<IEnumerator, float>();
    int frame;
    bool hovering, pressed;

    public FigureScene()
    {
        var cameraObject = new GameObject("Main Camera");
        cameraObject.transform.position = new Vector3(0, 1, -3);
        // Constructing the Camera makes it Camera.main, which SendMouseEvents projects the handle
        // through.
        cameraObject.AddComponent<Camera>();
        cameraManager = cameraObject.AddComponent<CameraManager>();

        var handleObject = new GameObject("IK Target");
        handleObject.transform.position = new Vector3(0, 1, 0);
        handle = handleObject.AddComponent<IKTargetNode>();

        var faceObject = new GameObject("Face");
        faceMesh = faceObject.AddComponent<SkinnedMeshRenderer>();
        // Blend shape indices follow this list, so Smile is 0 and Blink is 1.
        faceMesh.sharedMesh = new Mesh { blendShapeNames = { "Smile", "Blink" } };
        face = faceObject.AddComponent<Face>();
        face.faceMesh = faceMesh;

        ui = new GameObject("UI").AddComponent<FigureUIManager>();
        ui.modeTextTMP = new GameObject("Mode Text").AddComponent<TextMeshProUGUI>();
        ui.instructionsTextTMP = new GameObject("Instructions Text").AddComponent<TextMeshProUGUI>();

        // The order here is the order of the Awake, Start and Update calls within a frame.
        scripts = new MonoBehaviour[] { cameraManager, handle, face, ui };
        // Starting from an empty held set makes every key held on the first frame count as pressed
        // down.
        Input.held = new HashSet<KeyCode>();
        Input.mousePosition = new Vector3(640, 360, 0); // the screen centre
    }

    // Awake on every script, then Start on every script, before the first frame.
    public void Start()
    {
        foreach (var script in scripts) Send(script, "Awake");
        foreach (var script in scripts) Send(script, "Start");
    }

    public string Frame(string line)
    {
        var held = new HashSet<KeyCode>();
        float mouseX = 0, mouseY = 0;
        // Each frame starts at 0.02 s unless the line has a dt token; mx and my likewise fall back
        // to 0, while a mouse= position keeps its value across frames.
        Time.deltaTime = 0.02f;
        foreach (string token in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // "mouse=650,360" splits into mouse, 650 and 360; a bare token such as W falls through
            // to Enum.Parse, which throws on a name KeyCode lacks.
            string[] parts = token.Split('=', ',');
            switch (parts[0])
            {
                case "dt": Time.deltaTime = float.Parse(parts[1]); break;
                case "mouse": Input.mousePosition = new Vector3(float.Parse(parts[1]), float.Parse(parts[2]), 0); break;
                case "mx": mouseX = float.Parse(parts[1]); break;
                case "my": mouseY = float.Parse(parts[1]); break;
                case "lmb": held.Add(KeyCode.Mouse0); break;
                case "rmb": held.Add(KeyCode.Mouse1); break;
                default: held.Add(Enum.Parse<KeyCode>(token)); break;
            }
        }
        // A key or button is pressed down on the first frame it is held.
        Input.down = held.Except(Input.held).ToHashSet();
        Input.held = held;
        Input.axes["Mouse X"] = mouseX;
        Input.axes["Mouse Y"] = mouseY;
        // W alone gives 1, S alone -1, both or neither 0.
        Input.axes["Vertical"] = Axis(KeyCode.W, KeyCode.S);
        Input.axes["Horizontal"] = Axis(KeyCode.D, KeyCode.A);

        SendMouseEvents();
        foreach (var script in scripts) Send(script, "Update");
        ResumeCoroutines();

        Transform view = cameraManager.transform, target = handle.transform;
        // The frame count is incremented before printing, so the first frame reports #1.
        return $"#{++frame} cursor {Cursor.lockState} {Shown(Cursor.visible)} | camera {view.position} {view.eulerAngles}" +
            $" | {ui.modeTextTMP.text} texts {Shown(ui.modeTextTMP.gameObject.activeSelf)}/{Shown(ui.instructionsTextTMP.gameObject.activeSelf)}" +
            $" | handle {target.position} {target.eulerAngles} {handle.GetComponent<MeshRenderer>().material.color}" +
            $" | blink {faceMesh.GetBlendShapeWeight(faceMesh.sharedMesh.GetBlendShapeIndex("Blink"))}";
    }

    static string Shown(bool shown) => shown ? "shown" : "hidden";

    static float Axis(KeyCode positive, KeyCode negative) => (Input.GetKey(positive) ? 1 : 0) - (Input.GetKey(negative) ? 1 : 0);

    // The handle is under the cursor within 20 pixels of its projected centre.
    void SendMouseEvents()
    {
        Vector3 centre = Camera.main.WorldToScreenPoint(handle.transform.position), mouse = Input.mousePosition;
        // 400 is 20 pixels squared, and z > 0 keeps out a handle behind the camera. With the
        // camera at (0, 1, -3) and the handle at (0, 1, 0), the centre is (640, 360, 3), which is
        // the starting cursor position.
        bool over = centre.z > 0 && Math.Pow(centre.x - mouse.x, 2) + Math.Pow(centre.y - mouse.y, 2) <= 400;
        if (over != hovering) Send(handle, (hovering = over) ? "OnMouseEnter" : "OnMouseExit");
        // A press counts only on the frame the left button goes down over the handle; after that
        // the drag goes on while the button is held, even off the handle, and the release sends
        // OnMouseUp wherever the cursor is.
        if (over && Input.GetMouseButtonDown(0))
        {
            pressed = true;
            Send(handle, "OnMouseDown");
        }
        else if (pressed && Input.GetKey(KeyCode.Mouse0)) Send(handle, "OnMouseDrag");
        else if (pressed)
        {
            pressed = false;
            Send(handle, "OnMouseUp");
        }
    }

    // null resumes next frame; WaitForSeconds once the frame times since the yield reach its seconds.
    void ResumeCoroutines()
    {
        // ToArray copies each list, so a routine can finish and be removed, or start another,
        // while the loop runs.
        foreach (var script in scripts)
            foreach (IEnumerator routine in script.coroutines.ToArray())
            {
                // With WaitForSeconds(0.5) and dt 0.25, the first frame brings the total to 0.25
                // and skips; the second reaches 0.5 and resumes.
                if (routine.Current is WaitForSeconds wait && (waited[routine] = waited.GetValueOrDefault(routine) + Time.deltaTime) < wait.seconds) continue;
                waited.Remove(routine);
                if (!routine.MoveNext()) script.coroutines.Remove(routine);
            }
    }

    /// <summary>
    /// Any instance method of that name, public or private, is invoked with no arguments; a script
    /// without one is passed over.
    /// </summary>
    static void Send(MonoBehaviour script, string message) =>
        script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);

    /// <summary>
    /// Prints the help text once Start has set it, then one status line per input line until input
    /// ends.
    /// </summary>
    static void Main()
    {
        var scene = new FigureScene();
        scene.Start();
        Console.WriteLine(scene.ui.instructionsTextTMP.text);
        for (string line; (line = Console.ReadLine()) != null;) Console.WriteLine(scene.Frame(line));
    }
}
