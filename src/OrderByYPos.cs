using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class OrderByYPos : MonoBehaviour
{
    private SpriteRenderer render;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (render == null)
        {
            render = GetComponent<SpriteRenderer>();
        }

        // Lower on screen means higher order, so it draws in front: a bottom edge at screen y 300
        // gives -300.
        render.sortingOrder = (int)Camera.main.WorldToScreenPoint(render.bounds.min).y*-1;
    }
}
