/*
 * Sets the sorting order of the renderers on this object and its active children to _RenderQueue's
 * integer value once on start, including when that value is None.
 */
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour
{
    public eRenderQueue _RenderQueue = eRenderQueue.EFFECT;

	void Start ()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for ( int i = 0; i < renderers.Length; ++i )
        {
            renderers[i].sortingOrder = (int)_RenderQueue;
        }
	}
}
