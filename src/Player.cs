/*
 * Drives the player avatar by reading Rewired input for player 0 each frame to start roll,
 * jump-back, sword or dash actions, to interact and to pause, then turning stick input in
 * FixedUpdate into camera-relative CharacterController movement with gravity and a decaying boost.
 * Awake collects listener interfaces from the serialized behaviourObjects, equips the run weapon
 * and notifies weapon-swap listeners. Later swaps, dealt damage, interaction range and pausing are
 * fanned out to those same collections. isControllable, isAttacking and isDefending gate input,
 * and the push, warp, walk, hit and pushback coroutines clear control and restore it when they
 * end.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using RootMotion.FinalIK;
using Rewired;

[RequireComponent(typeof(Stats))]
public class Player : AppBase, IDamageable, IDamageCallback
{
    [SerializeField]
    private Player_CharacterVisualisation characterVisualizer;
    public Player_CharacterVisualisation CharacterVisualizer => characterVisualizer;
    /// <summary>
    /// These forward to the visualiser, whose getters load the skin on first access while their
    /// cached reference is null.
    /// </summary>
    public Animator Animator => CharacterVisualizer.Animator;
    public SkinnedMeshRenderer SkinnedMeshRenderer => CharacterVisualizer.SkinnedMeshRenderer;
    public FullBodyBipedIK FullBodyIK => CharacterVisualizer.FullBodyIK;

    [SerializeField]
    private DamageVolume playerDamageVolume;
    private CharacterController characterController;
    public CharacterController GetCharacterController() => characterController;

    /// <summary>
    /// While false, Update and FixedUpdate return at once, so neither input nor movement is
    /// applied.
    /// </summary>
    private bool isControllable = true;
    /// <summary>
    /// One cached instance serves every room warp, so each room warp holds control off for 3
    /// seconds.
    /// </summary>
    private WaitForSeconds roomWarpWaitTime = new WaitForSeconds(3f);
    private Vector3 movementVector;
    /// <summary>
    /// Latest camera-relative move direction written by HandleMovement; it is the direction handed
    /// to roll and attack actions and to Charge, and AttemptAutoAim may overwrite it with the
    /// direction to an enemy.
    /// </summary>
    private Vector3 lastInput;
    /// <summary>
    /// Set once in Awake and applied every physics step without accumulating, so the fall speed
    /// stays constant.
    /// </summary>
    private Vector3 gravity;
    /// <summary>
    /// Grown by Charge and shrunk by a quarter each physics step in HandleMovement.
    /// </summary>
    private Vector3 boostVector;

    [SerializeField]
    private NavMeshAgent navigationBox;
    private Animation swordAnimation;
    public Animation SwordAnimation => swordAnimation;
    private bool isAttacking;
    public bool IsAttacking => isAttacking;
    private bool isDefending;
    public bool IsDefending => isDefending;
    /// <summary>
    /// Static, so one value is shared by every Player; Awake sets it true, OnDeath sets it false,
    /// and while false no actions start and FixedUpdate does nothing.
    /// </summary>
    public static bool isAlive;
    // Values
    private const float movementEaseSpeed = 14f;
    /// <summary>
    /// Seconds of standing still; once past randomIdleTime a Bored animation plays and a new
    /// threshold is drawn.
    /// </summary>
    private float idleTime;
    private float randomIdleTime = 25f;

    // Attack Interfaces
    private IPlayerActivation[] playerInterfaces;
    private IPlayerPause[] pauseInterfaces;
    private IDamageCallback[] damageCallBackInterfaces;
    private IPlayerInteraction[] playerInteractionInterfaces;
    /// <summary>
    /// A list rather than an array so Awake can append the progression module to the found
    /// listeners.
    /// </summary>
    private List<IPlayerWeaponSwap> playerWeaponSwapInterfaces;
    /// <summary>
    /// Interactables in range, in arrival order; while any are present, a fresh Attack press
    /// interacts with the first one instead of attacking.
    /// </summary>
    private List<IInteractable> interactables = new List<IInteractable>();
  
    // Attacks
    private PlayerActionBase defendAction;
    /// <summary>
    /// defendAction and attackAction hold whichever action Update chose most recently.
    /// </summary>
    private PlayerActionBase attackAction;
    [SerializeField]
    private PlayerActionBase rollAction;
    [SerializeField]
    private PlayerActionBase jumpBackAction;
    [SerializeField]
    private PlayerActionBase swordDashAction;
    [SerializeField]
    private PlayerActionBase swordAttackAction;
    /// <summary>
    /// Update reads this each time an attack starts while not defending, so assigning it changes
    /// the normal attack.
    /// </summary>
    public PlayerActionBase SwordAttackAction { get => swordAttackAction; set => swordAttackAction = value; }

    // Weapon
    [SerializeField]
    private Weapon_Data weaponData;
    public Weapon_Data WeaponData => weaponData;
    /// <summary>
    /// When false, Awake equips nothing and Update ignores all input, including the pause button.
    /// </summary>
    [SerializeField]
    private bool useCombat = true;
    [SerializeField]
    private GameObject weaponSlot;
    /// <summary>
    /// The weapon instance parented under weaponSlot; created in Awake and replaced by the
    /// picked-up object in SwapWeapon.
    /// </summary>
    private GameObject weapon;
    /// <summary>
    /// Scale of weaponSlot's parent captured in Awake; ResetWeaponScale multiplies this baseline,
    /// so repeated calls do not compound.
    /// </summary>
    private Vector3 swordStartScale;
    private Rewired.Player playerInput;

    // Weapon value
    private Vector3 betweenAxis;
    private bool isChargingAttack;
    /// <summary>
    /// Heading the body turns toward; only inputs longer than 0.05 replace it, so the player keeps
    /// its last facing when the stick is released.
    /// </summary>
    private Vector3 lastRotationDirection;
    /// <summary>
    /// Eased toward the player's position plus the input direction while the player is free to
    /// move.
    /// </summary>
    [SerializeField]
    private Transform viewPoint;

    private PlayerStats stats;
    public PlayerStats Stats => stats;
    private Inventory inventory;
    public Inventory Inventory => inventory;

    [SerializeField]
    private Light playerLight;
    public Light PlayerLight => playerLight;

    /// <summary>
    /// Each entry is queried with GetComponent, so the match found is the first component of that
    /// type on the entry's GameObject, not necessarily the entry itself; null entries are skipped.
    /// </summary>
    [SerializeField] Behaviour[] behaviourObjects;

    /// <summary>
    /// Unity runs Awake before OnEnable, so playerInterfaces is filled here; each activation
    /// listener hears true on enable and false on disable.
    /// </summary>
    private void OnEnable()
    {
        for (int i = 0; i < playerInterfaces.Length; i++)
        {
            playerInterfaces[i].OnSetActive(true);
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < playerInterfaces.Length; i++)
        {
            playerInterfaces[i].OnSetActive(false);
        }
    }

    /// <summary>
    /// Results keep the serialized order, one per non-null entry that has a match; two entries on
    /// the same GameObject yield the same component twice.
    /// </summary>
    private T[] GetComponentsInBehaviours<T>()
    {
        List<T> foundInterfaces = new List<T>();
        for (int i = 0; i < behaviourObjects.Length; i++)
        {
            if (behaviourObjects[i] == null) { continue; }
            T ourInterface = behaviourObjects[i].GetComponent<T>();
            if (ourInterface != null)
            {
                foundInterfaces.Add(ourInterface);
            }
        }
        return foundInterfaces.ToArray();
    }

    /// <summary>
    /// Expects a weapon to be held already: the old one moves under the interactable's slot, the
    /// new one under weaponSlot.
    /// </summary>
    public void SwapWeapon(GameObject _newWeapon, GameObject _interactableSlot)
    {
        weapon.transform.SetParent(_interactableSlot.transform);
        _newWeapon.transform.SetParent(weaponSlot.transform);

        weapon = _newWeapon.gameObject;
        weaponData = weapon.GetComponent<Weapon>().Data;
        // The data prefab root's position, rotation and scale become the new weapon's local pose
        // inside the slot.
        _newWeapon.transform.localPosition = weaponData.WeaponPrefab.transform.position;
        _newWeapon.transform.localRotation = weaponData.WeaponPrefab.transform.rotation;
        _newWeapon.transform.localScale = weaponData.WeaponPrefab.transform.localScale;

        // Every weapon-swap listener, including the progression module added in Awake, receives
        // the new data.
        for (int i = 0; i < playerWeaponSwapInterfaces.Count; i++)
        {
            playerWeaponSwapInterfaces[i].OnEquipWeapon(weaponData);
        }
    }

    private void Awake()
    {
        this.GetModule<Module_PlayerContext>().Notify(this);
        Module_PlayerProgression progressModule = this.GetModule<Module_PlayerProgression>();

        // Listener collections are built before the equip loop below, which notifies them.
        playerInterfaces = GetComponentsInBehaviours<IPlayerActivation>();
        damageCallBackInterfaces = GetComponentsInBehaviours<IDamageCallback>();
        pauseInterfaces = GetComponentsInBehaviours<IPlayerPause>();
        playerInteractionInterfaces = GetComponentsInBehaviours<IPlayerInteraction>();
        playerWeaponSwapInterfaces = new List<IPlayerWeaponSwap>(GetComponentsInBehaviours<IPlayerWeaponSwap>());
        // The progression module is added as an extra listener, so it hears the Awake equip and
        // every later SwapWeapon.
        playerWeaponSwapInterfaces.Add(progressModule);

        characterController = gameObject.GetComponent<CharacterController>();

        playerDamageVolume.SetCallBack(this);
        stats = gameObject.GetComponent<PlayerStats>();
        inventory = gameObject.GetComponent<Inventory>();
        
        // Without a weapon slot or with combat off, no weapon is created and listeners get no
        // equip call.
        if (weaponSlot != null && useCombat)
        {
            // A weapon chosen for the run by the progression module overrides the serialized
            // weaponData.
            if (progressModule.RunWeapon != null)
            {
                weaponData = progressModule.RunWeapon;
            }
            // With no data, nothing is instantiated but listeners are still called with the null
            // data.
            if (weaponData != null)
            {
                weapon = Instantiate(weaponData.WeaponPrefab, weaponSlot.transform, false);
            }
            // Reads weaponSlot's parent, so the slot must have one.
            swordStartScale = weaponSlot.transform.parent.transform.localScale;
            swordAnimation = weaponSlot.GetComponent<Animation>();
            for (int i = 0; i < playerWeaponSwapInterfaces.Count; i++)
            {
                playerWeaponSwapInterfaces[i].OnEquipWeapon(weaponData);
            }
            // The sword starts hidden with the left-hand IK weights at zero until
            // ActivateSword(true).
            ActivateSword(false);
        }
        playerInput = ReInput.players.GetPlayer(0);
        gravity = Vector3.down * Config.playerGravity;
        isAlive = true;
    }

    /// <summary>
    /// Sets the left-hand effector weights and the overall IK weight to 1 or 0 together with the
    /// slot's visibility, so the hand only grips while the sword shows; the visualiser aims that
    /// effector at the weapon slot.
    /// </summary>
    public void ActivateSword(bool _active)
    {
        if (!_active)
        {
            FullBodyIK.solver.leftHandEffector.positionWeight = 0f;
            FullBodyIK.solver.leftHandEffector.rotationWeight = 0f;
            FullBodyIK.solver.IKPositionWeight = 0f;
            weaponSlot.SetActive(false);
        }
        else
        {
            FullBodyIK.solver.leftHandEffector.positionWeight = 1f;
            FullBodyIK.solver.leftHandEffector.rotationWeight = 1f;
            FullBodyIK.solver.IKPositionWeight = 1;
            weaponSlot.SetActive(true);
        }
    }

    public void ResetWeaponScale()
    {
        // Example: a start scale of (1,1,1) with SwordSize 1.5 gives (1.5,1.5,1.5).
        weaponSlot.transform.parent.transform.localScale = swordStartScale * stats.SwordSize;
    }

    public void SpawnWeaponDamage()
    {
        // The volume is switched off before Configure receives the current damage and a value
        // scaled by SwordSize (0.45 at size 1), then moved half a unit ahead of the weapon slot
        // along the player's forward.
        playerDamageVolume.gameObject.SetActive(false);
        playerDamageVolume.Configure(stats.GetDamage(), 0f, 0.1f, 0.45f * stats.SwordSize, "Enemy", gameObject);
        playerDamageVolume.transform.position = weaponSlot.transform.position + transform.forward * 0.5f;
    }
    
    public void PlaySwordSound()
    {
        // Random.Range with integer bounds excludes the upper one, so any clip in the array can be
        // chosen.
        this.GetModule<Module_Sound>().PlayPlayerSound(Assets.playerSwordAttacks[Random.Range(0, Assets.playerSwordAttacks.Length)], Random.Range(0.75f, 0.85f));
    }

    /// <summary>
    /// Among active Enemy-tagged hits, picks the one whose direction best matches lastInput by dot
    /// product and ignores those behind (negative dot). Example: with lastInput (0,0,1), enemies
    /// along (0,0,1) and (1,0,0) score 1 and 0, so the first wins; with zero lastInput every score
    /// is 0 and the first valid hit wins.
    /// </summary>
    public bool AttemptAutoAim()
    {
        RaycastHit[] hitResult = Physics.SphereCastAll(transform.position, 1f, transform.position, 0f, Config.enemyMask);

        int bestOption = -1;
        float bestMark = float.NegativeInfinity;
         
        float checkMark = -1f;
        for (int m = 0; m < hitResult.Length; m++)
        {
            if (hitResult[m].transform.gameObject.activeSelf && hitResult[m].transform.tag == "Enemy")
            {
                checkMark = Vector3.Dot((hitResult[m].transform.position - transform.position).normalized, lastInput);
                if (checkMark < 0f) { continue; }
                if (bestOption == -1 || checkMark > bestMark)
                {
                    bestMark = checkMark;
                    bestOption = m;
                }
            }
        }
        
        if (bestOption != -1)
        {
            // Enemy Found
            lastInput = (hitResult[bestOption].transform.position - transform.position).normalized; ;
            return true;
        }
        else
        {
            // No Enemy found
            return false;
        }
    }

    /// <summary>
    /// ResetDefending and ResetAttacking are handed to actions as completion callbacks; until one
    /// runs, its flag blocks a new action of that kind.
    /// </summary>
    private void ResetDefending()
    {
        isDefending = false;
    }

    private void ResetAttacking()
    {
        isAttacking = false;
    }

    private void Update()
    {
        if (!useCombat) { return; }
        if (!isControllable) { return; }

        // While time runs, Roll and Attack start actions; while timeScale is 0, Roll only
        // unpauses.
        if (Time.timeScale != 0)
        {
            if (!isDefending && isAlive)
            {
                if (playerInput.GetButtonDown("Roll"))
                {
                    // A roll pressed in the middle of an attack becomes a jump-back.
                    if (isAttacking)
                    {
                        defendAction = jumpBackAction;
                    }
                    else
                    {
                        defendAction = rollAction;
                    }

                    if (defendAction != null)
                    {
                        isDefending = true;
                        defendAction.Execute(this, lastInput, ResetDefending);
                    }
                }
            }

            // Read once up front so the interact branch needs a fresh press even for weapons that
            // attack while held.
            bool attackPressed = playerInput.GetButtonDown("Attack");
            if (!isAttacking && isAlive)
            {
                // With ContinuusAttacks, holding the button starts a new attack each time the
                // previous one has reset isAttacking.
                if (attackPressed || (weaponData.ContinuusAttacks && playerInput.GetButton("Attack")))
                {
                    if (interactables.Count == 0)
                    {
                        // Attacking during a defend action becomes a sword dash; isDefending stays
                        // set until its own callback.
                        if (isDefending)
                        {
                            attackAction = swordDashAction;
                        }
                        else
                        {
                            attackAction = swordAttackAction;
                        }
                        
                        if (attackAction != null)
                        {
                            isAttacking = true;
                            attackAction.Execute(this, lastInput, ResetAttacking);
                            
                        }
                    }
                    else if(attackPressed)
                    {
                        // Requires a fresh press, so holding Attack does not repeat the
                        // interaction.
                        interactables[0].OnInteract();
                    }
                }
            }
        }
        else
        {
            if (playerInput.GetButtonDown("Roll"))
            {
                PauseGame(false);
            }
        }

        if (playerInput.GetButtonDown("OpenMenu"))
        {
            // Only a timeScale of exactly 1 pauses; any other scale, including 0, resumes at 1.
            PauseGame(Time.timeScale == 1 ? true : false);
        }
    }

    private void FixedUpdate()
    {
        if (!isControllable) { return; }
        if (!isAlive) { return; }

        // The position terms cancel, leaving lastRotationDirection; the turn is capped at
        // RotationSpeed degrees per second.
        Vector3 direction = transform.position + lastRotationDirection - transform.position;
        if (direction != Vector3.zero)
        {

            Quaternion targetRotation = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, stats.RotationSpeed * Time.fixedDeltaTime);
        }
        Vector3 input = Vector3.zero;
        input.x = playerInput.GetAxis("Horizontal");
        input.z = playerInput.GetAxis("Vertical");
        input = CameraUtility.AxisToRelative(input);
        // Normalize leaves a near-zero vector at zero, so standing still stays zero, while any
        // tilt becomes unit length and speed does not follow stick deflection.
        input.Normalize();

        if (!isAttacking && !isDefending)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step.
            viewPoint.position = Vector3.Lerp(viewPoint.position, transform.position + input
                    , Time.deltaTime * 5f);
        }
        else
        {
            // Zeroed during actions so the player stands still and the animator eases toward idle.
            input = Vector3.zero;
        }

        // With a 0.02 s step the lerp factor is 0.28, so betweenAxis closes 28% of the remaining
        // gap each step.
        betweenAxis = Vector3.Lerp(betweenAxis, input, Time.fixedDeltaTime * movementEaseSpeed);
        Animator.SetFloat("MovementSpeed", betweenAxis.magnitude);

        HandleMovement(input);

        if (input.x == 0 && input.y == 0 && input.z == 0)
        {
            idleTime += Time.deltaTime;
            if (idleTime > randomIdleTime)
            {
                Animator.CrossFade("Bored" + Random.Range(1, 5), 0.25f);
                idleTime = 0f;
                // Integer Random.Range excludes 30, so the next threshold is 20 to 29 seconds.
                randomIdleTime = Random.Range(20, 30);
            }
        }
        else
        {
            idleTime = 0f;
        }
    }

    private void ChargeAttack()
    {

    }

    public void LookAtAxis(Vector3 _axis)
    {
        // Flattening keeps the turn around the vertical axis only.
        _axis.y = 0;
        transform.LookAt(transform.position + _axis);
    }

    /// <summary>
    /// Handles the character movement based on input provided.
    /// </summary>
    /// <param name="input">Input vector of the player</param>
    private void HandleMovement(Vector3 input)
    {
        // Stored before clamping and regardless of magnitude, so a zero input also clears
        // lastInput.
        lastInput = input;

        input = Vector3.ClampMagnitude(input, 1);
        if (input.magnitude > 0.05f)
        {
            lastRotationDirection = input;
        }
        // Example: WalkSpeed 5 with a 0.02 s step moves 0.1 units this step.
        movementVector = (input * Stats.WalkSpeed * Time.fixedDeltaTime);

        // Boost elements
        if (boostVector.magnitude > 0) { boostVector -= boostVector * 0.25f; }
        navigationBox.Warp(transform.position);
        // The boost is cut by a quarter before a quarter of it is applied; a Charge of 4 moves
        // 0.75, then about 0.56, and so on, about 3 units in total.
        characterController.Move(gravity * Time.fixedDeltaTime + movementVector + boostVector * 0.25f);
    }

    public void SetControllable(bool _set)
    {
        // Also snaps the turn target to the current facing and zeroes lastInput, so control
        // resumes without turning or reusing old input.
        isControllable = _set;
        lastRotationDirection = transform.forward;
        ResetInput();
   }
    
    /// <summary>
    /// Nullifies the movement vector for an artificial stop. Plays Idle movement.
    /// </summary>
    public void ResetInput()
    {
        lastInput = Vector3.zero;
        Animator.SetFloat("MovementSpeed", 0f);
    }

    /// <summary>
    /// Pushes back player, taking away control until the push is over.
    /// </summary>
    /// <param name="_direction">Direction and magnitude of pushback</param>
    public void Push(Vector3 _direction)
    {
        // Runs alongside other coroutines and restores control itself when done.
        StartCoroutine(PushCoroutine(_direction));
    }
    

    /// <summary>
    /// Each frame moves 5·deltaTime of the remaining offset, an exponential ease of about 8% per
    /// frame at 60 fps, ending when under 0.01 units remain; the player first faces back against
    /// the push.
    /// </summary>
    private IEnumerator PushCoroutine(Vector3 _direction)
    {
        // Pushes are horizontal.
        _direction.y = 0;
        // Set directly, so unlike SetControllable, lastInput and the turn target are left as they
        // were.
        isControllable = false;

        Animator.PlayInFixedTime("Hit");
        gameObject.transform.LookAt(transform.position - _direction);

        while (_direction.magnitude > 0.01f)
        {
            yield return null;
            Vector3 directionSegment = _direction * (Time.deltaTime * 5);
            characterController.Move(directionSegment);

            _direction -= directionSegment;
        }
        isControllable = true;
    }


    /// <summary>
    /// Warps player from point A to point B, resets movement.
    /// </summary>
    /// <param name="_targetLocation">Location to be warped to.</param>
    /// <param name="_isRoomWarp">Room warping waits before giving control back.</param>
    /// <param name="_duration">Time in seconds till final location.</param>
    public void Warp(Vector3 _targetLocation, bool _isRoomWarp = true, float _duration = 0.55f)
    {
        SetControllable(false);
        SetVisible(false);

        lastInput = Vector3.zero;

        // Cancels any running push, hit, walk or earlier warp, including those that would later
        // restore control, before the new warp starts.
        StopAllCoroutines();
        StartCoroutine(WarpCoroutine(_targetLocation, _duration, _isRoomWarp));
    }

    private IEnumerator WarpCoroutine(Vector3 _targetLocation, float _duration, bool _isRoomWarp = true)
    {
        Vector3 startPostion = transform.position;
        startPostion.y = 0f;
        // Both ends are put at height 0.
        _targetLocation.y = 0f;

        if (_duration != 0)
        {
            ScreenFadeManager.Instance.Display(0.2f);
        }

        if (_duration != 0)
        {
            // The tween is not awaited, so for non-room warps the closing fade and the return of
            // control happen while the move is still running.
            transform.DOMove(_targetLocation, _duration);

        }
        else
        {
            transform.position = _targetLocation;
        }

        if (_isRoomWarp)
        {
            yield return roomWarpWaitTime;
        }
        
        if (_duration != 0)
        {
            ScreenFadeManager.Instance.Fade(0.2f);
        }

        SetVisible(true);
        SetControllable(true);
    }

    /// <summary>
    /// Removes/Adds charcter visibility. Cancels attacking and defending states.
    /// </summary>
    /// <param name="_visible">Visibility of player.</param>
    public void SetVisible(bool _visible)
    {
        SkinnedMeshRenderer.gameObject.SetActive(_visible);
        Animator.gameObject.SetActive(_visible);

        // Clearing both flags means an action cut short by a warp or walk leaves nothing that
        // blocks Update.
        isAttacking = false;
        isDefending = false;  
    }

    /// <summary>
    /// Adds an interactable in Player's listener reference list.
    /// Informs user interactability
    /// </summary>
    /// <param name="_interactable">Interactable object in range.</param>
    public void AddInteractableListener(IInteractable _interactable)
    {
        interactables.Add(_interactable);
        // Count is always positive after Add, so listeners hear true on every addition, not only
        // the first.
        if (interactables.Count > 0)
        {
            for (int i = 0; i < playerInteractionInterfaces.Length; i++)
            {
                playerInteractionInterfaces[i].OnInteractRange(true);
            }
        }
    }
    /// <summary>
    /// Removes an interactable from Player' listener reference list.
    /// </summary>
    /// <param name="_interactable">Interactable object out of range.</param>
    public void RemoveInteractableListener(IInteractable _interactable)
    {
        interactables.Remove(_interactable);
        // Listeners hear false only once the last interactable leaves; an entry added twice needs
        // two removals.
        if (interactables.Count == 0)
        {
            for (int i = 0; i < playerInteractionInterfaces.Length; i++)
            {
                playerInteractionInterfaces[i].OnInteractRange(false);
            }
        }
    }

    /// <summary>
    /// Walks player character to designated location.
    /// </summary>
    /// <param name="_position">Target position of player on XZ plane.</param>
    public void WalkTo(Vector3 _position)
    {
        SetControllable(false);
        ScreenFadeManager.Instance.Fade(0.2f);
        SetVisible(true);

        // Cancels every running coroutine before the walk, like Warp.
        StopAllCoroutines();
        StartCoroutine(WalkToCoroutine(_position));
    }

    private IEnumerator WalkToCoroutine(Vector3 _position)
    {
        Animator.SetFloat("MovementSpeed", 0.75f);

        // Keeping the current height makes LookAt only yaw and the move stay level.
        _position.y = transform.position.y;
        transform.LookAt(_position);
        var walkTween = transform.DOMove(_position, 0.5f);
        // The walk speed eases down to 0 as the walk ends.
        while (walkTween.IsPlaying())
        {
            // The half-second tween drives MovementSpeed from 1 toward 0 by elapsed fraction, e.g.
            // 0.6 at 40%.
            Animator.SetFloat("MovementSpeed", 1f - walkTween.ElapsedPercentage(true));
            yield return null;
        }

        yield return new WaitUntil(() => !walkTween.IsPlaying());
        SetControllable(true);
    }

    #region IDamage Range
    /// <summary>
    /// Callback for receiving damage.
    /// </summary>
    /// <param name="_damageInfo">Damage information, including amount.</param>
    public void OnDamaged(DamageInfo _damageInfo)
    {
        // Reacts only when _damageInfo.MinHP is above zero; otherwise no shake, invulnerability or
        // hit stun happens here.
        if (_damageInfo.MinHP > 0)
        {
            CameraManager.Instance.ApplyHitShake(0.3f);
            stats.SetInvulnerable(stats.DamageRecoveryTime, true);
            StartCoroutine(GetHit());
        }
    }
   
    /// <summary>
    /// Small delay for hit animation.
    /// </summary>
    private IEnumerator GetHit()
    {
        // Control is off for 0.25 s while Hit plays; SetControllable(true) afterwards also clears
        // lastInput.
        SetControllable(false);
        Animator.PlayInFixedTime("Hit");

        yield return new WaitForSeconds(0.25f);
        SetControllable(true);
    }

    /// <summary>
    /// When the player dies.
    /// </summary>
    public void OnDeath()
    {
        // Stops coroutines on the module manager and on this Player, so no pending warp, push or
        // hit restores control; isAlive false then blocks actions and movement.
        ModuleManager.instance.StopAllCoroutines();
        StopAllCoroutines();
        ActivateSword(false);
        Animator.CrossFade("Death", 0.1f);
        isAlive = false;
        this.GetModule<Module_Sound>().PlayEnvSound(Assets.sound_Defeat);
        this.GetModule<Module_Sound>().PlayMusic(Assets.defeatMusic);
    }
    
    public void OnDamageDone(Stats _target, DamageInfo _damageInfo, bool _applyEffect)
    {
        // Ignored once the player's own MinHP is at or below zero.
        if (stats.MinHP <= 0f) { return; }
        
        // Weapon stat effects run only for hits with positive MinHP when _applyEffect is true.
        if (_damageInfo.MinHP > 0f && _applyEffect)
        {
            for (int i = 0; i < weaponData.StatEffects.Length; i++)
            {
                weaponData.StatEffects[i].Execute(_target, gameObject, this);
            }
        }

        for (int i = 0; i < damageCallBackInterfaces.Length; i++)
        {
            // Listeners get the hit with _applyEffect false, and this Player is skipped by
            // reference so it is not called again.
            if (damageCallBackInterfaces[i] != (IDamageCallback)this)
            {
                damageCallBackInterfaces[i].OnDamageDone(_target, _damageInfo, false);
            }
        }

        // Critical hits get the stronger shake and a hit sound; others only a light shake.
        bool critical = Stats.IsDamageCritical(_damageInfo.Amount);
        if (!critical)
        {
            CameraManager.Instance.ApplyHitShake(0.1f);
        }
        else
        {
            CameraManager.Instance.ApplyHitShake(0.3f);
            Module_Sound soundModule = this.GetModule<Module_Sound>();
            soundModule.PlayPlayerSound(Assets.onHit[0], Random.Range(0.45f, 0.55f), 1.2f);
        }
    }

    private IEnumerator PauseGame()
    {
        Time.timeScale = 0f;
        yield return new WaitForSecondsRealtime(0.07f);
        Time.timeScale = 1f;
    }

    #endregion

    #region Charged Attack

    /// <summary>
    /// Adds charger value to boost vector.
    /// </summary>
    /// <param name="_distance">Amount of units to enhance</param> 
    public void Charge(float _distance)
    {
        // Uses the normalized last input, so with no input the boost gains nothing; HandleMovement
        // bleeds it off.
        boostVector += lastInput.normalized * _distance;
    }
    #endregion

    #region Push back

    /// <summary>
    /// Pushbacks player at direction and distance on the ground plane.
    /// </summary>
    /// <param name="_direction">Direction to the player is to be pushed back.</param>
    /// <param name="_distance">Distance player is to be pushed back.</param>
    public void ApplyPushback(Vector3 _direction, float _distance)
    {
        _direction.y = 0;
        StartCoroutine(ApplyPushbackCoroutine(_direction, _distance));
    }

    private IEnumerator ApplyPushbackCoroutine(Vector3 _direction, float _distance)
    {
        SetControllable(false);
        // The whole offset is applied in one Move call, then control stays off for 0.5 s.
        characterController.Move(_direction * _distance);
        yield return new WaitForSeconds(0.5f);
        SetControllable(true);
    }

    #endregion

    #region Pausing Unity


    /// <summary>
    /// System will recognize if a player pauses game via the window so game does not continue,
    /// animation will not be disrupted.
    /// </summary>
    /// <param name="pause">Application focus status, whether it will pause or not.</param>
    public void OnApplicationPause(bool pause)
    {
        // Pauses only when not already paused, while controllable and with MinHP above zero;
        // regaining focus never unpauses.
        if (Time.timeScale == 0) { return; }
        if (!isControllable) { return; }
        if (pause && stats.MinHP > 0){ PauseGame(true); }
    }

    public void PauseGame(bool _set)
    {
        // Listeners are told before timeScale changes; resuming always sets 1, so any earlier
        // scale is not restored.
        for (int i = 0; i < pauseInterfaces.Length; i++)
        {
            pauseInterfaces[i].OnPlayerPaused(_set);
        }
        Time.timeScale = _set ? 0 : 1;
    }
    #endregion
}
