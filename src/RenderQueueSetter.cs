/*
 * Sets every Renderer under this object to one render queue, on Start and each time it is enabled.
 * Inside a UIPanel the queue becomes the panel's startingRenderQueue plus PanelQueueAdd, for
 * example 3000 + 20 = 3020, overwriting the RenderQueue field.
 */
using UnityEngine;

public class RenderQueueSetter : MonoBehaviour {
    public int RenderQueue = 4000;
    public int PanelQueueAdd = 20; 

    void Start()
    {
        Refresh();
    }

    void OnEnable()
    {
        Refresh();
    }

    private void Refresh()
    {
        UIPanel panel = GetComponentInParent<UIPanel>();
        if (panel != null)
        {
            RenderQueue = panel.startingRenderQueue + PanelQueueAdd;
        }

        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            // Renderer.material gives each renderer its own material instance, so the shared
            // material keeps its queue.
            r.material.renderQueue = RenderQueue;
        }
    }
}
