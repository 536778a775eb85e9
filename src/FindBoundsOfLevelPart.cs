using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider2D))]
public class FindBoundsOfLevelPart : MonoBehaviour
{
    private BoxCollider2D coll;

    public bool updateInEditor = true;

    void Start()
    {
    }

    /// <summary>
    /// pointTopLeft holds max y and min x, pointRightBot holds min y and max x. Each child's first
    /// Renderer in its own hierarchy is used; children without one are skipped.
    /// </summary>
    public void FindBounds()
    {
        Vector2 pointTopLeft = Vector2.zero;
        Vector2 pointRightBot = Vector2.zero;
        bool isFirst = true;

        Debug.Log(transform.childCount);

        for (int i= 0; i < transform.childCount; i++)
        {
            Renderer rend = transform.GetChild(i).GetComponentInChildren<Renderer>();

            if (rend == null)
            {
                continue;
            }

            // The first child with a renderer seeds all four values instead of the zero start.
            if(rend.bounds.max.y > pointTopLeft.y || isFirst)
            {
                pointTopLeft.y = rend.bounds.max.y;
            }
            if (rend.bounds.min.y < pointRightBot.y || isFirst)
            {
                pointRightBot.y = rend.bounds.min.y;
            }

            if (rend.bounds.min.x < pointTopLeft.x || isFirst)
            {
                pointTopLeft.x = rend.bounds.min.x;
            }
            if (rend.bounds.max.x > pointRightBot.x || isFirst)
            {
                pointRightBot.x = rend.bounds.max.x;
            }
            isFirst = false;
        }

        if (coll == null)
        {
            coll = GetComponent<BoxCollider2D>();
        }

        
        Vector2 pointCenter = (pointTopLeft + pointRightBot) / 2;
        // Width is already positive from the min/max choice; height takes Abs. Both are world sizes,
        // taken into the collider's local units by the part's scale.
        coll.size = new Vector3((pointRightBot.x - pointTopLeft.x) / transform.lossyScale.x, Mathf.Abs(pointRightBot.y - pointTopLeft.y) / transform.lossyScale.y);
        Debug.DrawLine(transform.position, pointCenter, Color.red);


        // Children move by buf and the parent by -buf, so their world positions stay the same
        // while the parent's pivot lands on the bounds centre; z is unchanged.
        Vector3 buf = transform.position - new Vector3(pointCenter.x, pointCenter.y, transform.position.z);
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).position += buf;
        }


        transform.position -= buf;
        coll.offset = coll.transform.InverseTransformPoint(pointCenter);
    }

}
