/*
 * Drives a shrinking circular field over the map. StartMoving runs a coroutine that fits the field
 * to the map background and shrinks size toward 1 over constrictionTime minutes. Each frame it
 * calls UpdateSize to rescale the inner circle and inner field sprite. The coroutine ends early
 * once GameManager reports at most one player, and the static instance holds the most recently
 * awakened field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnergoFieldScript : MonoBehaviour
{
    public static EnergoFieldScript instance = null;
    [Header("Время сужения, мин")]
    public float constrictionTime = 2f;
    public Color fieldColor;
    public Color innerFieldColor;
    [Range(0,1)]
    public float sizeMultiplayer = 1f;
    public SpriteRenderer innerCircle;

    public SpriteRenderer fieldSprite;
    public SpriteRenderer innerFieldSprite;
    public SpriteMask spriteMasc;

    public float innerFieldSize;
    public float size = 1f;
    Coroutine movingCoroutine;
    float speed = 5f;


    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        
    }

    private void OnValidate()
    {
        if (fieldSprite != null)
        {
            fieldSprite.color = fieldColor;
        }
        if (innerFieldSprite != null)
        {
            innerFieldSprite.color = innerFieldColor;
        }
        UpdateSize();
    }

    public void UpdateSize()
    {
        // Dividing by the current world width makes the inner circle's world width equal size:
        // local scale 2 with width 4 and size 8 gives scale 4 and width 8.
        innerCircle.transform.localScale = size * innerCircle.transform.localScale / innerCircle.bounds.size.x;
        innerFieldSprite.transform.localScale = (innerFieldSize + innerCircle.transform.localScale.x )* Vector3.one;
    }

    public void StopMoving()
    {
        StopCoroutine(movingCoroutine);
        movingCoroutine = null;
    }

    public void StartMoving()
    {
        if (!gameObject.activeSelf)
            return;
        movingCoroutine = StartCoroutine(MovingCoroutine());
    }

    public bool CheckPositionInField(Vector3 pos)
    {
        pos.z = transform.position.z;
        // Returns true when the point lies farther than size/2 from the center, that is, outside
        // the circle; z is flattened so depth is ignored.
        return Vector3.Distance(transform.position, pos) > size / 2f;
    }

    public IEnumerator MovingCoroutine()
    {
        transform.position = MapGenerator.Instance.BackRenderer.transform.position - Vector3.forward*10;
        transform.localScale = Vector3.one * (MapGenerator.Instance.BackRenderer.size.x * transform.localScale.x) / fieldSprite.bounds.size.x;
        float startSize = MapGenerator.Instance.BackRenderer.size.x * sizeMultiplayer;
        UpdateSize();
        float timer = 0;
        // Converts minutes to seconds: 2 becomes 120, and at 60 s a start size of 21 has shrunk
        // halfway to 11.
        float time = constrictionTime * 60;
        while (timer < time)
        {
            if (GameManager.Instance.PlayersCount <= 1)
                break;
            float normalizedTime = timer / time;
            size = Mathf.Lerp(startSize, 1, normalizedTime);
            Debug.DrawLine(transform.position, transform.position + Vector3.right * size/2, Color.magenta);
            UpdateSize();
            timer += Time.deltaTime;
            yield return null;
        }
    }
}
