/*
 * Sets the camera's orthographic size from a reference resolution and the screen aspect, then
 * scales the sprite to fill the camera's height when the view is at least as tall.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteSizeToScreen : MonoBehaviour
{
    public  Camera cam;
    public SpriteRenderer sp;

    public float refWidth = 720;
    public float refHeight = 1280;
    public float refOrthographicSize = 5;


    private void Awake()
    {
        Adapt();
    }

    private void Start()
    {
        Adapt();
    }

    public  void Adapt()
    {
        float pixelsPerUnits = sp.sprite.rect.width / sp.bounds.size.x;

        float spriteWidth = sp.bounds.size.x * pixelsPerUnits;
        float spriteHeight = sp.bounds.size.y * pixelsPerUnits;

        // Example: reference 720x1280, size 5 and a 0.5 aspect screen give 5*720/1280/0.5 = 5.625.
        float orthographicSize = refOrthographicSize*refWidth / refHeight/ cam.aspect;


        cam.orthographicSize = orthographicSize;

        Bounds bounds = BaseHelpScript.OrthographicBounds(cam);

        if(bounds.size.y >= sp.bounds.size.y)
        {
            sp.transform.localScale *= bounds.size.y / sp.bounds.size.y;
        }
        else
        {
            sp.transform.localScale = Vector3.one;
        }
    }
}
