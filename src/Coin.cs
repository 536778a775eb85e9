/*
 * Flies a UI coin from a spawn point to a target along a randomly bent path, fading by colorCurve,
 * then calls onDeathEvent and destroys itself. Create must run before the first Update, since it
 * sets the target, start point and duration.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Coin : MonoBehaviour
{
    private Image im;

    private Vector3 startPos;
    public Transform target;
    public Transform creationTarget;
    private float lifeTimer;

    public float lifeTime = 3;
    public AnimationCurve moveCurve;
    public AnimationCurve colorCurve;
    public float maxCurve = 1;
    private float curvePower = 1;

    public float refSize = 5;
    public Vector2 scaleRange = new Vector2(0.5f, 1);

    public float speed = 1;

    public Action onDeathEvent;

    private float normalizedTime;

    private void Awake()
    {
        im = GetComponentInChildren<Image>();
    }

    public void Create(Transform creationTarget_, Transform target_, Canvas canvas)
    {
        transform.position += Vector3.forward;
        creationTarget = creationTarget_;

        transform.SetParent(canvas.transform);

        transform.localScale = Vector3.one*UnityEngine.Random.Range(scaleRange.x,scaleRange.y);

        curvePower = UnityEngine.Random.value*maxCurve;
        // Integer Random.Range(0, 2) returns 0 or 1, so about half the coins bend to the other
        // side.
        curvePower *= UnityEngine.Random.Range(0, 2) == 1 ? -1 : 1;


        startPos = transform.position;

        lifeTimer = 0;
        target = target_;
        im.color = new Color(im.color.r, im.color.g, im.color.b, colorCurve.Evaluate(0));

        // lifeTime is distance over speed; with speed 1 a coin 3 units away gets 3, and Update's
        // timer, also scaled by speed, reaches it in 3 seconds.
        lifeTime = Vector3.Distance(transform.position, target.position) / speed;
    }
    // Update is called once per frame
    void Update()
    {
        if (lifeTimer < lifeTime)
        {
            lifeTimer += Time.deltaTime*speed;
            normalizedTime = Mathf.Clamp01(lifeTimer/lifeTime);
            // Straight lerp plus a sideways offset perpendicular to the start-to-target line in
            // the XY plane, sized by moveCurve times curvePower; the lerp start follows
            // creationTarget while it exists.
            transform.position = Vector3.Lerp(creationTarget == null ? startPos : creationTarget.transform.position, target.position, normalizedTime) + Vector3.Cross((target.position - startPos).normalized, Vector3.forward) * moveCurve.Evaluate(normalizedTime) * curvePower;
            im.color = new Color(im.color.r, im.color.g, im.color.b, colorCurve.Evaluate(normalizedTime));
        }
        else
        {
            if (onDeathEvent != null) onDeathEvent();
            Destroy(gameObject);
        }
    }
}
