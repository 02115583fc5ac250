/*
 * Spawns a unit as the caster in Awake. On each enable it instantiates _SkillPrefab and drives
 * whichever of the Skill, TrapShow, PotionShow, TreasureShow and EffectShow components it carries,
 * with _TargetMonster as the only target. The skill path builds its SkillParam by hand and
 * destroys the spawned object in its completion callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class TesterSkillTarget : MonoBehaviour {
	public GameObject _UnitPrefab;
	public BattleMonster _TargetMonster;
	public GameObject _SkillPrefab;
	public UISprite _Sprite;
	private BattleUnit _ownerUnit;

	void Awake()
	{
		GameObject go = GameObjectHelper.AddChild( SBehaviourSingleton<StageManager>.Inst._UnitSpawnNodeList[0], _UnitPrefab );
		// Expects the unit prefab to have a child named root that holds the BattleUnit; ParentNode
		// points back to the spawned top object.
		Transform charTransform = go.transform.FindChild("root");
		_ownerUnit = charTransform.GetComponent<BattleUnit>();
		_ownerUnit.ParentNode = go;
		_ownerUnit.InitializeUnit(0, 1);	// 유닛 1 (unit_01_battle) 스탯
		_TargetMonster.InitTesterMonster();	// 몬스터 1 (mon_001) 테스트 스탯
	}

	void Update () {
	}

	/// <summary>
	/// Unity calls Awake before the first OnEnable, so _ownerUnit is already set; each re-enable
	/// spawns another skill object.
	/// </summary>
	void OnEnable()
	{
		GameObject go = GameObjectHelper.AddChild( SBehaviourSingleton<StageManager>.Inst._BattleRootNode, _SkillPrefab );

		// Reset on every enable, so damage from an earlier run does not carry over.
		_TargetMonster.HP = 1000000000;

		List<BattleActor> targetList = new List<BattleActor>();
		targetList.Add(_TargetMonster);

		// The destroy in the callback is the only cleanup here; objects driven only by the other
		// components are left in the scene.
		Skill skillCom = go.GetComponent<Skill>();
		if( null != skillCom )
		{			
			DTSkillCard dtSkillCard = new DTSkillCard();
			dtSkillCard.ID = 1;
			DTSkill dtSkill = new DTSkill();
			dtSkill.ID = 1;
			dtSkill.SkillType = eSkillType.NormalAttack;
			dtSkill.SkillPowerStat = eStat.ATT;
			SkillParam skillParam;
			skillParam.dtSkillCard = dtSkillCard;
			skillParam.dtSkill = dtSkill;
			skillParam.skillLevel = 1;
			skillParam.comboResult = null;
			skillCom.Play(_ownerUnit, targetList, ref skillParam, () =>
			              {
				GameObject.Destroy(go);
			});
		}

		TrapShow trapShowCom = go.GetComponent<TrapShow>();
		if( null != trapShowCom )
		{
			// Trap and potion each get a hand-built event with EffectValue 0.01 and no modifier,
			// and their Play coroutine is started by name.
			DTDungeonEvent dtDungeonEvent = new DTDungeonEvent();
			dtDungeonEvent.ID = 1;
			dtDungeonEvent.DungeonEventType = eDungeonEventType.Trap;
			dtDungeonEvent.EffectValue = 0.01f;
			dtDungeonEvent.ModifierType = eModifierType.None;

			trapShowCom.Initialize(dtDungeonEvent, targetList, true, false);
			trapShowCom.StartCoroutine("Play");
		}

		PotionShow potionShowCom = go.GetComponent<PotionShow>();
		if( null != potionShowCom )
		{
			DTDungeonEvent dtDungeonEvent = new DTDungeonEvent();
			dtDungeonEvent.ID = 1;
			dtDungeonEvent.DungeonEventType = eDungeonEventType.Potion;
			dtDungeonEvent.EffectValue = 0.01f;
			dtDungeonEvent.ModifierType = eModifierType.None;
			
			potionShowCom.Initialize(dtDungeonEvent, targetList);
			potionShowCom.StartCoroutine("Play");
		}

		TreasureShow treasureShowCom = go.GetComponent<TreasureShow>();
		if( null != treasureShowCom )
		{
			treasureShowCom.InitGear(2);
		}

		EffectShow effectShowCom = go.GetComponent<EffectShow>();
		if( null != effectShowCom )
		{
			effectShowCom.StartCoroutine("Play");
		}

	}

}
