/*
 * Sizes the BoxCollider2D to the sprite's drawn size, in edit mode too, dividing world bounds by
 * local scale; e.g. bounds 4 wide at scale 2 give size 2.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(BoxCollider2D))]
public class ColliderToSprite : MonoBehaviour
{
    private SpriteRenderer rend;
    private BoxCollider2D coll;

    private void Start()
    {
        Adapt();
    }

    public void Adapt()
    {
        if (rend == null)
        {
            rend = GetComponent<SpriteRenderer>();
        }
        if (coll == null)
        {
            coll = GetComponent<BoxCollider2D>();
        }
        coll.size = new Vector2(rend.bounds.size.x / transform.localScale.x, rend.bounds.size.y / transform.localScale.y);
    }
}
