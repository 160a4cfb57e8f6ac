/*
 * Outline highlight for interactables. The first renderer's material is copied onto an outline
 * shader. While in range every listed renderer shows that copy, and out of range they all get the
 * first renderer's original material back. The component enables itself only while in range, so
 * its Update, which pulses the outline colour and glow, runs only then.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(InteractionBase))]
public class InteractionEffect_OutlineGlow : AppBase, IInteractable
{
    [SerializeField]
    MeshRenderer[] renderers;
    Material startMaterial;
    Material interactionMaterial;

    [SerializeField]
    float outlineThickness = 0.07f;

    int shaderPropertyIDOutlineColor;
    int shaderPropertyIDGlow;
    bool isInInterationRange;

    void OnValidate()
    {
        // In the editor, a null list is filled with the child mesh renderers.
        if (renderers == null)
        {
            renderers = GetComponentsInChildren<MeshRenderer>();
        }
    }

    void Awake()
    {
        // An empty list skips material setup, and both Update and range changes then do nothing to
        // materials.
        if (renderers.Length > 0)
        {
            InitializeMaterials();
        }
    }

    void InitializeMaterials()
    {
        // Renderer.material returns this renderer's own material instance, which becomes the
        // restore target for every renderer.
        startMaterial = renderers[0].material;
        interactionMaterial = new Material(startMaterial);

        interactionMaterial.shader = Assets.outlineShader;
        shaderPropertyIDOutlineColor = Shader.PropertyToID("_ASEOutlineColor");
        shaderPropertyIDGlow = Shader.PropertyToID("_MultiplyTex");
        // Width is set once here. Only the colour and glow change per frame.
        interactionMaterial.SetFloat("_ASEOutlineWidth", outlineThickness);
    }

	public void OnInteract()
	{

	}

	public void OnInteractRange(bool _interacting)
	{
        isInInterationRange = _interacting;
        // Turning the component off when out of range stops Update, so the pulse costs nothing
        // there.
        enabled = _interacting;

		for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material = _interacting ? interactionMaterial : startMaterial;
        }
	}

    public void Update()
    {
        if (isInInterationRange && renderers.Length > 0)
        {
            // PingPong(Time.time, 1) runs 0 to 1 and back every two seconds, moving the colour
            // between gray and white and the glow between 1 and 1.2.
            interactionMaterial.SetColor(shaderPropertyIDOutlineColor, Color.Lerp(Color.gray, Color.white, Mathf.PingPong(Time.time, 1f)));
            interactionMaterial.SetFloat(shaderPropertyIDGlow, Mathf.Lerp(1f, 1.2f, Mathf.PingPong(Time.time, 1f)));
        }
    }

    /// <summary>
    /// Call this after the child meshes change so the renderer list and outline material match the
    /// new hierarchy.
    /// </summary>
    public void UpdateRenderHierarchy()
    {
        renderers = GetComponentsInChildren<MeshRenderer>();
        InitializeMaterials();
    }
}
