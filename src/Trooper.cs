/*
 * Drives a character through a parachute drop and landing. OpenParashoot detaches the character,
 * disables its logic and collider, and glides it along a given velocity at a reduced scale.
 * StartLand glides it onto its start position, and it needs OpenParashoot to have run first
 * because the saved scale and rotation come from there. Land restores scale, collider and logic,
 * starts the character's game, and removes the parachute objects and this component.
 * FallingCoruetine performs both glides by interpolating scale, position and rotation over a fixed
 * time.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class Trooper : MonoBehaviour {

    Charackter charackter;
    public Animator parashootAnimator;
    Vector3 startScale;
    Quaternion startRotation;
    float distance;
    bool parashootOpened = false;

    [Header("Включать ли щит после приземления")]
    public bool useShieldAfterLanding;

    public AnimationCurve scaleCurve;
    public Vector3 fallScale = new Vector3(0.5f, 0.5f, 0.5f);
    public float landingTime = 0.5f;

    public AnimationCurve landingScaleCurve;
    public Vector3 landingVector;
    Vector3 velocity = new Vector3(1, -1, 0);
    float followCamAdditionalAngle;

    public ValdavexAudioClip landingSound;

    public DissolveObject closedParashoot;

    void Awake() {
        parashootAnimator.gameObject.SetActive(false);
        charackter = GetComponent<Charackter>();
    }

    public void OpenParashoot(float fallTime, Vector3 velocity_) {
        // The collider is turned off on every call, even before the once-only guard.
        charackter.GetComponent<Collider2D>().enabled = false;
        if (parashootOpened)
            return;
        parashootOpened = true;
        velocity = velocity_;
        transform.parent = null;
        charackter.enabled = false;
        gameObject.SetActive(true);
        // The original scale and the start rotation are saved here for StartLand and Land.
        startScale = transform.localScale;
        startRotation = charackter.StartRotation;
        transform.rotation = Quaternion.identity;
        parashootAnimator.gameObject.SetActive(true);
        GetComponent<Animator>().SetTrigger("Parashoot");

        StartCoroutine(FallingCoruetine(fallScale, transform.position, transform.position + velocity, transform.rotation, scaleCurve, fallTime));
    }

    public void StartLand() {
        // Applies a random tilt of -60 to 59 degrees (integer Random.Range) around the start
        // heading. The glide then rotates it back to the start rotation.
        transform.rotation = Quaternion.Euler(0, 0, startRotation.eulerAngles.z + Random.Range(-60, 60));
        if (charackter.isPlayer) {
            // For the player, the follow camera's extra angle is zeroed during landing and
            // restored in Land.
            followCamAdditionalAngle = FollowCamScript.instance.additionalAngle;
            FollowCamScript.instance.additionalAngle = 0;
        }
        FollowCamScript.instance.SetInstantRotation();
        // Starts from a random point along landingVector from StartPos and finishes on StartPos.
        // For example, a vector of length 3 gives a start up to 3 units off.
        StartCoroutine(FallingCoruetine(startScale, charackter.StartPos + landingVector.normalized * Random.Range(0, landingVector.magnitude), charackter.StartPos, startRotation, landingScaleCurve, landingTime, Land));
    }

    public void Land() {
        GetComponent<Animator>().SetTrigger("CloseParashoot");
        transform.localScale = startScale;
        charackter.enabled = true;
        if (charackter.isPlayer)
            FollowCamScript.instance.additionalAngle = followCamAdditionalAngle;
        GameManager.Instance.PlaySound(landingSound, charackter);
        charackter.GetComponent<Collider2D>().enabled = true;
        if (useShieldAfterLanding) {
            // Optionally gives the character a shield booster on touchdown.
            charackter.UseBooster(typeof(ShieldBonusScript));
        }
        charackter.StartGame();
        transform.position = charackter.StartPos;
        charackter.dustFromJump.Play();
        if (charackter.isPlayer) {
            // Only the player's closed parachute is left behind to dissolve in world space. Other
            // characters lose theirs at once.
            closedParashoot.gameObject.SetActive(true);
            closedParashoot.transform.parent = null;
            closedParashoot.Dissolve();
        }
        else {
            Destroy(closedParashoot.gameObject);
        }
        Destroy(parashootAnimator.gameObject);
        // Removing this component makes the drop a one-time sequence for this character.
        Destroy(this);
    }

    public IEnumerator FallingCoruetine(Vector3 scale, Vector3 jumpStartPos, Vector3 targetPos, Quaternion targetRotation, AnimationCurve curve, float fallTime, System.Action finishAction = null) {
        var rotation = transform.rotation;
        transform.localScale = scale;
        float timer = 0;
        while (timer < fallTime) {
            timer += Time.deltaTime;
            // On the last frame the normalized time can go past 1. Vector3.Lerp and
            // Quaternion.Lerp clamp it, so position and rotation end exactly on the target.
            var normalizedTime = timer / fallTime;
            transform.localScale = scale * curve.Evaluate(normalizedTime);
            transform.position = Vector3.Lerp(jumpStartPos, targetPos, normalizedTime);
            transform.rotation = Quaternion.Lerp(rotation, targetRotation, normalizedTime);
            yield return null;
        }
        if (finishAction != null)
            finishAction();
    }

}
