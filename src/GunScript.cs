/*
 * Drives one gun's firing. When allowed, PushTheTrigger hands the shooter to the hose and starts a
 * recoil animation. LateUpdate plays that animation by offsetting local Y along shootCurve from
 * the saved origin and fires the hose once early on. A new pull is refused while the animation
 * runs or the hose is still shooting.
 */
using UnityEngine;

public class GunScript : MonoBehaviour
{
    public HoseController hose;

    public AnimationCurve shootCurve;
    public float animSpeed = 5f;
    private bool shootAnim;
    [Range(0, 1)]
    public float shootTime = 0.2f;
    private float shootTimer;
    private bool isShoot;
    private float originPosY;

    public void PushTheTrigger(Charackter character)
    {
        if (IsCanShoot)
        {
            hose.Charackter = character;
            originPosY = transform.localPosition.y;
            shootTimer = 0;
            shootAnim = true;
            isShoot = false;
        }
    }

    public void StopShooting()
    {
        hose.ReturnHose();
    }

    public bool IsCanShoot
    {
        get
        {
            return !shootAnim && !hose.IsShooting;
        }
    }

    public void Shoot()
    {
        hose.Shoot();
    }

    public bool IsShooting
    {
        get
        {
            return hose.IsShooting;
        }
    }

    void LateUpdate()
    {
        if (shootAnim)
        {
            // shootTimer starts at 0, so with shootTime above zero the shot fires on the first
            // animated frame; isShoot limits it to one shot per pull.
            if (!isShoot && shootTimer < shootTime)
            {
                hose.Shoot();
                isShoot = true;
            }

            // With animSpeed 5, the timer covers 0 to 1 in about 0.2 s; the last frame snaps to
            // the curve's value at 1.
            if (shootTimer < 1)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, originPosY + shootCurve.Evaluate(shootTimer), transform.localPosition.z);
                shootTimer += Time.deltaTime * animSpeed;
            }
            else
            {
                transform.localPosition = new Vector3(transform.localPosition.x, originPosY + shootCurve.Evaluate(1), transform.localPosition.z);
                shootAnim = false;
            }
        }
    }
}
