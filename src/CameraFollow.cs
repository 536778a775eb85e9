/*
 * Moves this camera toward a target at a capped speed on the enabled axes only, then pushes it up
 * so its lower view edge stays at or above downPos.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    //link to object that   should follow camera
    public Transform followObject;
    public Transform downPos;
    //moving options
    public bool moveX = true;
    public bool moveY = true;
    public bool moveZ = true;

    public float moveSpeed = 10;

    private Bounds camBounds;

    void Start()
    {
        // Bounds are read once here, so later camera size changes are not seen.
        camBounds = BaseHelpScript.OrthographicBounds(Camera.main);
    }
    // Update is called once per frame
    void Update()
    {
        if (followObject != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, new Vector3((moveX ? followObject.transform.position.x : transform.position.x), (moveY ? followObject.transform.position.y : transform.position.y), (moveZ ? followObject.transform.position.z : transform.position.z)), moveSpeed*Time.deltaTime);

            if (downPos != null)
            {
                // bufY is the view's bottom edge; e.g. y 2 with extent 5 gives -3, and downPos 0
                // lifts the camera by 3.
                float bufY = transform.position.y - camBounds.extents.y;
                if(bufY < downPos.position.y)
                {
                    transform.Translate(0, downPos.position.y- bufY, 0);
                }
            }
        }

    }
}
