/*
 * Flashes its renderer with a hit-shader material on each hit, and on death swaps the base
 * material's shader to a diffuse one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageFeedback_HitFlash : AppBase, IDamageable
{
    [SerializeField] private Renderer renderer;
    
    private Material startMaterial;
    private Material flashMaterial; 

    private int shaderPropertyID;

    void OnValidate()
    {
        if(renderer == null) renderer = GetComponentInChildren<Renderer>();
    }

    void Awake()
    {    
        if(renderer != null)
        {
            startMaterial = renderer.material;
            flashMaterial = new Material(startMaterial);
            flashMaterial.shader = Assets.hitShader;

            shaderPropertyID = Shader.PropertyToID("_Intensity");
        }
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        StartCoroutine(hitFlash());
    }

    IEnumerator hitFlash()
    {
        renderer.material = flashMaterial;

        float time = 0;
        float factorIntensity = 1;

        while(time < 1)
        {
            flashMaterial.SetFloat(shaderPropertyID, Mathf.Lerp(0f, Config.hitFlashIntensity, factorIntensity));
            // Time runs from 0 to 1 at hitFlashTime per second, so the flash lasts 1/hitFlashTime
            // seconds, e.g. 0.25 s for a value of 4. Over that time the intensity falls linearly
            // from hitFlashIntensity to 0.
            time += Time.deltaTime * Config.hitFlashTime;
            factorIntensity = Mathf.Lerp(1, 0, time);
            yield return null;
        }

        renderer.material = startMaterial;
    }

    public void OnDeath()
    {
        // Changes the shader of the kept material, which is the one the renderer uses outside a
        // flash.
        startMaterial.shader = Assets.diffuseShader;
    }
}
