/*
 * Plays the new-unit reveal. Open takes a unit data id, spawns its character prefab twice for a
 * layered display, sets the icon, plays a sound and starts a coroutine. The coroutine hides the
 * lobby or battle UI for the animation's length, restores it, and then opens another reveal for
 * the next queued unit, runs the prolog callback, or leaves the event.
 */
using System.Collections;
using UnityEngine;

public class UIGetUnitPanel : UIBasePanel
{
	public UISprite     _UnitIcon;
	public GameObject   _SpineNode;
    public GameObject   _SpineSubNode;
	public Animation    _Anim;

    private bool        _prologGetUnit = false;
    private System.Action _prologEndAction;

    /// <summary>
    /// Marks this panel as part of the prolog, so when no units remain queued the callback runs
    /// instead of the lobby or close step; the flag is never reset.
    /// </summary>
    public void SetPrologEndAction(System.Action prologEndAction)
    {
        _prologGetUnit = true;
        _prologEndAction = prologEndAction;
    }

	public override void Open()
	{
	}

	public override void Open(params object[] args)
	{
		// args[0] must be the unit data id as a boxed int.
		int unitDataId = (int)args[0];

		DTUnit dtUnit = DataManager.GetDTUnit(unitDataId);

		GameObject spinePrefab = Resources.Load<GameObject>(string.Format("character/{0}", dtUnit.Prefab));
		GameObject newSpineObj = GameObjectHelper.AddChild(_SpineNode.transform, spinePrefab);
        GameObject newSpineSubObj = GameObjectHelper.AddChild(_SpineSubNode.transform, spinePrefab);

        GameObjectHelper.ChangeLayers(newSpineObj, gameObject.layer);
        GameObjectHelper.ChangeLayers(newSpineSubObj, gameObject.layer);
        
        Renderer[] renderers = newSpineObj.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            // The main copy draws at order 5 and the sub copy at 1, so the main copy renders over
            // the sub one.
            renderers[i].sortingOrder = 5;
        }

        Renderer[] subRenderers = newSpineSubObj.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < subRenderers.Length; ++i)
        {
            subRenderers[i].sortingOrder = 1;
        }

		_UnitIcon.spriteName = dtUnit.Icon;

		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_NewHero");

		StartCoroutine(playAnim());
	}

	public override void Close()
	{
	}

	private IEnumerator playAnim()
	{
        if(SBehaviourSingleton<GameManager>.Inst.GameStage == GameManager.GameState.Lobby)
        {
            SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.gameObject.SetActive(false);
        }
        else if(SBehaviourSingleton<GameManager>.Inst.GameStage == GameManager.GameState.Stage)
        {
            SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel().gameObject.SetActive(false);
        }

		_Anim.Play();

		// Waits for one play of the current clip before restoring the hidden UI.
		yield return new WaitForSeconds(_Anim.clip.length);

        if (SBehaviourSingleton<GameManager>.Inst.GameStage == GameManager.GameState.Lobby)
        {
            SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.gameObject.SetActive(true);
        }
        else if (SBehaviourSingleton<GameManager>.Inst.GameStage == GameManager.GameState.Stage)
        {
            SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel().gameObject.SetActive(true);
        }

		User user = World.Inst.GetUser();
		// Any id above 0 chains another reveal panel for that unit, and the UI hide and restore
		// repeat for each one.
		int newUnidtDataId = user.DequeueAcquireNewUnit();
		if (0 < newUnidtDataId)
		{
			SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIGetUnitPanel>(newUnidtDataId);
		}
        else if(_prologGetUnit)
        {
            if(null != _prologEndAction)
            {
                _prologEndAction();
            }
        }
        else
        {
            // In a stage the game returns to the lobby; anywhere else the event panel just closes.
            if(SBehaviourSingleton<GameManager>.Inst.GameStage == GameManager.GameState.Stage)
            {
                SBehaviourSingleton<GameManager>.Inst.ChangeLobby(true);
            }
            else
            {
                SBehaviourSingleton<UIManager>.Inst.CloseEventPanel();
            }
		    
        }
	}
}
