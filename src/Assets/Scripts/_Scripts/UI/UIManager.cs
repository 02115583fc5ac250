/*
 * Central owner of the NGUI screen hierarchy under UI_Root. It tracks one root panel, one base
 * panel with a stack of popups over it, one event panel, one root event panel and a lazily created
 * confirm dialog. Panel prefabs are loaded by type name through FindUIPrefab and cached. Opening a
 * higher layer hides the lower ones with SetActive, and closing it shows them again. Update routes
 * the Escape key through these layers in priority order. Story mode swaps the side image prefab
 * and toggles CameraResolution on both UI cameras.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class UIManager :  SBehaviourSingleton<UIManager>
{
	public	Camera	_ui_Camera;
	public	Camera	_ui_Back_Camera;
	/// <summary>
	/// Selects which side image prefab createSideImage loads: UISideImage when false, UISideImage2
	/// when true.
	/// </summary>
	public bool _is_Screen_4_3_Aspect = false;
	
	private Transform		_ui_Root;
	private UIBasePanel		_rootPanel;
	private UIConfirm		_uiConfirm;
	private UIBasePanel		_eventPanel;
	private UIBasePanel		_rootEventPanel;
	private UIBasePanel		_basePanel;
	private GameObject		_sideImage;
	
	/// <summary>
	/// Resource folders searched in order by FindUIPrefab.
	/// </summary>
	private string[]		_ui_Dics = new string[]{ "prefabs/ui" };
	/// <summary>
	/// A single builder reused for every path, to avoid allocating a new string builder on each
	/// lookup.
	/// </summary>
	private StringBuilder	_sb = new StringBuilder();
	/// <summary>
	/// Popups opened over the base panel; only the top one may be closed.
	/// </summary>
	private Stack<UIBasePanel>	_stackPanel = new Stack<UIBasePanel>();
	/// <summary>
	/// Only prefabs that were found are cached. A missing name is searched again with
	/// Resources.Load on every call.
	/// </summary>
	private Dictionary<string, GameObject>	_panelPrefabs = new Dictionary<string, GameObject>();
	
	public Camera UI_Camera
	{ 
		get { return _ui_Camera; }
	}

	// Use this for initialization
	public void Awake()
	{
		// Falls back to NGUI's main UI camera and takes the camera's parent as the root, so the
		// inspector fields are optional.
		if( null == _ui_Camera )
			_ui_Camera = UICamera.mainCamera;
		
		if( null == _ui_Root && null != _ui_Camera )
			_ui_Root = _ui_Camera.transform.parent;
		
		createSideImage();
	}
	private void createSideImage()
	{
		GameObject sideImg = null;
		// Destroys any existing side image first, so repeated calls such as EndStoryMode never
		// leave two side images.
		if ( null != _sideImage )
			Destroy( _sideImage );
		_sideImage = null;
		
		if ( false == _is_Screen_4_3_Aspect )
			sideImg = FindUIPrefab( "UISideImage" );
		else
			sideImg = FindUIPrefab( "UISideImage2" );
		
		if( null != sideImg )
			_sideImage = GameObjectHelper.AddChild( UI_Root, sideImg );
	}
	public void StartStoryMode()
	{
		if ( null != _sideImage )
			Destroy( _sideImage );
		_sideImage = null;
		
		GameObject sideImg = FindUIPrefab( "UISideImage2" );
		if( null != sideImg )
			_sideImage = GameObjectHelper.AddChild( UI_Root, sideImg );
		
		// Each camera is switched only if it exists and carries a CameraResolution component.
		if ( null != _ui_Camera	&& null != _ui_Camera.GetComponent<CameraResolution>() )
			_ui_Camera.GetComponent<CameraResolution>().SetStoryMode(true);
		if ( null != _ui_Back_Camera && null != _ui_Back_Camera.GetComponent<CameraResolution>() )
			_ui_Back_Camera.GetComponent<CameraResolution>().SetStoryMode(true);
	}
	public void EndStoryMode()
	{
		// Rebuilds the side image from the aspect flag, undoing the forced UISideImage2 of story
		// mode.
		createSideImage();
		
		if ( null != _ui_Camera && null != _ui_Camera.GetComponent<CameraResolution>() )
			_ui_Camera.GetComponent<CameraResolution>().SetStoryMode(false);
		if ( null != _ui_Back_Camera && null != _ui_Back_Camera.GetComponent<CameraResolution>() )
			_ui_Back_Camera.GetComponent<CameraResolution>().SetStoryMode(false);
	}

	public Transform UI_Root
	{
		get { return _ui_Root; }
	}
	
	//-------------------------------------------------
	//Panel
	//-------------------------------------------------
	
	public GameObject FindUIPrefab( string name )
	{
		GameObject prefab = null;
		
		if( _panelPrefabs.TryGetValue( name, out prefab ) == false )
		{
			for( int i=0; i<_ui_Dics.Length; ++i )
			{
				// Clears the shared builder before each path. Example: folder "prefabs/ui" and
				// name "UIConfirm" give "prefabs/ui/UIConfirm".
				_sb.Length = 0;
				_sb.AppendFormat( "{0}/{1}", _ui_Dics[i], name );
				prefab = Resources.Load( _sb.ToString() ) as GameObject;

				if( prefab != null )
				{
					_panelPrefabs.Add( name, prefab );
					break;
				}
			}
		}

		return prefab;
	}
	
	void Update()
	{
		// ESC Event
		if ( Input.GetKeyDown( KeyCode.Escape ))
		{
			// Escape is handled in priority order, and the first layer that consumes it ends
			// processing: a missing or blocked InputManager, the root event panel, an open event
			// panel, a running tutorial, the confirm dialog, the top popup, the base panel, and
			// finally a game-state default.
			if ( true == SBehaviourSingleton<InputManager>.IsNull() || true == SBehaviourSingleton<InputManager>.Inst.IsBlockInput() )
				return;
			
			if( null != _rootEventPanel )
			{
				_rootEventPanel.ProcessEscapeEvent();
				return;
			}
			
			// While an event panel is open, Escape does nothing.
			if( null != _eventPanel )
				return;
			
			if( World.Inst.GetUser() != null )
			{
				if( World.Inst.GetUser().GetTutorialStep() != eTutorialStep.None )
					return;
			}
			
			if ( null != _uiConfirm && _uiConfirm.gameObject.activeSelf )
			{
				_uiConfirm.Hide();
				return;
			}
			
			//팝업 떠잇는거 제거
			if( _stackPanel.Count > 0 )
			{
				ClosePopupPanel( _stackPanel.Peek() );
			}
			else
			{
				// The base panel gets a chance to consume Escape before the quit or menu default
				// runs.
				if ( null != _basePanel && _basePanel.ProcessEscapeEvent() )
					return;
				
				if ( true == SBehaviourSingleton<GameManager>.IsNull() )
					return;
		
				if ( SBehaviourSingleton<GameManager>.Inst.GameStage == GameManager.GameState.Lobby
					|| SBehaviourSingleton<GameManager>.Inst.GameStage == GameManager.GameState.Login )
				{
					OpenUIConfirm( eConfirmType.OkCancel, "txt_lobbyquit", () => { Application.Quit(); } );
				}
				else if ( SBehaviourSingleton<GameManager>.Inst.GameStage == GameManager.GameState.Stage )
				{
					// In a stage, Escape opens the battle menu unless the dungeon is already
					// cleared.
					if ( SBehaviourSingleton<StageManager>.Inst.GetStageState() != eStageState.DungeonSuccess )
						SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel().OnClickMenu();
				}
			}
		}
	}

	//------------------------------------------------
	//BasePanel
	//------------------------------------------------

	public T OpenRootPanel<T>() where T : UIBasePanel
	{
		// All popups, the base panel and the old root panel are destroyed before the prefab is
		// looked up, so a missing prefab still leaves these layers empty. Any event panel is left
		// in place.
		if( null != _basePanel )
		{
			foreach( UIBasePanel panel in _stackPanel )
			{
				panel.Close();
				DestroyObject( panel.gameObject );
			}
			
			_basePanel.Close();
			DestroyObject( _basePanel.gameObject );
			_basePanel = null;
		}
		
		_stackPanel.Clear();
		
		if( null != _rootPanel )
		{
			_rootPanel.Close();
			DestroyObject( _rootPanel.gameObject );
			_rootPanel = null;
		}

		T comp = null;
		string name = typeof(T).Name;
			
		GameObject prefab = FindUIPrefab( name );
		if( prefab == null )
		{
			return null;
		}
		
		comp = GameObjectHelper.AddChild<T>( UI_Root, prefab );
		_rootPanel = comp;
		
		comp.Open();
			
		return comp;
	}

	public T OpenBasePanel<T>() where T : UIBasePanel
	{
		T comp = null;
		string name = typeof(T).Name;

		// The prefab is looked up first, so a missing prefab returns null and leaves the current
		// screen untouched.
		GameObject prefab = FindUIPrefab( name );
		if( prefab == null )
		{
			return null;
		}
		
		if( null != _eventPanel )
		{
			// Closing the event panel reactivates the base panel and the top popup just before
			// they are destroyed below.
			CloseEventPanel();
		}

		if( null != _basePanel )
		{
			foreach( UIBasePanel panel in _stackPanel )
			{
				panel.Close();
				DestroyObject( panel.gameObject );
			}
			
			_basePanel.Close();
			DestroyObject( _basePanel.gameObject );
			_basePanel = null;
		}
		
		_stackPanel.Clear();
		
		comp = GameObjectHelper.AddChild<T>( UI_Root, prefab );
		
		comp.Open();
		
		//평소엔 여기에 붙여"준"다.
		_basePanel = comp;
		return comp;
	}

	/// <summary>
	/// Same as the parameterless overload, except that the arguments are passed to Open and an open
	/// event panel is not closed.
	/// </summary>
	public T OpenBasePanel<T>(params object[] args) where T : UIBasePanel
	{
		T comp = null;
		string name = typeof(T).Name;

		GameObject prefab = FindUIPrefab( name );
		if( prefab == null )
		{
			return null;
		}
		
		if( null != _basePanel )
		{
			foreach( UIBasePanel panel in _stackPanel )
			{
				panel.Close();
				DestroyObject( panel.gameObject );
			}
			
			_basePanel.Close();
			DestroyObject( _basePanel.gameObject );
			_basePanel = null;
		}
		
		_stackPanel.Clear();
		
		comp = GameObjectHelper.AddChild<T>( UI_Root, prefab );
		
		comp.Open( args );
		
		//평소엔 여기에 붙여"준"다.
		_basePanel = comp;
		return comp;
	}

	public void CloseBasePanel()
	{
		if( null != _basePanel )
		{
			foreach( UIBasePanel panel in _stackPanel )
			{
				panel.Close();
				DestroyObject( panel.gameObject );
			}
			
			_basePanel.Close();
			DestroyObject( _basePanel.gameObject );
			_basePanel = null;
		}
		_stackPanel.Clear();
	}

	//EventPanel의 경우 BasePanel위에 또다른 Scene형태의 Panel을 Open때 쓰여진다.
	public T OpenEventPanel<T>() where T : UIBasePanel
	{
		T comp = null;
		string name = typeof(T).Name;

		GameObject prefab = FindUIPrefab( name );
		if( prefab == null )
		{
			return null;
		}

		//BasePanels
		foreach( UIBasePanel panel in _stackPanel )
		{
			panel.gameObject.SetActive( false );
		}
		
		if ( null != _basePanel )
		{
			_basePanel.gameObject.SetActive( false );
		}

		// Only one event panel exists at a time; a previous one is closed and destroyed.
		if( null != _eventPanel )
		{
			_eventPanel.Close();
			DestroyObject( _eventPanel.gameObject );
			_eventPanel = null;
		}
		
		comp = GameObjectHelper.AddChild<T>( UI_Root, prefab );
		
		comp.Open();

		//평소엔 여기에 붙여"준"다.
		_eventPanel = comp;
		return comp;
	}

	//EventPanel의 경우 BasePanel위에 또다른 Scene형태의 Panel을 Open때 쓰여진다.
	public T OpenEventPanel<T>(params object[] args) where T : UIBasePanel
	{
		T comp = null;
		string name = typeof(T).Name;

		GameObject prefab = FindUIPrefab( name );
		if( prefab == null )
		{
			return null;
		}

		//BasePanels
		foreach( UIBasePanel panel in _stackPanel )
		{
			panel.gameObject.SetActive( false );
		}
		
		if ( null != _basePanel )
		{
			_basePanel.gameObject.SetActive( false );
		}

		if( null != _eventPanel )
		{
			_eventPanel.Close();
			DestroyObject( _eventPanel.gameObject );
			_eventPanel = null;
		}
		
		comp = GameObjectHelper.AddChild<T>( UI_Root, prefab );
		
		comp.Open( args );

		//평소엔 여기에 붙여"준"다.
		_eventPanel = comp;
		return comp;
	}

	
	//EventPanel의 경우 BasePanel위에 또다른 Scene형태의 Panel을 Open때 쓰여진다.
	public void CloseEventPanel()
	{
		if( null == _eventPanel )
			return;
		
		_eventPanel.Close();
		DestroyObject( _eventPanel.gameObject );
		_eventPanel = null;
		
		if ( null != _basePanel )
		{
			_basePanel.gameObject.SetActive( true );
		}
		
		// Only the top popup is reactivated. Lower popups hidden by OpenEventPanel stay inactive.
		if( _stackPanel.Count > 0 )
		{
			_stackPanel.Peek().gameObject.SetActive( true );
		}
	}
	
	
	//RootEventPanel의 경우 다른 Panel들을 모두 숨기고 화면 맨앞으로 온다. -_- 의도적!
	public T OpenRootEventPanel<T>() where T : UIBasePanel
	{
		T comp = null;
		string name = typeof(T).Name;

		GameObject prefab = FindUIPrefab( name );
		if( prefab == null )
		{
			return null;
		}

		//BasePanels
		foreach( UIBasePanel panel in _stackPanel )
		{
			panel.gameObject.SetActive( false );
		}
		
		if ( null != _basePanel )
		{
			_basePanel.gameObject.SetActive( false );
		}
		
		//EventPanels
		if( null != _eventPanel )
		{
			_eventPanel.gameObject.SetActive( false );
		}
		
		//RootPanel
		if ( null != _rootPanel )
		{
			_rootPanel.gameObject.SetActive( false );
		}
		
		comp = GameObjectHelper.AddChild<T>( UI_Root, prefab );
		comp.Open();

		//평소엔 여기에 붙여"준"다.
		_rootEventPanel = comp;
		
		return comp;
	}
	
	
	//RootEventPanel의 경우 다른 Panel들을 모두 숨기고 화면 맨앞으로 온다. -_- 의도적!
	public void CloseRootEventPanel()
	{
		if( null == _rootEventPanel )
			return;
		
		_rootEventPanel.Close();
		DestroyObject( _rootEventPanel.gameObject );
		_rootEventPanel = null;
		
		
		//RootPanel
		if ( null != _rootPanel )
		{
			_rootPanel.gameObject.SetActive( true );
		}
		
		//EventPanels
		if( null != _eventPanel )
		{
			_eventPanel.gameObject.SetActive( true );
		}
		else
		{
			//BasePanel
			if ( null != _basePanel )
			{
				_basePanel.gameObject.SetActive( true );
			}
	
			if( _stackPanel.Count > 0 )
			{
				_stackPanel.Peek().gameObject.SetActive( true );
			}
		}
	}
	
	
	//------------------------------------------------
	//PopUpPanel
	//------------------------------------------------
	
	public T OpenPopUpPanel<T>() where T : UIBasePanel
	{
		T comp = null;
		string name = typeof(T).Name;
			
		GameObject prefab = FindUIPrefab( name );
		if( prefab == null )
		{
			return null;
		}
		
		comp = GameObjectHelper.AddChild<T>( UI_Root, prefab );
		// The panel is pushed before Open, so during its own Open it is already the top of the
		// stack.
		_stackPanel.Push( comp );
		
		comp.Open();
		
		Vector3 pos = comp.transform.localPosition;
		// The popup is moved to z -100, and the confirm dialog uses -200, so each layer has its
		// own depth.
		pos.z = -100.0f;
		comp.transform.localPosition = pos;
			
		return comp;
	}
	
	//상위의 Panel만 Close할 수 있도록...!!
	public void ClosePopUpPanel( UIBasePanel targetPanel )
	{
		if( _stackPanel.Count <= 0 )
		{
			return;
		}

		// Only the top popup may close. Any other panel is logged and ignored, which keeps the
		// stack order intact.
		if( false == object.ReferenceEquals( targetPanel, _stackPanel.Peek() ) )
		{
			Debug.LogError( string.Format ("This Panel is Not Top Panel : {0}", targetPanel.name) );
			return;
		}

		UIBasePanel pop = _stackPanel.Pop();
		pop.Close();
		DestroyObject( pop.gameObject );
		pop = null;
	}

	//--
	//Confirm
	//--

	public	void	OpenUIConfirm( eConfirmType confirmType, string gameTextSid, System.Action clickAction = null )
	{
		// Looks up the display text by its game text id, then uses the same path as
		// OpenUIConfirmText.
		string text = DataManager.GetGameText( gameTextSid );
		
		OpenUIConfirmText( confirmType, text, clickAction );
	}
	
	public	void	OpenUIConfirmText( eConfirmType confirmType, string text, System.Action clickAction )
	{
		// The dialog is created once and reused; later calls only Show it again with new content.
		if( null == _uiConfirm )
		{
			GameObject prefab = FindUIPrefab("UIConfirm");
			if( prefab == null )
			{
				return;
			}
		
			_uiConfirm = GameObjectHelper.AddChild<UIConfirm>( UI_Root, prefab );
			Vector3 pos = _uiConfirm.transform.localPosition;
			pos.z = -200.0f;
			_uiConfirm.transform.localPosition = pos;
		}

		_uiConfirm.Show( confirmType, text, clickAction );
	}
	
	/// <summary>
	/// An animated version of ClosePopUpPanel. The panel is popped at once, but it is destroyed and
	/// the panels below are reactivated only when the close animation calls back.
	/// </summary>
	public void ClosePopupPanel( UIBasePanel target )
	{
		if( _stackPanel.Count <= 0 )
		{
			return;
		}

		if( false == object.ReferenceEquals( target, _stackPanel.Peek() ) )
		{
			Debug.LogError( string.Format ("This Panel is Not Top Panel : {0}", target.name) );
			return;
		}
	
		UIBasePanel panel = _stackPanel.Pop();
		panel.CloseAnimation( () =>
		{
			panel.Close();
			DestroyObject( panel.gameObject );
			panel = null;
			
			if ( null != _basePanel )
			{
				_basePanel.gameObject.SetActive( true );
			}
			
			if( _stackPanel.Count > 0 )
			{
				_stackPanel.Peek().gameObject.SetActive( true );
			}
		} );
	}
	
	//최상위 PopUpPanel이 해당 타입인지 확인
	public bool IsOpenedBasePanel( System.Type panelType )
	{
		if( _stackPanel.Count <= 0 )
		{
			return false;
		}
		
		UIBasePanel panel = _stackPanel.Peek();
		if( null == panel )
		{
			return false;
		}
		
		// Checks the top popup, not the base panel. Only type names are compared, so types with
		// the same name in different namespaces count as equal. It returns false when no popup is
		// open.
		return (panel.GetType().Name == panelType.Name);
	}
}

/// <summary>
/// Adds no members, so it behaves exactly like UIManager under a shorter type name.
/// </summary>
public class UI : UIManager
{
}
