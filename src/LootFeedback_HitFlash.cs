/*
 * Flashes the object's renderer when a powerup is picked up during play. It swaps in a copy of the
 * material that uses the hit shader and animates its Intensity up and back down. Powerups replayed
 * from a save cause no flash, and count changes are ignored.
 */
using UnityEngine;
using System.Collections;

public class LootFeedback_HitFlash : AppBase, IPlayerInventory
{
    [SerializeField]
    private Renderer renderer;
    private Material startMaterial;
    private Material flashMaterial;
    [SerializeField]
    private float hitIntensityMultiplier = 1f;

    private void OnValidate ()
    {
        if(renderer == null)
        {
            // In the editor, fills an empty renderer field from the first renderer found in
            // children.
            renderer = GetComponentInChildren <Renderer>();
        }
    }

    private void Awake () 
    {
        if(renderer != null)
        {
            startMaterial = renderer.material;
            // The copy keeps the start material's properties but uses the hit shader; the start
            // material is put back when the flash ends.
            flashMaterial = new Material (startMaterial);
            flashMaterial.shader = Assets.hitShader;
        }
    }

    private IEnumerator hitFlash()
    {
        renderer.material = flashMaterial;
        float time = 0f;

        float factorIntensity = 0f;
        float speed = 0.15f;

        // start flashing
        while(time < 0.5f)
        {
            flashMaterial.SetFloat ("Intensity", factorIntensity);
            // time grows by deltaTime × 0.15 × Config.hitFlashTime; with hitFlashTime 1, each half
            // of the flash lasts about 3.3 s.
            time += Time.deltaTime * speed * Config.hitFlashTime;
            factorIntensity += Time.deltaTime * speed * (Config.hitFlashIntensity * hitIntensityMultiplier);
            yield return null;
        }

        // Intensity falls at the same rate it rose, over an equal span of time, so it ends near
        // zero.
        while(time < 1f)
        {
            flashMaterial.SetFloat ("Intensity", factorIntensity);
            time += Time.deltaTime * speed * Config.hitFlashTime;
            factorIntensity -= Time.deltaTime * speed * (Config.hitFlashIntensity * hitIntensityMultiplier);
            yield return null;
        }

        renderer.material = startMaterial;
    }

    public void OnKeyCountChange (int _keyCount, int _amount) { }
    public void OnCoinCountChange (int _coinCount, int _amount) { }

    public void OnRetrievePowerup(Powerup_Data _data, bool _fromSave)
    {
        if(!_fromSave)
        {
            StartCoroutine (hitFlash ());
        }
    }

    public void OnExpCountChange (int _expCount, int _amount) { }
}
