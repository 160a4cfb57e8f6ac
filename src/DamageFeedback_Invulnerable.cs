/*
 * Shows a half-transparent copy of its renderer's material while the entity is invulnerable, and
 * puts back the starting shared material when that ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageFeedback_Invulnerable : AppBase, IInvulnerable
{
    [SerializeField] private Renderer entityRenderer;
    private Material startMaterial, invisMaterial;

    void OnValidate()
    {
        if(entityRenderer == null)
        {
            entityRenderer = GetComponentInChildren<Renderer>();
        }
    }

    void Awake()
    {
        if(entityRenderer != null)
        {
            startMaterial = entityRenderer.sharedMaterial;

            invisMaterial = new Material(startMaterial);
            invisMaterial.shader = Assets.invisShader;
            // White at half alpha gives the see-through look.
            invisMaterial.SetColor("_Color", new Color(1, 1, 1, 0.5f));
        }
    }

    public void BecameInvulnerable(bool _isInvulnerable)
    {
        if(_isInvulnerable == true)
        {
            StartCoroutine(SetMaterialInvis());
        }
        else
        {
            StopAllCoroutines();
            entityRenderer.material = startMaterial;
        }
    }

    IEnumerator SetMaterialInvis()
    {
        // Waits until the renderer is back on its starting shared material, then 0.2 seconds more,
        // before going transparent. Ending invulnerability cancels this wait.
        yield return new WaitUntil(() => entityRenderer.sharedMaterial == startMaterial);
        yield return new WaitForSeconds(0.2f);
        entityRenderer.material = invisMaterial;
    }
}
