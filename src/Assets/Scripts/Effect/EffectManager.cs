/*
 * Spawns effect prefabs for battle and UI and hands back their controlling component. Prefabs are
 * loaded from Resources under "effect/" through a cache, then instantiated under the stage's
 * battle root and moved onto a parent transform, or placed under a UI node. Each call checks that
 * the instance carries EffectObject or EffectRepeatObject; if it does not, the instance is
 * destroyed and null is returned, so callers must check the result. One-shot effects remove
 * themselves after their lifetime, while repeating ones stay until DestroyFx is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectManager : SBehaviourSingleton<EffectManager>
{
    /// <summary>
    /// Keyed by the full "effect/..." path and filled only by successful loads; entries are never
    /// removed, so loaded prefabs stay referenced for the manager's lifetime.
    /// </summary>
    public Dictionary<string, GameObject> _resList = new Dictionary<string, GameObject>();

    GameObject getResourceRes( string path )
    {
        string fullpath = string.Format("effect/{0}", path);
        if ( _resList.ContainsKey(fullpath) ) return _resList[fullpath];

        // A failed load is not cached, so the same bad path calls Resources.Load again on every
        // request.
        GameObject obj = Resources.Load<GameObject>(fullpath);
        if ( null == obj )
            return null;

        _resList.Add(fullpath, obj);
        return obj;
    }

    /// <summary> 이펙트 재생 </summary>
    public EffectObject PlayEffect( string path, Transform parent, bool changeLayer = false )
    {
        if ( null == parent )
        { Log.Error(LogModule.Effect, "EffectManager::PlayEffect Error : Invalid parent"); return null; }

        GameObject effectRes = getResourceRes(path);
        if ( null == effectRes )
        { Log.Error(LogModule.Effect, "EffectManager::PlayEffect Error : Invalid path:{0}", path); return null; }

        return PlayEffect(effectRes, parent, changeLayer);
    }
    public EffectObject PlayEffect( GameObject effectRes, Transform parent, bool changeLayer = false )
    {
        if ( null == parent || null == effectRes )
        { Log.Error(LogModule.Effect, "EffectManager::PlayEffect Error : Invalid req"); return null; }

        // The instance is created under the battle root and then reparented, so the battle root
        // must exist even though the effect ends up under parent.
        GameObject effectNode = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, effectRes);
        effectNode.transform.SetParent(parent);
        // Setting the world position after SetParent puts the effect exactly at the parent's
        // origin, whatever offset the prefab carries.
        effectNode.transform.position = parent.position;

        if ( changeLayer )
            GameObjectHelper.ChangeLayers(effectNode, parent.gameObject.layer);

        EffectObject effectCom = effectNode.GetComponent<EffectObject>();
        if ( null == effectCom )
        {
            Log.Error(LogModule.Effect, "EffectManager::PlayEffect Error : Not Exist EffectObject Name:{0}", effectRes.name);
            GameObject.Destroy(effectNode);
            return null;
        }

        // Unity runs Start only on an enabled component, so this lets EffectObject set its sorting
        // order and schedule the instance's destruction.
        effectCom.enabled = true;

        return effectCom;
    }

    /// <summary> 반복 이펙트 재생 </summary>
    public EffectRepeatObject PlayRepeatEffect(string path, Transform parent)
    {
        if ( null == parent )
        { Log.Error(LogModule.Effect, "EffectManager::PlayRepeatEffect Error : Invalid parent"); return null; }

        GameObject effectRes = getResourceRes(path);
        if ( null == effectRes )
        { Log.Error(LogModule.Effect, "EffectManager::PlayRepeatEffect Error : Invalid path:{0}", path); return null; }

        return PlayRepeatEffect(effectRes, parent);
    }
    public EffectRepeatObject PlayRepeatEffect(GameObject effectRes, Transform parent)
    {
        if ( null == parent || null == effectRes )
        { Log.Error(LogModule.Effect, "EffectManager::PlayRepeatEffect Error : Invalid req"); return null; }

        GameObject effectNode = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, effectRes);
        effectNode.transform.SetParent(parent);
        effectNode.transform.position = parent.position;

        // Unlike PlayEffect, this copies the parent's layer on every call.
        GameObjectHelper.ChangeLayers(effectNode, parent.gameObject.layer);

        EffectRepeatObject effectCom = effectNode.GetComponent<EffectRepeatObject>();
        if (null == effectCom)
        {
            Log.Error(LogModule.Effect, "EffectManager::PlayRepeatEffect Error : Not Exist EffectRepeatObject Name:{0}", effectRes.name);
            GameObject.Destroy(effectNode);
            return null;
        }

        // Nothing destroys a repeating effect on a timer; the caller keeps this component and
        // calls DestroyFx when done.
        return effectCom;
    }

    /// <summary> UI 이펙트 재생 - 돌아가는 UI에 부착 불가 </summary>
    public EffectObject PlayUIEffect(string path, Vector3 pos)
    {
        GameObject effectRes = getResourceRes(path);
        if ( null == effectRes )
        { Log.Error(LogModule.Effect, "EffectManager::PlayUIEffect Error : Invalid path:{0}", path); return null; }

        return PlayUIEffect(effectRes, pos);
    }
    public EffectObject PlayUIEffect(GameObject effectRes, Transform parent)
    {
        if ( null == parent || null == effectRes )
        { Log.Error(LogModule.Effect, "EffectManager::PlayUIEffect Error : Invalid req"); return null; }

        // The instance goes directly under parent with no position change here, so it keeps
        // whatever placement AddChild gives it.
        GameObject effectNode = GameObjectHelper.AddChild(parent, effectRes);

        EffectObject effectCom = effectNode.GetComponent<EffectObject>();
        if ( null == effectCom )
        {
            Log.Error(LogModule.Effect, "EffectManager::PlayUIEffect Error : Not Exist EffectObject Name:{0}", effectRes.name);
            GameObject.Destroy(effectNode);
            return null;
        }

        effectCom.enabled = true;

        return effectCom;
    }
    public EffectObject PlayUIEffect(GameObject effectRes, Vector3 pos)
    {
        if ( null == effectRes )
        { Log.Error(LogModule.Effect, "EffectManager::PlayUIEffect Error : Invalid req"); return null; }

        // The effect is created under the UI root at a fixed world position, so it stays in place
        // instead of following a moving UI element.
        GameObject effectNode = GameObjectHelper.AddChild(SBehaviourSingleton<UIManager>.Inst.UI_Root, effectRes);

        effectNode.transform.position = pos;

        EffectObject effectCom = effectNode.GetComponent<EffectObject>();
        if ( null == effectCom )
        {
            Log.Error(LogModule.Effect, "EffectManager::PlayUIEffect Error : Not Exist EffectObject Name:{0}", effectRes.name);
            GameObject.Destroy(effectNode);
            return null;
        }

        effectCom.enabled = true;

        return effectCom;
    }
}
