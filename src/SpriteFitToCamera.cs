/*
 * Centres the sprite on the main camera and sets its drawn size to the camera bounds, redoing this
 * only when those bounds or the sprite size differ from the last fit.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteFitToCamera : MonoBehaviour
{
    SpriteRenderer rend;
    private Bounds camBounds;
    // Start is called before the first frame update
    void Start()
    {
        Fit();
    }

    public void Fit()
    {
        if (rend == null)
        {
            rend = GetComponent<SpriteRenderer>();
        }

        Bounds bufCamBounds = BaseHelpScript.OrthographicBounds(Camera.main);

        if (bufCamBounds != camBounds || new Vector3(rend.size.x, rend.size.y) != camBounds.size)
        {
            camBounds = bufCamBounds;
            transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, transform.position.z);
            rend.size = camBounds.size;
        }
    }
}
