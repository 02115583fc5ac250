/*
 * One-shot effect that, on its first enabled frame, sets the sorting order of the renderers on it
 * and its active children, then schedules its own GameObject for destruction after _LifeTime
 * seconds.
 */
using UnityEngine;

public class EffectObject : MonoBehaviour
{
    public float _LifeTime;
    public eRenderQueue _RenderQueue = eRenderQueue.EFFECT;

    void Start()
    {
        // A zero or negative lifetime is only logged; the destroy below still runs with that
        // value.
        if( _LifeTime <= 0.0f )
        { Log.Error(LogModule.Effect, "EffectObject::Start Error : Invalid LifeTime"); }

        if ( _RenderQueue != eRenderQueue.None )
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            for ( int i = 0; i < renderers.Length; ++i )
            {
                renderers[i].sortingOrder = (int)_RenderQueue;
            }
        }

        Destroy(this.gameObject, _LifeTime);
    }
}
