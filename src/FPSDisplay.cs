/*
 * Draws a smoothed frames-per-second readout in the top-right corner with IMGUI, using text 5% of
 * the screen height.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    private float deltaTime = 0.0f;
    [SerializeField] private Color _colorText = Color.white;

    private void Update ()
    {
        // Moving average: each frame moves it 10% toward the new delta, so 0.02 s then a 0.03 s
        // frame gives 0.021 s.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    private void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperRight;
        style.fontSize = h * 5 / 100;
        style.normal.textColor = _colorText;
        float fps = 1.0f / deltaTime;
        string text = string.Format("({0:0.} fps)", fps);
        GUI.Label(rect, text, style);
    }
}
