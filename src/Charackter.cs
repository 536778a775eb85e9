/*
 * Runs one character on a grid road map: every frame it moves forward along its local up axis,
 * turns in 90-degree steps and can shoot, jump, teleport, be inflated by others and use boosters.
 * Update drives most of it. It casts sight rays that feed the reaction-delayed shoot and booster
 * actions, moves the body and snaps it to the lane, and calls PosChanged whenever the map cell
 * changes. PosChanged kills the character on an invalid cell, trims the path and asks
 * RotateToTarget for the next cell, which schedules RotateWithDelay and then Rotate. Rotate only
 * sets needAngle and isRotate; Update then turns the body until it reaches that angle. Paths to a
 * Target come from a MapGenerator coroutine that is limited by a 5-second watchdog and restarted
 * when the target changes cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(ScinItem)), RequireComponent(typeof(Animator)), RequireComponent(typeof(HoseController))]
public class Charackter : MonoBehaviour
{
    private Vector3 startPos;
    public Vector3 StartPos { get { return startPos; } set { startPos = value; } }
    private Quaternion startRotation;
    public Quaternion StartRotation { get { return startRotation; } set { startRotation = value; } }
    public string playerName = "Misha";
    public int level = 1;
    public charackterGameUIpanelScript nickPanel;
    [Space]
    [Range(0, 1)]
    public float MyLookDistance = 0.8f;
    [HideInInspector]
    public float lookDistance = 5;

    protected AudioSource audioSource;
    protected Animator anim;
    protected ScinItem scinItem;
    protected Collider2D coll;
    [SerializeField]
    public SpriteRenderer blowingSprite;
    public GunScript gun;

    [Space]
    public float moveSpeed;
    public float lerpSpeed;
    [Header("Скорость реакции, мс")]
    public Vector2 reactionSpeed;
    /// <summary>
    /// Turn speed that RotateToTarget hands to RotateWithDelay for automatic turns; Update uses it
    /// both as degrees per second and as a Lerp factor.
    /// </summary>
    public float selfRotationSpeed;
    [Header("Скорость анимации надувания")]
    public float animBlowing = 2;
    private int money;
    public int Money { get { return money; } }
    private int exp;
    public int Exp { get { return exp; } }
    /// <summary>
    /// GiveBarrel caps this at ammunitionSize, but the Ammunition setter writes it without any cap.
    /// </summary>
    private int ammunition;
    public int Ammunition { get { return ammunition; } set { ammunition = value; } }
    public int ammunitionSize = 3;
    /// <summary>
    /// Lets PosChanged skip the death on invalid or out-of-map cells.
    /// </summary>
    public bool immortal;

    public bool isPlayer;
    public bool IsPlayer { get { return isPlayer; } }

    private FollowCamScript followCam;

    /// <summary>
    /// Берем управление
    /// </summary>
    /// <param name="_followCam"></param>
    public void TakeControl(FollowCamScript _followCam)
    {
        // This only sets the flag and the camera target; the player skin is applied in Start, so
        // the call must come before Start for the player skin to appear.
        followCam = _followCam;
        followCam.Target = transform;
        isPlayer = true;
    }
    private void Awake()
    {
        audioSource = GetComponentInChildren<AudioSource>();
        anim = GetComponentInChildren<Animator>();
        scinItem = GetComponentInChildren<ScinItem>();
        coll = GetComponent<Collider2D>();

        // blowingSprite must be assigned, because it stays hidden until Blow shows it.
        blowingSprite.enabled = false;
    }
    public void Start()
    {
        if (isPlayer)
            scinItem.SetPlayerScin();

        // Each entry of GameManager.bonuses is cloned in order, so an index in myBoosters matches
        // the same index in bonuses. The roulette and UseBooster depend on that match. Without a
        // GameManager the list stays empty.
        if (GameManager.Instance != null)
            for (int i = 0; i < GameManager.Instance.bonuses.Count; i++)
            {
                AddBooster(GameManager.Instance.bonuses[i]);
            }
    }
    public void StartGame()
    {
        // Seeds the target angle with the current heading before any turn.
        needAngle = transform.rotation.eulerAngles.z;
        if (IsPlayer)
        {
            // The booster index saved under UsingBooster is consumed once and then reset to -1;
            // GiveBonus ignores negative indexes.
            GiveBonus(PlayerPrefs.GetInt("UsingBooster", -1));
            PlayerPrefs.SetInt("UsingBooster", -1);
        }
        else
        {
            // Only bots get a sight handler here; Update's forward ray does nothing while
            // sawEnemyAction is null.
            sawEnemyAction = OnBotWithAmmoSawEnemy;
        }

        if (!TutorialScript.instance.isTutorial)
        {
            nickPanel.charackter = this;
            nickPanel.parentCanvas = GameManager.Instance.canvas;
            nickPanel.Activate();
        }

    }
    public void StopGame()
    {
        anim.SetBool("Move", false);
        // Clears isCanMove, which stops both the forward Translate and the lane snapping in
        // Update.
        IsCanMove = false;
    }

    /// <summary>
    /// Использовать бочку
    /// </summary>
    public UnityEvent giveBarrelEvent;
    public void GiveBarrel()
    {
        // For example, with ammunitionSize 3 and 3 barrels already held, the barrel is refused and
        // no event fires.
        if (ammunition + 1 <= ammunitionSize)
        {
            ammunition++;
            if (giveBarrelEvent != null)
                giveBarrelEvent.Invoke();
        }
    }

    /// <summary>
    /// Взять бонус
    /// </summary>
    private bool isRoulet;
    /// <summary>
    /// Handle of the running roulette, kept so that a new roulette can stop the old one.
    /// </summary>
    private Coroutine rouletCoruetine;
    /// <summary>
    /// Arguments are the bonus index now shown and the seconds until the next step.
    /// </summary>
    public System.Action<int, float> rouletChangedEvent;
    public System.Action<int> rouletFinish;

    public UnityEvent rouletStarted;
    public UnityEvent bonusUsedEvent;

    public Animator shieldObj;
    private bool isShieldUse;

    public GameObject boxObj;
    private bool isStealthUse;

    public UnityEvent stealthUseEvent;

    public bool isTrapped;

    /// <summary>
    /// -1 means no bonus is held; any other value indexes both GameManager.bonuses and myBoosters.
    /// </summary>
    private int currentSelectedBonus = -1;

    /// <summary>
    /// Взять рандомный бонус
    /// </summary>
    public void GiveRandomBonus()
    {
        // A destroyed Unity object compares equal to null, so calls that arrive after destruction
        // stop here.
        if (this == null)
            return;
        // Random.Range with ints excludes the upper bound. The roulette advances the index before
        // its first report, so the first index shown is one past this start.
        currentSelectedBonus = Random.Range(0, GameManager.Instance.bonuses.Count);
        if (rouletCoruetine != null) { StopCoroutine(rouletCoruetine); }
        rouletCoruetine = StartCoroutine(RouletCoruetine());
        // While isRoulet is true, UseBooster refuses to act; the coroutine clears it when it
        // finishes.
        isRoulet = true;
    }
    /// <summary>
    /// Взять бонус по индексу
    /// </summary>
    /// <param name="index"></param>
    public void GiveBonus(int index)
    {
        Debug.Log("GIVE BOOSTER INDEX " + index);
        if (index < 0)
            return;
        currentSelectedBonus = index;
        // The player skips the roulette: the choice is reported at once with a step time of 1 and
        // then counted as finished. Bots only store the index.
        if (IsPlayer)
        {
            rouletChangedEvent(currentSelectedBonus, 1);
            rouletFinish(currentSelectedBonus);
            bonusUsedEvent.Invoke();
            GameManager.Instance.ChangeRouletSprite();
            GameManager.Instance.boosterButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Взять бонус по типу
    /// </summary>
    /// <param name="type"></param>
    public void GiveBonus(System.Type type)
    {
        // Matches only the exact runtime type, so subclasses don't match. If nothing matches, the
        // current selection is left unchanged.
        for (int i = 0; i < myBoosters.Count; i++)
        {
            if (myBoosters[i].GetType() == type)
            {
                GiveBonus(i);
                break;
            }
        }


    }

    public int CurrentSelectedBonus { get { return currentSelectedBonus; } }


    public IEnumerator RouletCoruetine()
    {
        // timeLine holds the total elapsed time; timer counts down to the next step.
        float timeLine = 0;
        float timer = 0;
        if (rouletStarted != null)
            rouletStarted.Invoke();
        while (timeLine < GameManager.Instance.rouletTime)
        {
            // The curve is sampled at normalized time, and its value is the pause before the next
            // step. For example, with rouletTime 3 at timeLine 1.5 it reads the curve at 0.5.
            float evaluate = GameManager.Instance.roulettCurve.Evaluate(1 / GameManager.Instance.rouletTime * timeLine);

            // On a step frame the timer is reset rather than decreased.
            if (timer <= 0)
            {
                timer = evaluate;
                if (++currentSelectedBonus >= GameManager.Instance.bonuses.Count)
                    currentSelectedBonus = 0;

                if (rouletChangedEvent != null)
                    rouletChangedEvent(currentSelectedBonus, timer);

            }
            else
                timer -= Time.deltaTime;


            timeLine += Time.deltaTime;
            yield return null;
        }
        // The index where the roulette stopped stays selected, so IsHaveBooster is true
        // afterwards.
        if (rouletFinish != null)
            rouletFinish(currentSelectedBonus);
        isRoulet = false;
    }

    public void AddBooster(BonusScript bonus)
    {
        // The clone is parented to this character. Its children are destroyed in reverse order so
        // the remaining child indexes stay valid, and Destroy only takes effect at the end of the
        // frame.
        BonusScript booster = Instantiate(bonus, transform);
        for (int i = booster.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(booster.transform.GetChild(i).gameObject);
        }
        booster.gameObject.SetActive(true);
        myBoosters.Add(booster);
    }

    public void UseBooster(bool getFromManager = false)
    {
        // Refused with no selection or during the roulette, and also while this character is being
        // blown or its gun is shooting.
        if (!IsHaveBooster || isRoulet)
            return;
        if (isBlowingBy || gun.IsShooting)
            return;
        if (getFromManager)
            currentSelectedBonus = GameManager.Instance.CurrentSelectedBonus;
        // The selection is cleared after Execute, so each pick runs only once.
        myBoosters[currentSelectedBonus].Execute(this);
        currentSelectedBonus = -1;
        if (bonusUsedEvent != null)
            bonusUsedEvent.Invoke();
    }

    /// <summary>
    /// Parameterless overload, so that Notice can pass UseBooster as a System.Action: a method with
    /// an optional parameter doesn't convert to Action.
    /// </summary>
    public void UseBooster()
    {
        UseBooster(false);
    }

    /// <summary>
    /// Unlike UseBooster(bool), this skips the roulette, blow and shooting checks. bonusUsedEvent
    /// fires even when no booster of that type exists.
    /// </summary>
    public void UseBooster(System.Type type)
    {
        for (int i = 0; i < myBoosters.Count; i++)
        {
            if (myBoosters[i].GetType() == type)
            {
                myBoosters[i].Execute(this);
                currentSelectedBonus = -1;
                break;
            }
        }
        if (bonusUsedEvent != null)
            bonusUsedEvent.Invoke();
    }

    public bool IsHaveBooster
    {
        get
        {
            return currentSelectedBonus > -1;
        }
    }

    public void Notice()
    {
        // The booster is used after the reaction delay, not at once.
        if (IsHaveBooster)
            ReactionBasedAction(UseBooster);
    }

    public bool IsShieldUse
    {
        get
        {
            return isShieldUse;
        }
        set
        {
            isShieldUse = value;
            // Switching the shield off doesn't deactivate the object here; it only fires the Close
            // trigger.
            if (IsShieldUse)
                shieldObj.gameObject.SetActive(true);
            else
                shieldObj.SetTrigger("Close");
        }
    }

    public bool IsStealthUse
    {
        get
        {
            return isStealthUse;
        }
        set
        {
            isStealthUse = value;
            // Update's sight rays ignore any character with stealth on.
            boxObj.SetActive(IsStealthUse);
            // Only bots hide their skin. When stealth ends, the skin comes back only if the bot is
            // alive. The event fires on every set, even when the value doesn't change.
            if (!isPlayer)
            {
                if (IsStealthUse)
                    scinItem.Hide();
                else if (!isDeath)
                    scinItem.Show();
            }
            stealthUseEvent.Invoke();
        }
    }

    public bool IsTrapped
    {
        get
        {
            return isTrapped;
        }
        set
        {
            // While trapped, IsCanMove reads false, but Rotate and the lane snapping in Update
            // check the raw isCanMove.
            isTrapped = value;
        }
    }

    [Header("Время в прыжке")]
    private float jumpTime = 0.5f;
    [Header("Курва скейла в прыжке")]
    public AnimationCurve jumpCurve;
    /// <summary>
    /// Uniform base scale taken from localScale.x when the jump starts.
    /// </summary>
    private float scale;

    [Header("Пыль от прыжка")]
    public ParticleSystem dustFromJump;

    [Header("Пыль от ходьбы")]
    public ParticleSystem moveDust;

    /// <summary>
    /// Filled in Start in the same order as GameManager.bonuses.
    /// </summary>
    private List<BonusScript> myBoosters = new List<BonusScript>();
    private bool isJump;
    private bool isTeleport;
    /// <summary>
    /// Cell count stored by StartTeleport and read by FinishTeleport.
    /// </summary>
    private int portalDistance;

    private bool isDeath;

    /// <summary>
    /// Index into the skin's blowingSprites array, i.e. the current inflation frame.
    /// </summary>
    private int blowingIter;
    /// <summary>
    /// The character blowing this one, or null. Both C# null and Unity's destroyed-null matter for
    /// it; see StopBlowing and Update.
    /// </summary>
    private Charackter blowingCharackter;

    private int killedCount;

    public UnityEvent killEvent;


    public ValdavexAudioClip explosionSound;
    public ValdavexAudioClip bubbleSound;
    public DissolveObject explosion;

    /// <summary>
    /// Сообщить, что убили кого-либо
    /// </summary>
    public void KillEvent()
    {
        // The victim calls this on the killer in Blow to credit the kill with the GameManager's
        // money and experience.
        killedCount++;
        money += GameManager.Instance.moneyForKill;
        exp += GameManager.Instance.expForKill;

        killEvent.Invoke();
    }
    public void KillSmbd()
    {
        gun.StopShooting();
    }
    /// <summary>
    /// Прыгнуть
    /// </summary>
    public void Jump(float time)
    {
        scale = transform.localScale.x;
        jumpTime = time;
        // The collider stays off for the whole jump, and EndJump turns it back on.
        coll.enabled = false;

        StartCoroutine(JumpCoruetine());
    }

    public IEnumerator JumpCoruetine()
    {
        isJump = true;
        float time = 0;
        while (time < jumpTime)
        {
            time += Time.deltaTime;
            // Scale is the base scale times the curve at normalized time. The sorting order
            // follows it: a scale of 1.3 gives order 13, so a jumping character draws above
            // others.
            transform.localScale = Vector3.one * scale * jumpCurve.Evaluate(time / jumpTime);
            scinItem.ChangeOrder((int)(transform.localScale.y * 10));
            yield return null;
        }
        scinItem.ChangeOrder(0);
        EndJump();
    }

    public void EndJump()
    {
        isJump = false;
        dustFromJump.Play();
        coll.enabled = true;
        // Landing where the field check returns true starts the same death countdown that leaving
        // the ElectricField trigger starts.
        if (!isDeath && coll.enabled && EnergoFieldScript.instance.CheckPositionInField(transform.position))
        {
            stayInDangerousField = true;
            deathCountdown = StartCoroutine(DeathCountdown());
        }

        // Forcing lastPos to (-1,-1) makes the landing cell count as new, so it is checked for
        // death even if it is the cell the jump started from. Because IsReadyToTargeted is still
        // false during that call, no turn is chosen on landing.
        PosChanged(true);
    }

    public bool IsJump
    {
        get
        {
            return isJump;
        }
    }


    public bool IsTeleport
    {
        get
        {
            return isTeleport;
        }
    }
    public bool IsCanTouch
    {
        get
        {
            // False while the script is disabled, mid-jump or mid-teleport.
            return enabled && !IsJump && !IsTeleport;
        }
    }
    public void StartTeleport(int _portalDistance)
    {
        isTeleport = true;
        portalDistance = _portalDistance;
        // The Teleport trigger starts the animation; portalDistance is kept until FinishTeleport.
        anim.SetTrigger("Teleport");

    }

    public void FinishTeleport()
    {
        isTeleport = false;
        // Moves forward by the number of cells from GetForwardDistance times the road tile width.
        // For example, 3 cells with a width of 1.28 move 3.84 units.
        transform.position += transform.up * MapGenerator.Instance.GetForwardDistance(currentPosInMap, moveDirVector, portalDistance) * MapGenerator.Instance.RoadRend.bounds.size.x;

        // The walker goes on as if it had stepped into the landing cell from the one behind it.
        Vector2Int landing = MapGenerator.Instance.WorldToMapPos(transform.position);
        if (landing != lastPos)
            lastPos = MapGenerator.Instance.WorldToMapPos(transform.position - transform.up * MapGenerator.Instance.RoadRend.bounds.size.x);
        PosChanged(landing, false);
    }
    public bool isCanMove = true;
    public bool IsCanMove { get { return isCanMove && !IsTrapped; } set { isCanMove = value; } }

    public void StopBlowing()
    {
        // The (object) cast tests the plain C# reference, so this still runs when the blower was
        // destroyed and Unity's == already reports null. Dead victims aren't restored.
        if ((object)blowingCharackter != null && !isDeath)
        {
            blowingIter = 0;
            blowingCharackter = null;
            scinItem.Show();
            coll.enabled = true;
            blowingSprite.enabled = false;
            IsCanMove = true;
        }
    }

    public bool IsDeath
    {
        get
        {
            return isDeath;
        }
    }
    public bool isBlowingBy
    {
        get
        {
            // Uses Unity's equality, so a destroyed blower counts as no blower.
            return blowingCharackter != null;
        }
    }

    public int KilledCount
    {
        get
        {
            return killedCount;
        }
    }
    /// <summary>
    /// The first call captures the attacker, freezes this character, swaps the skin for the
    /// inflation sprite, drops the collider and stops its own gun. Later calls only advance frames,
    /// whoever makes them.
    /// </summary>
    public void Blow(Charackter combatant)
    {
        if (isDeath)
            return;
        if (blowingCharackter == null)
        {
            blowingCharackter = combatant;
            IsCanMove = false;
            blowingIter = 0;
            blowingSprite.enabled = true;
            coll.enabled = false;
            scinItem.Hide();
            gun.StopShooting();
        }
        else
        {
            // With the script disabled, further blows are ignored.
            if (!enabled)
                return;
            // For example, with 4 blowing sprites the first call shows frame 0 and calls two to
            // four show frames 1 to 3. The fifth call credits the blower, kills this character and
            // stops the blower's gun.
            if (blowingIter + 1 < scinItem.ScinSet.blowingSprites.Length)
                blowingIter++;
            else
            {
                blowingCharackter.KillEvent();
                Kill(blowingCharackter);
                blowingCharackter.KillSmbd();
                blowingCharackter = null;
            }
        }
        // Runs on every path; after the kill the last frame stays shown.
        blowingSprite.sprite = scinItem.ScinSet.blowingSprites[blowingIter];
    }

    public void Kill(Charackter killer)
    {
        // Kill runs once; later calls return here.
        if (isDeath)
            return;
        isDeath = true;
        if (blowingCharackter != null)
            blowingCharackter.gun.StopShooting();
        // A character killed by someone gets bubble sounds and the Death animation, and the object
        // is kept. A null killer means a death from the map or the field: the explosion is
        // detached so it outlives the object, and the object is destroyed.
        if (killer != null)
        {
            GameManager.Instance.PlaySound(bubbleSound, this);
            GameManager.Instance.PlaySound(bubbleSound, killer);
            anim.SetTrigger("Death");
        }
        else
        {
            GameManager.Instance.PlaySound(explosionSound, this);
            explosion.transform.parent = null;
            explosion.gameObject.SetActive(true);
            // Destroy is deferred to the end of the frame, so the collider and deathEvent lines
            // below still run.
            Destroy(gameObject);
        }
        coll.enabled = false;
        if (deathEvent != null)
            deathEvent.Invoke(this, killer);
    }

    public void DestroyCharackter()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Arguments are the victim and the killer; the killer is null for deaths from the map or the
    /// death zone.
    /// </summary>
    public System.Action<Charackter, Charackter> deathEvent;
    private bool isRotate;
    public bool IsRotate { get { return isRotate; } }
    /// <summary>
    /// Target heading in degrees. It builds up through repeated turns and can go past 360;
    /// MoveTowardsAngle and DeltaAngle handle the wrap.
    /// </summary>
    private float needAngle;
    public float NeedAngle { get { return needAngle; } }
    private float curRotationSpeed;

    public UnityEvent dumpedEvent;
    private Vector2Int currentPosInMap;
    public enum MoveDirection
    {
        horizontal,
        vertical,
    }


    /// <summary>
    /// Passed to MapToRightPos for lane snapping. It is set from the heading when not turning and
    /// flipped by each Rotate.
    /// </summary>
    private MoveDirection currentMoveDir;

    protected delegate void UpdateCharackter();
    /// <summary>
    /// Extra per-frame hook run at the end of Update; nothing in this class assigns it.
    /// </summary>
    protected UpdateCharackter updateFunction;

    public Vector2Int PointAfterRotate(Vector2Int pos, float angle)
    {
        // For example, facing up (0,1) with angle -90 the rotated direction is (1,0), so cell
        // (4,7) gives (5,7). Convert.ToInt32 rounds float error like 0.9999999 to 1.
        Vector3 newDir = (Quaternion.AngleAxis(angle, Vector3.forward) * transform.up).normalized;
        Vector2Int point = new Vector2Int(System.Convert.ToInt32(newDir.x), System.Convert.ToInt32(newDir.y));

        return pos + point;
    }
    public Vector2Int PointAfterRotate(float angle)
    {
        return PointAfterRotate(currentPosInMap, angle);
    }


    public void Rotate(float angle, float rotateSpeed, bool dump = false, bool auto = false)
    {
        if (this == null)
            return;
        if (transform == null)
            return;

        if (isPlayer)
        {
            // The player's turn is checked against the cell a little ahead of the body and is
            // dropped if the turned cell isn't a neighbor of it. A pending automatic turn is
            // cancelled, and a turn already in progress rejects the new one.
            float sz = MapGenerator.Instance.RoadRend.bounds.size.x / moveSpeed;
            Vector2Int posInMap = MapGenerator.Instance.WorldToMapPos(transform.position + transform.up * sz * 0.5f);
            List<Vector2Int> neighbors = MapGenerator.Instance.FindNeighbors(posInMap);
            if (!neighbors.Contains(PointAfterRotate(posInMap, angle)))
                return;
            if (rotateWithDelayCoroutine != null)
                StopCoroutine(rotateWithDelayCoroutine);
            if (isRotate)
                return;
        }

        // A trap holds the walker in place but leaves it the turn it is due.
        if (!isCanMove)
            return;
        if (dump && dumpedEvent != null)
            dumpedEvent.Invoke();
        curRotationSpeed = rotateSpeed;
        if (gun.IsShooting)
            gun.StopShooting();
        // Bots can stack turns: a second -90 during a turn adds to the target, while a fresh turn
        // starts from the current heading. For example, heading 90 with angle -90 gives needAngle
        // 0.
        if (!isRotate)
            needAngle = transform.rotation.eulerAngles.z + angle;
        else
            needAngle += angle;
        currentMoveDir = currentMoveDir == MoveDirection.horizontal ? MoveDirection.vertical : MoveDirection.horizontal;
        isRotate = true;
    }
    public bool IsCanShoot
    {
        get
        {
            // Shooting is allowed mid-turn once less than 30 degrees remain, for example 20
            // degrees left.
            return !isDeath && (!isRotate || Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.z, needAngle)) < 30) && !gun.IsShooting && ammunition > 0;
        }
    }

    private bool isReactionBaseActionStart;
    public void ReactionBasedAction(System.Action action)
    {
        // Only one delayed action can be pending; requests made while it waits are dropped.
        if (!isDeath && !isReactionBaseActionStart)
        {
            isReactionBaseActionStart = true;
            StartCoroutine(ReactionWaitCoruetine(action));
        }
    }


    private IEnumerator ReactionWaitCoruetine(System.Action action)
    {
        yield return new WaitForSeconds(Random.Range(reactionSpeed.x, Mathf.Lerp(reactionSpeed.x, reactionSpeed.y, GameManager.Instance.IIPower)) / 1000);
        isReactionBaseActionStart = false;
        // Skipped if the character died during the wait.
        if (!isDeath)
            action();
    }

    public UnityEvent shootEvent;
    public void Shoot()
    {
        if (!IsCanShoot)
            return;
        if (ammunition > 0)
        {
            // The shot uses one barrel; IsCanShoot has already refused an empty gun.
            gun.PushTheTrigger(this);
            ammunition--;
            if (shootEvent != null)
                shootEvent.Invoke();
        }
    }
    private bool stayInDangerousField;
    private ActiveBonusUIScript deathBonusUI;
    private Coroutine deathCountdown;


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "ElectricField")
        {
            // Entering the ElectricField cancels a running countdown and removes the player's
            // debuff icon.
            stayInDangerousField = false;

            if (deathCountdown != null)
            {
                StopCoroutine(deathCountdown);
                if (IsPlayer && deathBonusUI != null)
                    GameManager.Instance.RemoveActiveBonus(deathBonusUI);
                deathCountdown = null;
            }

        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        // Ignored when dead or when the collider is off, as during a blow or a jump.
        if (isDeath || !coll.enabled)
            return;
        if (collision.tag == "ElectricField")
        {
            stayInDangerousField = true;
            deathCountdown = StartCoroutine(DeathCountdown());
        }
    }

    public IEnumerator DeathCountdown()
    {
        deathBonusUI = null;
        if (IsPlayer)
        {
            deathBonusUI = GameManager.Instance.AddActiveUIBonus();

            deathBonusUI.icon.sprite = GameManager.Instance.killZoneSprite;
            deathBonusUI.progressBarFilled.sprite = GameManager.Instance.debuffProgressSprite;
        }
        float timer = GameManager.Instance.liveTimeInDeathZone;
        while (timer > 0)
        {
            timer -= Time.deltaTime;

            if (IsPlayer)
                deathBonusUI.progressBarFilled.fillAmount = timer / GameManager.Instance.liveTimeInDeathZone;

            yield return null;

        }

        if (IsPlayer)
            GameManager.Instance.RemoveActiveBonus(deathBonusUI);

        // A null killer makes the character explode and be destroyed.
        Kill(null);
    }







    public System.Action<Charackter> sawEnemyAction;

    /// <summary>
    /// Заметил врага
    /// </summary>
    /// <param name="enemy"></param>
    public void OnBotWithAmmoSawEnemy(Charackter enemy)
    {
        // A bot with ammo shoots after its reaction delay; without ammo it tries a held booster.
        if (ammunition > 0)
            ReactionBasedAction(Shoot);
        else
            Notice();
    }
    private void Update()
    {
        if (isDeath)
            return;
        // A blower destroyed mid-blow (it compares equal to null) lets its victim go.
        if ((object)blowingCharackter != null && blowingCharackter == null)
            StopBlowing();
        if (target != null)
            Debug.DrawLine(transform.position, target.position, Color.cyan);
        if (path.Count > 1)
        {
            for (int i = 1; i < path.Count; i++)
            {
                Debug.DrawLine(MapGenerator.Instance.PosToWorld(path[i - 1], transform.position.z),
                    MapGenerator.Instance.PosToWorld(path[i], transform.position.z),
                    Color.yellow);
            }
        }
        if (!isRotate && sawEnemyAction != null)
        {
            // The forward ray runs only while not turning. Every visible, non-stealthed hit calls
            // the handler, so it can fire several times a frame; ReactionBasedAction lets only the
            // first one through.
            RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, transform.rotation * Vector3.up, lookDistance, LayerMask.GetMask("Char"));
            for (int i = 0; i < hit.Length; i++)
            {
                Charackter c = hit[i].transform.GetComponent<Charackter>();
                if (hit[i].transform != transform && !c.IsStealthUse)
                {
                    sawEnemyAction(c);
                }

            }
        }

        if (!IsPlayer)
        {
            // Bots also look backwards, and anything seen behind makes them try a booster.
            RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, transform.rotation * Vector3.down, lookDistance, LayerMask.GetMask("Char"));
            for (int i = 0; i < hit.Length; i++)
                if (hit[i].transform != transform && !hit[i].transform.GetComponent<Charackter>().IsStealthUse)
                {
                    Notice();
                }
        }
        // While this character's hose is blowing it doesn't move, and its animation is sped up.
        // Otherwise it moves moveSpeed units per second along its local up axis unless it is
        // stopped or shooting.
        if (gun.hose.IsBlowing)
            anim.speed = animBlowing;
        else
        {
            if (IsCanMove && !gun.IsShooting)
            {
                transform.Translate(Vector3.up * moveSpeed * Time.deltaTime);
                anim.SetBool("Move", true);

                if (moveDust != null && !moveDust.isPlaying)
                    moveDust.Play();
            }
            else
            {
                anim.SetBool("Move", false);

                if (moveDust != null && !moveDust.isPaused)
                    moveDust.Pause();
            }
            anim.speed = 1;
        }
        anim.SetBool("Blowing", gun.hose.IsBlowing);
        var angle = BaseHelpScript.WrapAngle(transform.rotation.eulerAngles.z);

        if (MapGenerator.Instance != null)
        {
            bool currentPosIsOutOfMap;
            // The map cell is recomputed every frame, and PosChanged runs only when it differs
            // from lastPos.
            currentPosInMap = MapGenerator.Instance.WorldToMapPos(transform.position, true, out currentPosIsOutOfMap);
            if (lastPos != currentPosInMap)
            {
                PosChanged(currentPosInMap, currentPosIsOutOfMap);
            }
            // The lane snapping checks the raw isCanMove, so a trapped character is still pulled
            // to its lane.
            if (isCanMove)
                transform.position = Vector3.Lerp(transform.position, MapGenerator.Instance.MapToRightPos(currentPosInMap, transform.position, currentMoveDir), Time.deltaTime * lerpSpeed);
        }
        if (!isRotate)
        {
            // When not turning, a heading of plus or minus 90 degrees counts as horizontal and
            // anything else as vertical.
            currentMoveDir = Mathf.Approximately(Mathf.Abs(angle), 90f) ? MoveDirection.horizontal : MoveDirection.vertical;
        }
        else if (!isBlowingBy && !gun.hose.IsBlowing)
        {
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, Mathf.MoveTowardsAngle(transform.rotation.eulerAngles.z, needAngle, Time.deltaTime * curRotationSpeed));
            if (Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.z, needAngle)) > 1)
            {
                // Quaternion.Lerp clamps its factor to 1, so when Time.deltaTime *
                // curRotationSpeed reaches 1 (for example speed 60 at 60 fps) this lands on
                // needAngle. Within 1 degree the heading is snapped and the turn ends.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, needAngle), Time.deltaTime * curRotationSpeed);
            }
            else
            {
                isRotate = false;
                transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, needAngle);
            }
        }
        if (updateFunction != null)
            updateFunction();
    }

    #region PATHFINDER
    /// <summary>
    /// The step between the last two cells, used by FinishTeleport.
    /// </summary>
    private Vector2Int moveDirVector = Vector2Int.zero;
    public Vector2Int CurrentPos { get { return currentPosInMap; } }
    /// <summary>
    /// (-1,-1) marks that no cell has been recorded yet; IsReadyToTargeted reads it.
    /// </summary>
    private Vector2Int lastPos = Vector2Int.one * -1;
    private Vector2Int moveDir = Vector2Int.zero;
    public void PosChanged(Vector2Int currentPos, bool currentPosOutOfMap)
    {

        if (currentPos == lastPos)
            return;
        // Unless immortal or mid-jump, a cell that is false in the map grid or out of the map
        // kills with a null killer, which destroys the character.
        if (!immortal && !isJump)
            if ((!MapGenerator.Instance.map[currentPos.x, currentPos.y]) || currentPosOutOfMap)
            {
                Kill(null);
                return;
            }
        int i = path.IndexOf(currentPos);
        // Drops the path steps already passed, so the current cell becomes path[0]. For example,
        // [a,b,c,d] reached at c becomes [c,d].
        if (i > -1)
            path = path.GetRange(i, path.Count - i);
        RotateToTarget(currentPos);


        moveDirVector = currentPos - lastPos;
        lastPos = currentPos;
        // Characters targeting this one listen here and recompute their paths.
        if (posChangedEvents != null)
            posChangedEvents.Invoke();
    }

    public void PosChanged(bool force)
    {
        // force resets lastPos so the current cell is treated as new; see EndJump.
        if (force)
            lastPos = Vector2Int.one * -1;
        bool currentPosIsOutOfMap;
        currentPosInMap = MapGenerator.Instance.WorldToMapPos(transform.position, true, out currentPosIsOutOfMap);
        PosChanged(currentPosInMap, currentPosIsOutOfMap);
    }
    public bool IsReadyToTargeted
    {
        get
        {
            return lastPos != Vector2Int.one * -1;
        }
    }
    public System.Action<List<Vector2Int>> rotateToTargetAction;
    public void RotateToTarget(Vector2Int currentPos)
    {
        if (IsReadyToTargeted)
        {
            // Neighbor cells of the current cell, minus the one just left, so a reversal is never
            // chosen.
            List<Vector2Int> neighbors = MapGenerator.Instance.FindNeighbors(currentPos, true);
            neighbors.Remove(lastPos);
            if (isPlayer)
            {
                if (isDeath)
                    return;
                if (rotateToTargetAction != null)
                    rotateToTargetAction(neighbors);
                // If the straight-ahead cell is open, the player gets no automatic turn. For
                // example, coming from (3,4) to (3,5), the player keeps going when (3,6) is a
                // neighbor, and auto-turns only where that cell is missing.
                if (neighbors.Contains(currentPos - lastPos + currentPos))
                    neighbors.Clear();
            }
            if (neighbors.Count > 0)
            {
                // Bots pick a random open neighbor, or path[1] when the path goes through a
                // neighbor; otherwise the path is recalculated and the random pick stands.
                Vector2Int rotateToPos = neighbors[Random.Range(0, neighbors.Count)];

                if (path.Count > 1)
                {
                    if (neighbors.Contains(path[1]))
                    {
                        rotateToPos = path[1];
                    }
                    else
                        CalculatePath(target, targetPos);
                }

                moveToPos = rotateToPos;
                Vector3 rotatePos = MapGenerator.Instance.PosToWorld(rotateToPos);
                Vector3 vectorToTarget = rotatePos - transform.position;
                vectorToTarget.z = 0;
                // A choice within 20 degrees of the heading, i.e. straight ahead, needs no turn.
                // Otherwise a delayed 90-degree turn goes toward the side the cell is on: -90 when
                // it isn't to the left.
                if (Vector3.Angle(transform.up, vectorToTarget) > 20)
                {
                    if (rotateWithDelayCoroutine != null)
                    {
                        StopCoroutine(rotateWithDelayCoroutine);
                        rotateWithDelayCoroutine = null;
                    }
                    if (!BaseHelpScript.IsVectorLeft(transform.position, transform.up + transform.position, rotatePos))
                        rotateWithDelayCoroutine = StartCoroutine(RotateWithDelay(-90, selfRotationSpeed));
                    else
                        rotateWithDelayCoroutine = StartCoroutine(RotateWithDelay(90, selfRotationSpeed));
                }
            }
        }
    }
    [HideInInspector]
    public UnityEngine.Events.UnityEvent posChangedEvents;

    private Vector2Int moveToPos;
    private UnityAction targetChangedPosAction;
    Transform target;
    public Transform Target
    {
        get
        {
            return target;
        }
        set
        {
            // Unsubscribes from the old target's cell changes before switching.
            if (target != null && target.GetComponent<Charackter>() != null && targetChangedPosAction != null)
            {
                target.GetComponent<Charackter>().posChangedEvents.RemoveListener(targetChangedPosAction);
                targetChangedPosAction = null;
            }
            target = value;
            if (value != null)
            {
                Vector2Int targetPosInMap = MapGenerator.Instance.WorldToMapPos(value.position);
                // Only a target standing on a filled cell gets a path and a subscription.
                // Otherwise the target is stored with no path.
                if (MapGenerator.Instance.FilledPoints.Contains(targetPosInMap))
                {
                    path.Clear();
                    CalculatePath(target, targetPosInMap);
                    Charackter chr = target.GetComponent<Charackter>();
                    if (chr != null)
                    {
                        targetChangedPosAction = () =>
                        {
                            TargetPosChanged();
                        };
                        chr.posChangedEvents.AddListener(targetChangedPosAction);
                    }
                }
            }
        }
    }

    public void TargetPosChanged()
    {
        CalculatePath(target, MapGenerator.Instance.WorldToMapPos(target.position));
    }
    private bool findingPath;

    public void CalculatePath(Transform newTarget, Vector2Int newTargetPos)
    {
        // While a search is running, new requests are ignored, including their target cell.
        if (findingPath)
            return;
        targetPos = newTargetPos;
        if (newTarget == target && path.Count > 0)
        {
            List<Vector2Int> pathEndNeighbors = MapGenerator.Instance.FindNeighbors(path[path.Count - 1]);
            // For a one-cell move of the same target, the cell is appended instead of searching
            // again. For example, a path ending at (5,5) with the target moving to (5,6).
            if (pathEndNeighbors.Contains(newTargetPos))
            {
                path.Add(newTargetPos);
                return;
            }
        }
        path.Clear();

        // While the search runs the path is empty, so bots wander randomly. lastPos is passed
        // along with the start and end cells.
        findingPathCoroutine = StartCoroutine(MapGenerator.Instance.FindPathCoruetine(currentPosInMap, targetPos, lastPos, TargetPathFounded));
        breakPathFinding = StartCoroutine(BreakPathFinding(5));
        findingPath = true;
    }

    private Coroutine breakPathFinding;
    private Coroutine findingPathCoroutine;
    public IEnumerator BreakPathFinding(float time)
    {
        // If no result comes within time seconds, the search is stopped and an empty path
        // delivered, which clears findingPath.
        yield return new WaitForSeconds(time);
        if (findingPathCoroutine != null)
            StopCoroutine(findingPathCoroutine);
        TargetPathFounded(new List<Vector2Int>());
    }
    public bool FindingPath { get { return findingPath; } }

    private void TargetPathFounded(List<Vector2Int> foundedPath)
    {
        findingPath = false;
        findingPathCoroutine = null;
        // Called by the search or the watchdog; the result replaces the path.
        if (breakPathFinding != null)
            StopCoroutine(breakPathFinding);
        path = foundedPath;
    }
    List<Vector2Int> path = new List<Vector2Int>();

    Vector2Int targetPos = Vector2Int.zero;
    private Coroutine rotateWithDelayCoroutine;
    #endregion

    private IEnumerator RotateWithDelay(float angle, float rotationSpeed)
    {
        // Time in seconds to cross one tile. For example, width 1 at moveSpeed 2 gives 0.5, so a
        // bot waits 0.1 to 0.125 s and the player waits 0.625 s.
        float cellSize = MapGenerator.Instance.RoadRend.bounds.size.x / moveSpeed;

        float waitTime = 0;
        if (!isPlayer)
        {
            waitTime = UnityEngine.Random.Range(cellSize * 0.2f, cellSize / moveSpeed / 2);
        }
        else
        {
            waitTime = cellSize / moveSpeed * 2.5f;
        }

        yield return new WaitForSeconds(Mathf.Clamp(waitTime, 0, waitTime));
        // The player's turn goes through Rotate's neighbor check again once the delay ends.
        Rotate(angle, rotationSpeed, false, isPlayer);
        rotateWithDelayCoroutine = null;
    }

    public void SetMoveDir(MoveDirection dir)
    {
        currentMoveDir = dir;
    }
}
