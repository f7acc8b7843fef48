/*
 * Gives all objects whose renderers share a material one common runtime copy of it, cached in a
 * static dictionary keyed by the original, so changes to the copy leave the asset untouched. It
 * also pushes speed into the Animator's Speed parameter on each enable.
 */
using System.Collections.Generic;

using UnityEngine;

public class TrailController : MonoBehaviour
{
    protected Animator animator;
    public int speed;

    private static Dictionary<Material, Material> _materialInstancesDictionary = new Dictionary<Material, Material>();

    void Awake()
    {
        var mRenderer = GetComponent<MeshRenderer>();
        Material mInstance;
        // The copy is made only the first time a material is seen, and later trails reuse it.
        if (!_materialInstancesDictionary.TryGetValue(mRenderer.sharedMaterial, out mInstance))
        {
            _materialInstancesDictionary[mRenderer.sharedMaterial] = mInstance = Instantiate(mRenderer.sharedMaterial);
        }
        // Assigning sharedMaterial, not material, avoids Unity creating a separate copy for each
        // renderer.
        mRenderer.sharedMaterial = mInstance;
    }

    void OnEnable()
    {
        animator = GetComponent<Animator>();
        animator.SetInteger("Speed", speed);
    }
}
