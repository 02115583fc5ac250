/*
 * Feeds experience items to a selected unit and animates the result. Awake binds four slots and
 * gives them the UnitEXP item ids, sorted by TypeValue in ascending order. A tap, or a held press
 * that repeats, sends a use-item request. Update then moves the exp gauge from its old fill toward
 * the unit's new ratio over a short time. When the gauge passes a level, it wraps and shows the
 * stat gain for 2 seconds. _isPlayExpGauge blocks new uses while the gauge moves, and the use
 * paths read _selectedUnit, so Show(unit) must come first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIUnitLevelUpTab : UIBase
{
	/// <summary>
	/// Slot count; Awake binds the children "Slot1" to "Slot4", and slots beyond the number of
	/// UnitEXP items keep the default itemDataId.
	/// </summary>
	public const int MAX_STATUE_COUNT = 4;

	/// <summary>
	/// A struct, so every field is written in place through _statueHolderList[i].
	/// </summary>
	public struct StatueHolder
	{
		public GameObject holder;
		public UISprite icon;
		public UILabel curCountLabel;
		public UILabel expLabel;
		public Animation anim;
		public int itemDataId;
	}

	/// <summary>
	/// Told about each unit switch through SetSelectUnit.
	/// </summary>
	public UIUnitUpgradePopUp _OwnerPanel;

	public GameObject _LevelUpEffect;
	public GameObject _StatueUseEffect;
	public Transform _StatueNode;


	// unit info
	public UITexture _UnitCardImg;
	public UILabel _UnitLevelLabel;
	public UILabel _UnitNameLabel;
	public UISprite _UnitAttributeIcon;
	public UISprite _UnitAttackStyleIcon;
	public UISprite _UnitIcon;
	public UILabel _UnitGaugeLevelLabel;
	public UISprite _UnitExpGauge;
	public UILabel _UnitGaugeCurExpLabel;
	public UILabel _UnitGaugeNeedExpLabel;

	public UILabel _UnitHpStatLabel;
	public UILabel _UnitAttStatLabel;
	public UILabel _UnitDefStatLabel;

	public UILabel _UnitHpUpStatLabel;
	public UILabel _UnitAttUpStatLabel;
	public UILabel _UnitDefUpStatLabel;


	// statue info
	private StatueHolder[] _statueHolderList = new StatueHolder[MAX_STATUE_COUNT];

	// psuedo data
	private Unit _selectedUnit;
	/// <summary>
	/// Seconds left before the "(+n)" stat labels hide; showAddStat sets it to 2 and Update counts
	/// it down.
	/// </summary>
	private float _statUpShowLeftTime;


	// internal data
	private bool _isHoldStatue;
	private int _holdStatueIndex;
	private int _holdStatueUseCount;
	private float _holdStatueUseLeftTime;


	// psuedo exp gauge
	private bool _isPlayExpGauge;
	private int _playExpGaugeUnitLevel;
	private float _playExpGaugeUnitExpValue;
	private float _playExpGaugeLeftTime;


	void Awake()
	{
		for (int i = 0; i < MAX_STATUE_COUNT; ++i)
		{
			_statueHolderList[i].holder = _StatueNode.FindChild(string.Format("Slot{0}", i + 1)).gameObject;

			Transform holder = _statueHolderList[i].holder.transform;
			_statueHolderList[i].icon = holder.FindChild("SmallCard").GetComponent<UISprite>();
			_statueHolderList[i].anim = holder.FindChild("SmallCard").GetComponent<Animation>();

			_statueHolderList[i].expLabel = holder.FindChild("EXP_txt").GetComponent<UILabel>();
			_statueHolderList[i].curCountLabel = _statueHolderList[i].icon.transform.FindChild("PieceCnt_txt").GetComponent<UILabel>();
		}


		// collect unit exp stone data
		Dictionary<int, DTItem> dtItems = DataManager.GetDTItemList();
		List<DTItem> dtItemList = new List<DTItem>();
		dtItemList.Clear();
		foreach (var KV in dtItems)
		{
			if (KV.Value.ItemType == eItemType.UnitEXP)
				dtItemList.Add(KV.Value);
		}
		// Puts the smallest exp item in the first slot, e.g. TypeValues 100, 500, 50 become 50,
		// 100, 500.
		dtItemList.Sort((DTItem lhs, DTItem rhs) =>
		{
			if (lhs.TypeValue < rhs.TypeValue)
				return -1;
			else
				return 1;
		});
		// Items beyond the fourth get no slot.
		for (int i = 0; i < _statueHolderList.Length; ++i)
		{
			if (dtItemList.Count <= i)
				break;

			_statueHolderList[i].itemDataId = dtItemList[i].ID;
		}
	}

	void Update()
	{
		// Counts down only while positive, so zero means no hide is pending.
		if (0.0f < _statUpShowLeftTime)
		{
			_statUpShowLeftTime -= Time.deltaTime;

			if (_statUpShowLeftTime <= 0.0f)
			{
				// hide after delay time
				_statUpShowLeftTime = 0.0f;
				hideAddStat();
			}
		}

		updatePlayExpGauge();

		if (_isHoldStatue)
		{
			_holdStatueUseLeftTime -= Time.deltaTime;

			if (_holdStatueUseLeftTime <= 0.0f)
			{
				useHoldStatue();
			}
		}
	}

	private void updatePlayExpGauge()
	{
		if (!_isPlayExpGauge)
			return;

		int needExpValue = Unit.GetUnitLevelUpNeedExp(_selectedUnit.GetLevel());
		int curExpValue = _selectedUnit.GetExp();

		// At max level the needed exp is 0, so the target is a full bar.
		float expValue = 1.0f;
		if (0 < needExpValue)
			expValue = (float)curExpValue / (float)needExpValue;

		int unitLevel = _selectedUnit.GetLevel();

		// 게이지 증가 계산
		float diff = expValue - _playExpGaugeUnitExpValue;
		if (_playExpGaugeUnitLevel < unitLevel)
			diff = diff + 1;
		// Spreads the rest of the distance evenly over the time left, so the bar lands on the
		// target as time runs out, e.g. 0.5 over 0.2s moves 2.5 per second.
		float inc = (diff / _playExpGaugeLeftTime);
		float deltaTime = Time.deltaTime;
		if (_playExpGaugeLeftTime < deltaTime)
			deltaTime = _playExpGaugeLeftTime;
		float frameExp = inc * Time.deltaTime;

		// 게이지 값설정
		_playExpGaugeLeftTime -= Time.deltaTime;
		_playExpGaugeUnitExpValue += frameExp;
		// Wraps once and jumps straight to the current level, so several levels gained in one use
		// show as one combined stat gain.
		if (1.0f <= _playExpGaugeUnitExpValue &&
			_playExpGaugeUnitLevel < unitLevel)
		{
			int upLevel = unitLevel - _playExpGaugeUnitLevel;
			_playExpGaugeUnitExpValue -= 1.0f;
			_playExpGaugeUnitLevel = unitLevel;

			// stat update
			showAddStat(upLevel);
			updateUnitInfo();

			SBehaviourSingleton<EffectManager>.Inst.PlayUIEffect(_LevelUpEffect, gameObject.transform);
		}

		_UnitExpGauge.fillAmount = _playExpGaugeUnitExpValue;

		// level up 했을때 보정
		if (_playExpGaugeLeftTime <= 0.0f)
		{
			_isPlayExpGauge = false;
			_playExpGaugeLeftTime = 0.0f;

			updateUnitInfo();
		}
	}

	private void useHoldStatue()
	{
		// 연출중에는 무시
		if (_isPlayExpGauge)
			return;

		// calculate deley
		_holdStatueUseCount++;
		if (_holdStatueUseCount < 5)
			_holdStatueUseLeftTime = 0.2f;
		else if (_holdStatueUseCount < 10)
			_holdStatueUseLeftTime = 0.1f;
		else
			_holdStatueUseLeftTime = 0.05f;

		User user = World.Inst.GetUser();
		// The timer is already reset, so a hold on an empty slot keeps polling at the current
		// rate.
		if (user.GetItemCount(_statueHolderList[_holdStatueIndex].itemDataId) <= 0)
			return;


		_isPlayExpGauge = true;
		_playExpGaugeUnitLevel = _selectedUnit.GetLevel();
		_playExpGaugeUnitExpValue = _UnitExpGauge.fillAmount;
		// The gauge run lasts as long as the next repeat delay, so each run ends about when the
		// next use is due.
		_playExpGaugeLeftTime = _holdStatueUseLeftTime;


		// Taken before the request and compared after it, to decide whether to play the level-up
		// sound.
		int curLevel = _selectedUnit.GetLevel();

		// request level up
		user.RequestUseItem(_statueHolderList[_holdStatueIndex].itemDataId, _selectedUnit);

		updateStatue();

		// Stop then Play restarts the slot animation from the start, even if it is still playing.
		_statueHolderList[_holdStatueIndex].anim.Stop();
		_statueHolderList[_holdStatueIndex].anim.Play();

		SBehaviourSingleton<EffectManager>.Inst.PlayUIEffect(_StatueUseEffect, _statueHolderList[_holdStatueIndex].icon.transform);

		if (curLevel < _selectedUnit.GetLevel())
		{
			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_LevelUp");
		}
	}

	/// <summary>
	/// Resets the stat-label timer and clears those labels before a new unit is shown.
	/// </summary>
	public void Show(Unit unit)
	{
		gameObject.SetActive(true);

		_statUpShowLeftTime = 0.0f;

		_selectedUnit = unit;
		updateUnitInfo();

		updateStatue();

		hideAddStat();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Moves to the next unit in the user's list and wraps from the last to the first; does nothing
	/// if the current unit is not in the list.
	/// </summary>
	public void OnClickUnitMoveRight()
	{
		User user = World.Inst.GetUser();

		List<Unit> unitList = user.GetUnitList();

		int curIndex = -1;
		for (int i = 0; i < unitList.Count; ++i)
		{
			if (unitList[i] == _selectedUnit)
			{
				curIndex = i;
				break;
			}
		}
		if (curIndex == -1)
			return;

		if (curIndex == unitList.Count - 1)
		{
			curIndex = 0;
		}
		else
		{
			++curIndex;
		}

		_selectedUnit = unitList[curIndex];

		// 그룹리스트 페이지 패니과 거리가 멀다.
		// upgrade panel에서 처리한다. 전달.
		_OwnerPanel.SetSelectUnit(_selectedUnit);

		updateUnitInfo();
	}

	/// <summary>
	/// Moves to the previous unit and wraps from the first to the last.
	/// </summary>
	public void OnClickUnitMoveLeft()
	{
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();

		int curIndex = -1;
		for (int i = 0; i < unitList.Count; ++i)
		{
			if (unitList[i] == _selectedUnit)
			{
				curIndex = i;
				break;
			}
		}
		if (curIndex == -1)
			return;

		if (curIndex == 0)
		{
			curIndex = unitList.Count - 1;
		}
		else
		{
			--curIndex;
		}

		_selectedUnit = unitList[curIndex];

		// 그룹리스트 페이지 패니과 거리가 멀다.
		// upgrade panel에서 처리한다. 전달.
		_OwnerPanel.SetSelectUnit(_selectedUnit);

		updateUnitInfo();
	}


	/// <summary>
	/// Gain is the per-level rise times the levels gained, e.g. HPRise 12 over 2 levels shows
	/// "(+24)".
	/// </summary>
	void showAddStat(int diffLevel)
	{
		DTUnit dt = _selectedUnit.GetDTUnit();
		if (dt == null)
			return;

		hideAddStat();
		_UnitHpUpStatLabel.gameObject.SetActive(true);
		_UnitAttUpStatLabel.gameObject.SetActive(true);
		_UnitDefUpStatLabel.gameObject.SetActive(true);

		_UnitHpUpStatLabel.text = string.Format("(+{0})", (dt.HPRise * diffLevel).ToString());
		_UnitAttUpStatLabel.text = string.Format("(+{0})", (dt.ATTRise * diffLevel).ToString());
		_UnitDefUpStatLabel.text = string.Format("(+{0})", (dt.DEFRise * diffLevel).ToString());

		_statUpShowLeftTime = 2.0f;
	}
	void hideAddStat()
	{
		_UnitHpUpStatLabel.gameObject.SetActive(false);
		_UnitAttUpStatLabel.gameObject.SetActive(false);
		_UnitDefUpStatLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// A single use with a fixed 0.2s gauge run; the slot is found by matching the sender to its
	/// icon object.
	/// </summary>
	public void OnClickStatue(UIAction uiAction)
	{
		// 연출중에는 무시
		if (_isPlayExpGauge)
			return;

		int index = -1;
		for (int i = 0; i < _statueHolderList.Length; ++i)
		{
			if (_statueHolderList[i].icon.gameObject == uiAction.gameObject)
			{
				index = i;
				break;
			}
		}
		if (index == -1)
			return;

		User user = World.Inst.GetUser();
		if (user.GetItemCount(_statueHolderList[index].itemDataId) <= 0)
			return;


		// A needed exp of 0 marks max level, so a confirm box is shown and no item is used.
		if (Unit.GetUnitLevelUpNeedExp(_selectedUnit.GetLevel()) == 0)
		{
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm,
				"txt_maxexp", null);
			return;
		}


		_isPlayExpGauge = true;
		_playExpGaugeUnitLevel = _selectedUnit.GetLevel();
		_playExpGaugeUnitExpValue = _UnitExpGauge.fillAmount;
		_playExpGaugeLeftTime = 0.2f;

		// request level up
		user.RequestUseItem(_statueHolderList[index].itemDataId, _selectedUnit);

		updateStatue();

		_statueHolderList[index].anim.Stop();
		_statueHolderList[index].anim.Play();

		SBehaviourSingleton<EffectManager>.Inst.PlayUIEffect(_StatueUseEffect, _statueHolderList[index].icon.transform);

		// _playExpGaugeUnitLevel still holds the level from before the request.
		if (_playExpGaugeUnitLevel < _selectedUnit.GetLevel())
		{
			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_LevelUp");
		}
	}

	/// <summary>
	/// Ignored while a hold is active; the first repeated use comes after 0.2s.
	/// </summary>
	public void OnHoldStatue(UIAction uiAction)
	{
		if (_isHoldStatue)
			return;

		int index = -1;
		for (int i = 0; i < _statueHolderList.Length; ++i)
		{
			if (_statueHolderList[i].icon.gameObject == uiAction.gameObject)
			{
				index = i;
				break;
			}
		}
		if (index == -1)
			return;

		_isHoldStatue = true;
		_holdStatueIndex = index;
		_holdStatueUseCount = 0;
		_holdStatueUseLeftTime = 0.2f;
	}
	public void OnHoldOutStatue(UIAction uiAction)
	{
		if (!_isHoldStatue)
			return;

		int index = -1;
		for (int i = 0; i < _statueHolderList.Length; ++i)
		{
			if (_statueHolderList[i].icon.gameObject == uiAction.gameObject)
			{
				index = i;
				break;
			}
		}
		if (index == -1)
			return;

		// A release over a different slot does not end the hold.
		if (index != _holdStatueIndex)
			return;

		_isHoldStatue = false;
		_holdStatueIndex = -1;
		_holdStatueUseCount = 0;
		_holdStatueUseLeftTime = 0.0f;
	}


	/// <summary>
	/// Copies the unit's current level, stats and exp into the labels, and also sets the gauge fill
	/// directly.
	/// </summary>
	void updateUnitInfo()
	{
		if (_selectedUnit == null)
			return;

		DTUnit dtUnit = _selectedUnit.GetDTUnit();
		Stat stat = new Stat();
		stat.InitializeUnitStat(_selectedUnit);

		_UnitCardImg.mainTexture = GameManager.Inst.LoadUnitCardTexure(dtUnit.Image);
		_UnitLevelLabel.text = string.Format("LV.{0}", _selectedUnit.GetLevel());
		_UnitNameLabel.text = dtUnit.UnitName;
		_UnitAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dtUnit.Attribute);
		_UnitAttackStyleIcon.spriteName = ContentsHelper.GetAttackStyleIcon(dtUnit.AttackStyle);

		_UnitHpStatLabel.text = string.Format("{0}", stat.BASE_HPMAX);
		_UnitAttStatLabel.text = string.Format("{0}", stat.BASE_ATT);
		_UnitDefStatLabel.text = string.Format("{0}", stat.BASE_DEF);

		int needExpValue = Unit.GetUnitLevelUpNeedExp(_selectedUnit.GetLevel());
		int curExpValue = _selectedUnit.GetExp();

		_UnitIcon.spriteName = dtUnit.Icon;
		_UnitGaugeLevelLabel.text = _UnitLevelLabel.text;
		if (needExpValue == 0)
		{
			_UnitGaugeCurExpLabel.text = "MAX";
			_UnitGaugeNeedExpLabel.text = "MAX";
		}
		else
		{
			_UnitGaugeCurExpLabel.text = curExpValue.ToString();
			_UnitGaugeNeedExpLabel.text = needExpValue.ToString();
		}

		if (needExpValue <= 0)
		{
			_UnitExpGauge.fillAmount = 1.0f;
		}
		else
		{
			// e.g. 30 exp of 120 needed gives a fill of 0.25.
			_UnitExpGauge.fillAmount = (float)curExpValue / (float)needExpValue;
		}
	}

	void updateStatue()
	{
		User user = World.Inst.GetUser();

		for (int i = 0; i < MAX_STATUE_COUNT; ++i)
		{
			DTItem dt = DataManager.GetDTItem(_statueHolderList[i].itemDataId);
			// Slots with no item data are hidden.
			if (dt == null)
			{
				_statueHolderList[i].holder.SetActive(false);
				continue;
			}

			int iconCount = user.GetItemCount(_statueHolderList[i].itemDataId);

			_statueHolderList[i].holder.SetActive(true);
			_statueHolderList[i].icon.spriteName = dt.Icon;
			_statueHolderList[i].expLabel.text = string.Format("{0} EXP", dt.TypeValue.ToString());

			_statueHolderList[i].curCountLabel.text = iconCount.ToString();
			// Slots with no items left are grayed out.
			if (iconCount == 0)
			{
				_statueHolderList[i].icon.color = Color.gray;
				_statueHolderList[i].curCountLabel.color = Color.gray;
			}
			else
			{
				_statueHolderList[i].icon.color = Color.white;
				_statueHolderList[i].curCountLabel.color = Color.white;
			}
		}
	}
}
