/*
 * A one-shot trap. It arms itself preStartWait seconds after Awake and catches the first character
 * that enters its 2D trigger by starting the Action animation. Trap then holds that character for
 * activatedTime seconds. After that, Disactivate releases the character and triggers the Remove
 * animation, and DestroyTrap deletes the object.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TrapScript : MonoBehaviour {

    bool isCanTrap;

    Charackter trappedCharackter;
    Animator anim;
    public ValdavexAudioClip closeSound;

    public Sprite debuffSprite;

    [Header("Сколько не активен, с")]
    public float preStartWait = 1;

    [Header("Сколько активен, с")]
    public float activatedTime = 1;

    void Awake() {
        Invoke(nameof(Activate), preStartWait);
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Works after preStart seconds.
    /// Invokes from Unity Events
    /// </summary>
    public void Activate() {
        isCanTrap = true;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (!isCanTrap)
            return;
        // Only the first character is taken. Later entries are ignored while one is being caught.
        if (trappedCharackter == null) {
            var charackter = other.GetComponent<Charackter>();
            if (charackter != null) {
                trappedCharackter = charackter;
                anim.SetTrigger("Action");
            }
        }

    }

    /// <summary>
    /// Invokes from animation event
    /// </summary>
    public void Trap() {
        // The character may be destroyed before this point. In that case the trap only plays its
        // close sound and disarms.
        if (trappedCharackter == null) {
            GameManager.Instance.PlaySound(closeSound, trappedCharackter);
            Disactivate();
            return;
        }
        trappedCharackter.IsTrapped = true;
        // The trap is disarmed so that no second character is caught while this one is held.
        isCanTrap = false;
        StartCoroutine(TrapWorking());
    }

    IEnumerator TrapWorking() {
        ActiveBonusUIScript activeBonusUI = null;
        float timer = activatedTime;
        if (trappedCharackter.IsPlayer) {
            activeBonusUI = GameManager.Instance.AddActiveUIBonus();
            activeBonusUI.icon.sprite = debuffSprite;
            activeBonusUI.progressBarFilled.sprite = GameManager.Instance.debuffProgressSprite;
        }
        while (timer > 0) {
            timer -= Time.deltaTime;
            if (trappedCharackter != null && trappedCharackter.IsPlayer)
                activeBonusUI.progressBarFilled.fillAmount = timer / activatedTime;
            yield return null;
        }

        if (activeBonusUI != null)
            GameManager.Instance.RemoveActiveBonus(activeBonusUI);

        Disactivate();
    }

    public void Disactivate() {
        // Disarms the trap, frees any held character and starts the Remove animation.
        isCanTrap = false;
        if (trappedCharackter != null)
            trappedCharackter.IsTrapped = false;
        anim.SetTrigger("Remove");

    }

    /// <summary>
    /// Invokes from animation event
    /// </summary>
    public void DestroyTrap() {
        Destroy(gameObject);
    }
}
