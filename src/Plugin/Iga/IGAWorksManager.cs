/*
 * Abstract MonoBehaviour that serves as the single access point for IGAWorks analytics and
 * LiveOps. On first use, Inst creates the instance as a new GameObject carrying an IGAWorksAndroid
 * component, and DontDestroyOnLoad keeps it across scene loads. Unity's Awake and Start are
 * forwarded to the subclass's _Awake and _Start. When the application pauses the session ends;
 * when it resumes, a new session starts and LiveOps resumes.
 */
using IgaworksUnityAOS;
using UnityEngine;

public abstract class IGAWorksManager : MonoBehaviour
{
	private static IGAWorksManager _inst = null;

	private void Awake()
	{
		DontDestroyOnLoad(this);
		this._Awake();
	}
	private void Start()
	{
		this._Start();
	}

	public abstract void _Awake();
	public abstract void _Start();

	public abstract void Init();

	public abstract void StartSession();
	public abstract void EndSession();

	public abstract void LiveOpsResume();
	public abstract void SetNormalClientPush(long sec, string msg, int evtID, bool isShow);
	public abstract void EnablePush(bool isEnable);

	public abstract void ShowPopup(string popupKey);
	public abstract void ShowPromotionAD(string adKey);

	public abstract void FirstExperience(string key);
	public abstract void Log(string key, string param);

	public abstract void PurchaseInApp(string orderID, string productID, string productName, double price, int quantity, string category);

	/// <summary>
	/// True once Inst has been read at least once, since Inst is the only place that assigns _inst.
	/// </summary>
	public static bool IsIGAWorksStart
	{
		get
		{
			return _inst != null;
		}
	}
	public static IGAWorksManager Inst
	{
		get
		{
			if (_inst == null)
				_inst = CreateInstance<IGAWorksAndroid>() as IGAWorksManager;
			return _inst;
		}
	}
	private static T CreateInstance<T>() where T : IGAWorksManager
	{
		System.Type t = typeof(T);
		// The GameObject constructor adds the component, which runs Awake, and with it the
		// subclass's _Awake, before the instance is stored in _inst.
		T go = new GameObject(t.FullName, t).GetComponent<T>();
		return go;
	}
	public void Create()
	{
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// No session calls are made until Inst has created the instance.
		if (_inst == null)
			return;
		if (pauseStatus)
		{
			EndSession();
		}
		else
		{
			StartSession();
			LiveOpsResume();
		}
	}
}
