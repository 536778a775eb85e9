/*
 * Gives an AI Charackter a trigger circle. It collects colliders that enter outside the energy
 * field and keeps retargeting its parent to the nearest one that is not stealthed. Awake sizes the
 * circle from the camera, sets the parent's lookDistance and starts the scan coroutine, and
 * OnEnable restarts that coroutine. Start switches the radar off on the player's own character.
 * Exits from the circle clear the target if it was the object leaving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class Radar : MonoBehaviour
{
    Charackter parent;
    CircleCollider2D coll;
    List<Transform> targetsInTrigger = new List<Transform>();
    Coroutine targetCheckCoruetine;

    private void Awake()
    {
        parent = transform.parent.GetComponent<Charackter>();
        coll = GetComponent<CircleCollider2D>();
        // The radius is the vertical size of the main camera's orthographic bounds.
        coll.radius = BaseHelpScript.OrthographicBounds(Camera.main).size.y;
        // For example, a hose length of 3 and MyLookDistance of 2 give a lookDistance of 6.
        parent.lookDistance = parent.gun.hose.hoseLength * parent.MyLookDistance;
        targetCheckCoruetine = StartCoroutine(TargetCheckCoruetine());
    }

    private void OnEnable()
    {
        // Awake has already started a coroutine before the first OnEnable, so it is stopped here
        // to avoid running two. After a re-enable this restarts the scan, because deactivation
        // stops coroutines.
        if (targetCheckCoruetine != null)
        {
            StopCoroutine(targetCheckCoruetine);
        }
        targetCheckCoruetine = StartCoroutine(TargetCheckCoruetine());
    }

    public void Start()
    {
        if (parent.IsPlayer)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(EnergoFieldScript.instance != null && !EnergoFieldScript.instance.CheckPositionInField(collision.transform.position))
        {
            targetsInTrigger.Add(collision.transform);
        }
    }

    private IEnumerator TargetCheckCoruetine()
    {
        while (true)
        {
            // The scan checks one entry per frame. When it removes a stale entry, it breaks and
            // starts again from index 0 on the next pass.
            if (parent.IsReadyToTargeted && !parent.FindingPath)
            {
                for (int a = 0; a < targetsInTrigger.Count; a++)
                {
                    if (targetsInTrigger[a] == null)
                    {
                        targetsInTrigger.RemoveAt(a);
                        break;
                    }

                    if (EnergoFieldScript.instance.CheckPositionInField(targetsInTrigger[a].transform.position))
                    {
                        targetsInTrigger.RemoveAt(a);
                        break;
                    }

                    Transform curTarget = targetsInTrigger[a];
                    Charackter charEnemy = curTarget.GetComponent<Charackter>();
                    // A stealthed enemy is skipped; the entries after it are still checked.
                    if (charEnemy != null && charEnemy.IsStealthUse)
                    {
                        continue;
                    }
                    // Squared distances give the same order as real distances without a square
                    // root.
                    if(parent.Target == null || (curTarget.transform.position - transform.position).sqrMagnitude < 
                            (parent.Target.transform.position - transform.position).sqrMagnitude)
                    {
                        if (parent.Target != curTarget.transform)
                        {
                            parent.Target = curTarget.transform;
                        }
                    }
                    yield return null;
                }
            }            
            yield return null;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {        
        if (parent.Target == collision.transform)
        {
            parent.Target = null;
        }        
        // The collider is removed on exit even when it was never added.
        targetsInTrigger.Remove(collision.transform);
    }
}
