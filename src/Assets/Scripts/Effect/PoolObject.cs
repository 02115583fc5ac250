using UnityEngine;

/// <summary> PoolManager 에서 꺼낸 오브젝트 </summary>
public class PoolObject : MonoBehaviour
{
    public float _LifeTime = 0f;        // 0 보다 크면 시간이 지나면 자동 반환 (0 : Return 호출까지 유지)

    [HideInInspector]
    public string _PrefabPath;

    public bool IsInPool { get; set; }

    private float _leftTime;

    public void OnPop()
    {
        IsInPool = false;
        _leftTime = _LifeTime;
    }

    void Update()
    {
        if ( _LifeTime <= 0f || IsInPool )
            return;

        _leftTime -= Time.deltaTime;
        if ( _leftTime <= 0f )
            Return();
    }

    /// <summary> 풀에 돌려준다 </summary>
    public void Return()
    {
        if ( string.IsNullOrEmpty(_PrefabPath) )
        {
            Destroy(gameObject);
            return;
        }

        SBehaviourSingleton<PoolManager>.Inst.Push(this);
    }
}
