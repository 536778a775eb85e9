using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BorderCollider : MonoBehaviour
{
    //references to the 4 colliders
    private EdgeCollider2D vUp;
    private EdgeCollider2D vDown;
    private EdgeCollider2D vLeft;
    private EdgeCollider2D vRight;

    /// <summary>
    /// Also runs from the component's context menu in the editor, so it can be baked without
    /// entering play mode.
    /// </summary>
    [ContextMenu("Generate")]
    public void Generate()
    {
        // Removes every Collider2D on this object, not only earlier edges, so running Generate
        // again replaces the four edges instead of stacking them.
        while (transform.GetComponents<Collider2D>().Length > 0)//clean ourselves if we alrready colliders
        {
            DestroyImmediate(transform.GetComponent<Collider2D>());
        }

        SpriteRenderer rend = GetComponent<SpriteRenderer>();

        // Points come from rend.bounds, the sprite's axis-aligned world-space box, taken into this
        // object's local space as edge points are; each edge is a two-point segment along one side.
        vUp = gameObject.AddComponent<EdgeCollider2D>(); //createe each collider with preset
        Vector2[] edgePoints = new Vector2[2];
        edgePoints[0] = transform.InverseTransformPoint(new Vector2(rend.bounds.min.x, rend.bounds.max.y));
        edgePoints[1] = transform.InverseTransformPoint(new Vector2(rend.bounds.max.x, rend.bounds.max.y));
        vUp.points = edgePoints;

        vDown = gameObject.AddComponent<EdgeCollider2D>();//createe each collider with preset
        edgePoints = new Vector2[2];
        edgePoints[0] = transform.InverseTransformPoint(new Vector2(rend.bounds.min.x, rend.bounds.min.y));
        edgePoints[1] = transform.InverseTransformPoint(new Vector2(rend.bounds.max.x, rend.bounds.min.y));
        vDown.points = edgePoints;

        vLeft = gameObject.AddComponent<EdgeCollider2D>();//createe each collider with preset
        edgePoints = new Vector2[2];
        edgePoints[0] = transform.InverseTransformPoint(new Vector2(rend.bounds.min.x, rend.bounds.min.y));
        edgePoints[1] = transform.InverseTransformPoint(new Vector2(rend.bounds.min.x, rend.bounds.max.y));
        vLeft.points = edgePoints;

        vRight = gameObject.AddComponent<EdgeCollider2D>();//createe each collider with preset
        edgePoints = new Vector2[2];
        edgePoints[0] = transform.InverseTransformPoint(new Vector2(rend.bounds.max.x, rend.bounds.min.y));
        edgePoints[1] = transform.InverseTransformPoint(new Vector2(rend.bounds.max.x, rend.bounds.max.y));
        vRight.points = edgePoints;
    }
    /// <summary>
    /// Gets sprite bounds.
    /// </summary>
    /// <returns>The bounds.</returns>
    public Bounds GetBounds()
    {
        SpriteRenderer rend = GetComponent<SpriteRenderer>();
        // World-space and axis-aligned, so a rotated sprite gives a larger box than its own rect.
        return rend.bounds;
    }
}
