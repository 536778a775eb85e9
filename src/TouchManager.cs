/*
 * Tracks left-mouse drags: a press records the start position, a release ends the drag, and
 * GetDelta returns the vector from that start to the pointer. Drag state is static, so every
 * TouchManager shares it, and with isDebug on the drag is drawn as debug lines.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour
{
    public bool isDebug;

    public static TouchManager instance;

    /// <summary>
    /// Claims the static slot only if empty; nothing else in this class sets it.
    /// </summary>
    public TouchManager Instance()
    {
        if(instance == null)
        {
            instance = this;
        }
        return instance;
    }


    private static Vector2 startDragPos;
    private static bool isDrag;

    /// <summary>
    /// Старчт нового drag 
    /// </summary>
    private void StartDrag()
    {
        if (isDebug) Debug.Log("Start drag");
        startDragPos = Input.mousePosition;
        isDrag = true;
    }

    /// <summary>
    /// Прекращение обработки drag
    /// </summary>
    private void StopDrag()
    {
        if (isDebug) Debug.Log("Stop drag");
        isDrag = false;
    }

    /// <summary>
    /// Получить текущую дельту между стартом нажатия и сейчас
    /// </summary>
    /// <returns></returns>
    public static Vector2 GetDelta()
    {
        // In screen pixels; still computed after release, measuring from the last press.
        return (Vector2)Input.mousePosition - startDragPos;
    }

    void Update()
    {
        if (isDrag && isDebug)
        {
            Vector3 startPos = Camera.main.ScreenToWorldPoint(startDragPos);
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            startPos = new Vector3(startPos.x, startPos.y, 0);
            mousePos = new Vector3(mousePos.x, mousePos.y, 0);
            Debug.DrawLine(startPos, mousePos, Color.yellow);
            Debug.DrawRay(startPos, GetDelta().normalized, Color.red);
        }

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            StartDrag();
        }

        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            StopDrag();
        }
    }
}
