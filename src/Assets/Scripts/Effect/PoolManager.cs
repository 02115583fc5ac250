/*
 * Recycles prefab instances, grouped by prefab path. Pop takes an object from that path's stack,
 * or instantiates a new one from a cached prefab if the stack has none. Push deactivates an
 * object, parks it under this manager and stacks it again. The _PrefabPath set when an object is
 * created is the key that returns it to the right stack. Its IsInPool flag stops the same object
 * from being stacked twice.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary> 재사용 오브젝트 풀 : Pop 으로 꺼내고 PoolObject.Return 으로 돌려준다 </summary>
public class PoolManager : SBehaviourSingleton<PoolManager>
{
    /// <summary>
    /// Loaded prefabs by path. A failed load is not stored, so it is tried again on the next call.
    /// </summary>
    public Dictionary<string, GameObject> _resList = new Dictionary<string, GameObject>();

    private Dictionary<string, Stack<PoolObject>> _poolList = new Dictionary<string, Stack<PoolObject>>();

    GameObject getResourceRes( string path )
    {
        if ( _resList.ContainsKey(path) ) return _resList[path];

        GameObject obj = Resources.Load<GameObject>(path);
        if ( null == obj )
            return null;

        _resList.Add(path, obj);
        return obj;
    }

    /// <summary> 풀에서 꺼내기 (없으면 생성) </summary>
    public PoolObject Pop( string prefabPath, Transform parent )
    {
        if ( null == parent )
        { Log.Error(LogModule.Effect, "PoolManager::Pop Error : Invalid parent path:{0}", prefabPath); return null; }

        PoolObject poolObject = null;

        Stack<PoolObject> pool;
        if ( _poolList.TryGetValue(prefabPath, out pool) )
        {
            // 파괴된 오브젝트는 건너뛴다
            while ( 0 < pool.Count && null == poolObject )
            {
                poolObject = pool.Pop();
            }
        }

        if ( null == poolObject )
        {
            GameObject res = getResourceRes(prefabPath);
            if ( null == res )
            { Log.Error(LogModule.Effect, "PoolManager::Pop Error : Invalid path:{0}", prefabPath); return null; }

            GameObject node = GameObjectHelper.AddChild(parent, res);

            poolObject = node.GetComponent<PoolObject>();
            if ( null == poolObject )
                poolObject = node.AddComponent<PoolObject>();

            poolObject._PrefabPath = prefabPath;
        }
        else
        {
            // A reused object still has its old local transform, so it is reset under the new
            // parent and switched back on.
            poolObject.transform.SetParent(parent);
            poolObject.transform.localPosition = Vector3.zero;
            poolObject.transform.localRotation = Quaternion.identity;
            poolObject.transform.localScale = Vector3.one;
            poolObject.gameObject.SetActive(true);
        }

        poolObject.OnPop();

        return poolObject;
    }

    /// <summary> 풀에 돌려주기 : 비활성화 후 풀 아래에 보관 </summary>
    public void Push( PoolObject poolObject )
    {
        if ( null == poolObject || poolObject.IsInPool )
            return;

        poolObject.IsInPool = true;
        poolObject.gameObject.SetActive(false);
        // Parked under the manager, so it is no longer a child of the parent it was popped under.
        poolObject.transform.SetParent(transform);

        Stack<PoolObject> pool;
        if ( false == _poolList.TryGetValue(poolObject._PrefabPath, out pool) )
        {
            pool = new Stack<PoolObject>();
            _poolList.Add(poolObject._PrefabPath, pool);
        }
        // Because this is a stack, the object pushed last is the next one Pop reuses.
        pool.Push(poolObject);
    }
}
