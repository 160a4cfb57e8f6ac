/*
 * Fades its renderers out on death, then deactivates this object or its parent. FadeCoroutine
 * copies the first renderer's material with the invisible shader and waits a random delay. It then
 * puts that material on the renderers, tweens its color to transparent white over one second, and
 * deactivates once the tween stops. For non-skinned meshes with combineMeshes set, CombineMeshes
 * first merges the child meshes into one object per material name, each drawn with the fade
 * material.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;

public class DamageFeedback_FadeOnDeath : AppBase, IDamageable
{
   [SerializeField] private float minTime;
   [SerializeField] private float maxTime;

   [SerializeField] private Renderer[] renderers;
   private Material fadeMaterial;

   [SerializeField] private bool combineMeshes;
   [SerializeField] private bool disableParent;

   private IEnumerator FadeCoroutine()
   {
        // Reading Renderer.material gives this renderer its own instance, and the copy made from
        // it is shared by every renderer that fades.
        fadeMaterial = new Material(renderers[0].material);
        fadeMaterial.shader = Assets.invisShader;

        Color targetColor = Color.white;
        targetColor.a = 0;

        yield return new WaitForSeconds(UnityEngine.Random.Range(minTime, maxTime));     

        // This is an exact type check: combining is turned off only when the first entry is a
        // SkinnedMeshRenderer.
        if(renderers[0].GetType() != typeof(SkinnedMeshRenderer) && combineMeshes) 
        { 
            CombineMeshes(fadeMaterial);
        }
        else
        {
            for(int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = fadeMaterial;
            }
        }

        Tweener tweener = fadeMaterial.DOColor(targetColor, 1f);

        yield return new WaitUntil(() => tweener.IsPlaying() == false);

        if(!disableParent)
        {
            gameObject.SetActive(false);
        }
        else
        {
            transform.parent.gameObject.SetActive(false);
        }
   }

    private void CombineMeshes(Material _mat) {
        // Matrices are taken into this object's local space, because the combined objects are its
        // children at an identity transform.
        Matrix4x4 myTransform = transform.worldToLocalMatrix;
        Dictionary<string, List<CombineInstance>> combine = new Dictionary<string, List<CombineInstance>>();
        Dictionary<string, Material> materials = new Dictionary<string, Material>();

        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in meshRenderers) {
            foreach(Material material in meshRenderer.sharedMaterials)
            {
                if (material != null && !combine.ContainsKey(material.name))
                {
                    combine.Add(material.name, new List<CombineInstance>());
                    materials.Add(material.name, material);
                }
            }
        }

        MeshFilter[] allFilters = GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter filter in allFilters)
        {
            if (filter.sharedMesh == null) continue;
            Renderer renderer = filter.GetComponent<Renderer>();
            if (renderer.sharedMaterial == null) continue;
            // Filters with no mesh, no material or several materials are left out of the merge.
            if (renderer.sharedMaterials.Length > 1) continue;

            CombineInstance ci = new CombineInstance {
                mesh = filter.sharedMesh,
                transform = myTransform * filter.transform.localToWorldMatrix
            };

            combine[renderer.sharedMaterial.name].Add(ci);
            // The original renderer is removed only for meshes that were merged.
            Destroy(renderer);
        }

        foreach (Material material in materials.Values)
        {
            GameObject go = new GameObject("Combined mesh");
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            MeshFilter filter = go.AddComponent<MeshFilter>();
            // Merges all meshes of one material name into one submesh. A name seen only on
            // multi-material renderers gets an empty mesh.
            filter.mesh.CombineMeshes(combine[material.name].ToArray(), true, true);

            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.material = _mat;
        }

        // The array was gathered before the combined objects were made, so only the original
        // renderers' objects are hidden.
        for(int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].gameObject.SetActive(false);
        }
        
    }

   public void OnDamaged(DamageInfo _damageInfo)
   {

   }

   public void OnDeath()
   {
       if(gameObject.activeSelf)
       {
           StartCoroutine(FadeCoroutine());
       }
   }
}
