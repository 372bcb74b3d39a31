/*
 * Measures the frame rate in Update, and optionally the fixed-step rate in FixedUpdate, by
 * counting calls over at least updateInterval seconds of real time. OnGUI then draws each value in
 * the lower-right corner, coloured by how low it is.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5F;
    private int frames;
    private float lastTime;
    private float fps;
    public bool showFixedFPS = false;

    private int fixedFrames;
    private float fixedLastTime;
    private float fixedFps;

    void Start() {
    }

    void Update() {
        // Real time since startup is used, so time scale does not change the reading; for example,
        // 30 frames counted over 0.52 s give about 57.7 fps.
        float elapsed = Time.realtimeSinceStartup - lastTime;
        ++frames;

        if(elapsed >= updateInterval) {
            fps = frames / elapsed;
            frames = 0;
            lastTime = Time.realtimeSinceStartup;
        }
    }

    void FixedUpdate() {
        float elapsed = Time.realtimeSinceStartup - fixedLastTime;
        ++fixedFrames;

        if(elapsed >= updateInterval) {
            fixedFps = fixedFrames / elapsed;
            fixedFrames = 0;
            fixedLastTime = Time.realtimeSinceStartup;
        }
    }

    void OnGUI() {
        Draw(fps, 0);
        if(showFixedFPS) {
            Draw(fixedFps, 30);
        }
    }

    static void Draw(float fps, float y) {
        // Below 10 the label is red, from 10 up to 30 it is yellow, and otherwise it is a dimmed
        // green.
        if(fps < 10) {
            GUI.color = Color.red;
        } else if (fps < 30) {
            GUI.color = Color.yellow;
        } else {
            GUI.color = Color.green * 0.8f;
        }

        // The second figure is Ticker.TicksCount, shown beside the rate and rounded to a whole
        // number like it.
        string text = string.Format("{0:F0} {1:F0}", fps, Ticker.TicksCount);

        GUI.skin.label.fontSize = 30;
        GUI.skin.label.alignment = TextAnchor.LowerRight;
        // The rect's height is reduced by y, so the lower-right alignment lifts the fixed-rate
        // label 30 pixels above the frame-rate label.
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height - y), text);
    }
}
