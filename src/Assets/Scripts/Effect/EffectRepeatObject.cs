/*
 * Looping effect that sets its renderers' sorting order on start and lives until DestroyFx removes
 * its GameObject.
 */
using UnityEngine;

public class EffectRepeatObject : MonoBehaviour
{
    public eRenderQueue _RenderQueue = eRenderQueue.EFFECT;

    void Start()
    {
        if ( _RenderQueue != eRenderQueue.None )
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            for ( int i = 0; i < renderers.Length; ++i )
            {
                // The sorting order is the integer value of the eRenderQueue member.
                renderers[i].sortingOrder = (int)_RenderQueue;
            }
        }
    }

    public void DestroyFx()
    {
        Destroy(this.gameObject);
    }
}
