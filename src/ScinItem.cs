/*
 * Dresses a character's four body-part renderers from a ScinSet and shifts their sorting orders
 * together.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the order a renderer had when wrapped, so ChangeOrder replaces the offset instead of
/// adding to it: base 5 with ChangeOrder(2) called twice gives 7 both times.
/// </summary>
public class OrderedRenderer
{
    public SpriteRenderer rend;
    public int baseOrder;

    public OrderedRenderer() { }

    public OrderedRenderer(SpriteRenderer rend_)
    {
        rend = rend_;
        baseOrder = rend_.sortingOrder;
    }

    public void ChangeOrder(int additionalOrder)
    {
        rend.sortingOrder = baseOrder + additionalOrder;
    }
}

public class ScinItem : MonoBehaviour
{
    public SpriteRenderer head, body, leftLeg, rightLeg;
    public Charackter charackter;

    private ScinSet scinSet;
    private List<OrderedRenderer> renderers = new List<OrderedRenderer>();

    public List<Transform> needToHide = new List<Transform>();

    private void Awake()
    {
        // This overwrites any Charackter assigned in the inspector.
        charackter = GetComponent<Charackter>();

        renderers.Add(new OrderedRenderer(head));
        renderers.Add(new OrderedRenderer(body));
        renderers.Add(new OrderedRenderer(leftLeg));
        renderers.Add(new OrderedRenderer(rightLeg));        
    }

    private void Start()
    {
        // A random skin is applied only when none was set before Start, so an earlier SetScin or
        // SetPlayerScin call takes priority.
        if(ScinManager.Instance != null && scinSet == null)
        {
            SetRandomScin();
        }
    }

    public void ChangeOrder(int additionalOrder)
    {
        for (int a = 0; a < renderers.Count; a++)
        {
            renderers[a].ChangeOrder(additionalOrder);
        }
    }

    public void Hide()
    {
        for (int a = 0; a < needToHide.Count ; a++)
        {
            needToHide[a].gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        for (int a = 0; a < needToHide.Count; a++)
        {
            needToHide[a].gameObject.SetActive(true);
        }
    }

    public ScinSet ScinSet
    {
        get { return scinSet; }
    }

    [ContextMenu("SetRandomScin")]
    public void SetRandomScin()
    {
        ScinSet randomScin = ScinManager.Instance.GetRandomScin();
        if (randomScin != null) SetScin(randomScin);        
    }

    public void SetPlayerScin()
    {
        SetScin(ScinManager.Instance.GetPlayerScin());
    }

    public void SetScin(ScinSet newScinSet)
    {
        // newScinSet must not be null; SetRandomScin checks for null before calling this.
        scinSet = newScinSet;
        
        head.sprite = scinSet.head;
        body.sprite = scinSet.body;
        leftLeg.sprite = scinSet.leftLeg;
        rightLeg.sprite = scinSet.rightLeg;
    }
}
