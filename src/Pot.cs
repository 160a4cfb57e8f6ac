/*
 * A breakable pot. On death its collider and rigidbody leave physics, the intact model is swapped
 * for the breakable one, and one of three break animations plays.
 */
using System.Collections;
using UnityEngine;

public class Pot : AppBase, IDamageable
{
    [SerializeField] private GameObject Breakable = default;
    [SerializeField] private GameObject Regular = default;
    private Collider thisCollider;
    private Rigidbody thisRigidbody;
    private Rigidbody[] rigidbodies;
    private Material fadeMaterial;

    private Animator animator;
    private void Awake()
    {
        animator = GetComponent<Animator>();
        thisCollider = GetComponent<Collider>();
        thisRigidbody = GetComponent<Rigidbody>();
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {

    }

    public void OnDeath()
    {
        thisCollider.isTrigger = true;
        thisCollider.enabled = false;
        thisRigidbody.isKinematic = true;
        Regular.gameObject.SetActive(false);
        Breakable.gameObject.SetActive(true);
        // The int Random.Range excludes its upper bound, so the clip is Break1, Break2 or Break3.
        animator.PlayInFixedTime($"Break{Random.Range(1, 4)}");
    }

    /// <summary>
    /// After 2 s, freezes each child rigidbody and disables the mesh collider at the same array
    /// position, pairing the two arrays by index.
    /// </summary>
    private IEnumerator StopRigidbodies()
    {
        yield return new WaitForSeconds(2f);
        Rigidbody[] getRigidBodies = GetComponentsInChildren<Rigidbody>();
        MeshCollider[] getMeshColliders = GetComponentsInChildren<MeshCollider>();

        for (int i = 0; i < getRigidBodies.Length; i++)
        {
            getRigidBodies[i].isKinematic = true;
            getMeshColliders[i].enabled = false;
        }
    }
}
