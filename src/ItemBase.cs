/*
 * Base for pickup items, which subclasses finish through OnEnabled, OnPickup and
 * ObtainPickupRequirement. Each enable resets the item to a falling, lootable state, and it turns
 * kinematic once its Rigidbody sleeps. Touching a Player-tagged collider, or a direct OnLoot call,
 * first checks the subclass requirement. On success it freezes the item, plays the sound and
 * pickup animation, tells listeners, and deactivates the item a second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public abstract class ItemBase : AppBase
{
    [SerializeField] private Vector2 pitchRange = new Vector2(0.95f, 1.05f);

    private AudioSource audioSource;

    private Renderer shadowRenderer;

    private Animator animator;
    private Collider collider;
    private Vector3 baseScale;
    private Rigidbody rigidBody;

    public Collider Collider { get {return collider;} }
    public Rigidbody RigidBody { get {return rigidBody;} }

    private List<IReactToItem> interfaces;

    [SerializeField] private int price;
    public int Price { get { return price;} }

    private bool lootable = false;
    public bool Lootable { set {lootable = value;} get {return lootable;} }

    private bool isPurchaseable;
    public void SetPurchaseable(bool _state)
    {
        isPurchaseable = _state;
    }

    protected abstract void OnEnabled();
    protected abstract void OnPickup(Player _player);
    public abstract bool ObtainPickupRequirement(Player _player);

    void Awake()
    {    
        audioSource = GetComponent<AudioSource>();
        shadowRenderer = GetComponentInChildren<SpriteRenderer>();
        rigidBody = GetComponent<Rigidbody>();
        animator = GetComponentInChildren<Animator>();
        collider = GetComponent<Collider>();

        transform.rotation = Quaternion.identity;

        if(animator != null)
        {
            // A zero baseScale later stands for no animator, so OnEnable skips the reset.
            baseScale = animator.transform.localScale;
        }
    }

    void OnEnable()
    {
        if(baseScale != Vector3.zero)
        {
            // Rebind and the saved scale undo any change the pickup animation made before the item
            // was last disabled.
            animator.Rebind();
            animator.transform.localScale = baseScale;
        }

        rigidBody.isKinematic = false;
        collider.enabled = true;
        StartCoroutine(DisableGravity());

        if(shadowRenderer != null)
        {
            shadowRenderer.enabled = true;
        }

        OnEnabled();
        // Set last, so the item becomes lootable only after the subclass hook has run.
        lootable = true;
    }

    public void AddListenter(IReactToItem _interface)
    {
        // The list is created on first use and keeps every listener added, duplicates included.
        if(interfaces == null)
        {
            interfaces = new List<IReactToItem>();
        }

        interfaces.Add(_interface);
    }

    IEnumerator DisableGravity()
    {
        yield return new WaitUntil(() => rigidBody.IsSleeping());
        rigidBody.isKinematic = true;
    }

    IEnumerator DisableAfterTime()
    {
        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);
    }

    public virtual void OnLoot(Player _player)
    {
        // Failing the requirement leaves the item exactly as it was.
        if(!ObtainPickupRequirement(_player)) return;

        rigidBody.isKinematic = true;
        collider.enabled = false;
        lootable = false;

        if(audioSource != null) 
        {
            audioSource.pitch = UnityEngine.Random.Range(pitchRange.x, pitchRange.y);
            audioSource.Play();
        }
        if(shadowRenderer != null) shadowRenderer.enabled = false;

        // This also cancels the pending DisableGravity wait.
        StopAllCoroutines();
        StartCoroutine(DisableAfterTime());
        
        if(animator != null)
        {
            animator.PlayInFixedTime("Item_Pickup");
        }

        if(interfaces != null)
        {
            for(int i = 0; i < interfaces.Count; i++)
            {
                interfaces[i].OnLooted();
            }
        }

        // The subclass hook runs after the listeners are told.
        OnPickup(_player);
    }

    void OnTriggerEnter(Collider other)
    {  
        // Purchaseable items are never picked up by touch, only through a direct OnLoot call.
        if(!lootable || isPurchaseable) return;

        if(other.gameObject.CompareTag("Player"))
        {
            OnLoot(other.GetComponent<Player>());
        }
    }
}
