/*
 * Draws a smoothed frames-per-second readout at the bottom-left of the screen and keeps one copy
 * alive across scene loads.
 */
using UnityEngine;
 
public class DebugFPS : MonoBehaviour {
    float deltaTime = 0.0f;
    public int size = 1;
    public GUIStyle style;

    private Rect rect;

    void Awake()
    {
        DontDestroyOnLoad(this);

        // The most recently awakened copy destroys every other one found.
        DebugFPS[] objs = GameObject.FindObjectsOfType<DebugFPS>();
        if (objs.Length > 1)
        {
            for (int i = objs.Length - 1; i >= 0; i--)
            {
                if (objs[i] != this)
                {
                    Destroy(objs[i].gameObject);
                }
            }
        }
    }

    void Start()
    {
        style.fontSize = Screen.height / 30 * size;
        rect = new Rect(0, Screen.height - style.fontSize*1.5f, Screen.width, Screen.height);
    }
 
    void OnGUI()
    {
        // Moving average: each call shifts the stored frame time 10% toward the latest, using
        // unscaled time so time scale does not skew it.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.} fps", fps);
        GUI.Label(rect, text, style);
    }
}
