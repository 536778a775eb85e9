/*
 * Makes the camera trail a target with smoothing, turning with it plus additionalAngle on z and
 * optionally zooming with the target's scale. Setting Target snaps position and rotation at once.
 * Update then eases toward them each frame, and onRotationEvent fires whenever the z angle changes
 * between frames. GetNeedRotation and SetInstantRotation need Target to be set first.
 */
using UnityEngine;
using UnityEngine.Events;

public class FollowCamScript : MonoBehaviour
{
    private Transform target;
    public Vector3 offset;
    public static FollowCamScript instance;
	
	public Camera cam;
	
	public bool isChangeOrthographic;
	private float orthoSize;
    
	public float targetNormalScale = 1f;
	public float moveSpeed = 10;
	public float rotationSpeed = 10;
	public bool isRotate = true;
	public float additionalAngle = 45;
	public float scaleInfluence = 1;
	
	private float oldRotation;
	
    public UnityEvent onRotationEvent;
    private void Awake()
    {
        instance = this;
		cam = GetComponent<Camera>();
		// Base size that the scale-driven zoom in Update is measured from.
		orthoSize = cam.orthographicSize;
    }

    public Transform Target
    {
        get
        {
            return target;
        }

        set
        {
            target = value;
            transform.position = target.position + offset;
            transform.rotation = target.rotation;
            transform.rotation = Quaternion.Euler(target.rotation.eulerAngles.x, target.rotation.eulerAngles.y, target.rotation.eulerAngles.z + additionalAngle);
            oldRotation = transform.rotation.eulerAngles.z;
            onRotationEvent.Invoke();
        }
    }

    public void SetInstantRotation()
    {
        transform.rotation = GetNeedRotation();
        onRotationEvent.Invoke();
    }
    
    public Quaternion GetNeedRotation()
    {
        return Quaternion.Euler(target.rotation.eulerAngles.x, target.rotation.eulerAngles.y, target.rotation.eulerAngles.z + additionalAngle);
    }
    // Update is called once per frame
    void Update()
    {
        if (target != null)
        {
            // Lerping by moveSpeed times frame time gives frame-rate dependent smoothing; a factor
            // above 1 is clamped, so the camera snaps.
            transform.position = Vector3.Lerp(transform.position, target.transform.position + offset, moveSpeed * Time.deltaTime);


            if (isChangeOrthographic)
            {
             // Base 5, target scale 1.5, normal 1 and influence 1 give 5 + 5 × 0.5 = 7.5.
             cam.orthographicSize = orthoSize + orthoSize * (target.localScale.x - targetNormalScale) * scaleInfluence; 
            }
            
            if (isRotate)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, GetNeedRotation(), rotationSpeed * Time.deltaTime);
            }

            // Compares against the previous frame's angle, so listeners hear only about actual
            // turns.
            if (oldRotation != transform.rotation.eulerAngles.z)
            {
                onRotationEvent.Invoke();
            }
            oldRotation = transform.rotation.eulerAngles.z;
        }
    }
}
