/*
 * Runs in the editor and in play mode. Each LateUpdate it places shadowBlob near source, offset
 * along the first MyLight's forward direction flattened onto the XY plane. The lookup for the
 * light is retried every frame until one is found. In play mode the object detaches from its
 * parent at Start and destroys itself once source is gone.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShadowScript : MonoBehaviour
{
    public SpriteRenderer shadowBlob;
    public bool isRotate;

    public Transform source;
    public SpriteRenderer colorSource;

    [Header("Скейл относительно источника")]
    public float scaleFactor = 1;
    [Header("Влияние скейла источника")]
    public float scaleInfluence = 1;

    MyLight directional;

    void Start()
    {
        if (Application.isPlaying)
        {
            transform.parent = null;
            transform.localScale = Vector3.one;
        }
    }

    void LateUpdate()
    {
        if (Application.isPlaying && source == null)
        {
            Destroy(gameObject);
        }
        if (directional != null && shadowBlob != null && source != null)
        {
            if (colorSource != null)
            {
                // The shadow mirrors whether colorSource is active, and skips positioning while it
                // is hidden.
                shadowBlob.gameObject.SetActive(colorSource.gameObject.activeSelf);
                if (!colorSource.gameObject.activeSelf)
                {
                    return;
                }
            }
            Vector3 offset = Vector3.ProjectOnPlane(directional.transform.forward, Vector3.forward).normalized;
            // The offset length is the light's angle from +Z times angleInfluence, so 30 degrees
            // at 0.02 gives 0.6.
            offset *= Vector3.Angle(Vector3.forward, directional.transform.forward) * directional.angleInfluence;
            shadowBlob.transform.position = source.position + offset;
            // Pushes the shadow further by how far its world scale differs from the scaled source.
            shadowBlob.transform.position = shadowBlob.transform.position + offset * (shadowBlob.transform.lossyScale - source.localScale * scaleFactor).magnitude * scaleInfluence;
            if (isRotate)
            {
                shadowBlob.transform.rotation = Quaternion.LookRotation(Vector3.forward, offset);
            }
        }
        else
        {
            directional = FindObjectOfType<MyLight>();
        }
    }
}
