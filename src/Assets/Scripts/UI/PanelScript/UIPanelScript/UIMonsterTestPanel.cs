/*
 * Monster preview panel: it spawns a fixed test unit as a target, spawns the monster chosen by
 * _MonsterDataID on request, and plays that monster's attack and skill animations and effects from
 * button handlers. _useSkillSlotType acts as a lock: each attack handler sets it and refuses to
 * start while it is not None, and AnimationEndHandler clears it when track 3 or 4 finishes. The
 * Spine hit event on those tracks then plays the hit effect on the monster for heal and buff
 * skills, or the hit animation and effect on the unit otherwise. The buttons do nothing until
 * OnClickCreateMon has spawned a monster.
 */
using UnityEngine;
using Spine;

public class UIMonsterTestPanel : UIBasePanel
{
    /// <summary>
    /// Table id that is looked up when a monster is created; it is set in the inspector.
    /// </summary>
    public int              _MonsterDataID;
    public GameObject		_HitEffectPrefab;
    public Transform        _BattleRootNode;
    public Transform         _SpawnMonsterNode;

    /// <summary>
    /// State for the currently spawned monster. _dtSkill is the skill table row of the last started
    /// attack and is read by the hit event.
    /// </summary>
    DTMonster				_dtMonster;
    BattleMonster           _monster;
    BattleUnit              _unit;
    eSkillSlotType          _useSkillSlotType;
	DTSkill					_dtSkill;

	// Use this for initialization
	void Start () 
	{
		//1. Input Setting
		InputManager.Inst.State = eInputState.NORMAL;

        // The test unit is spawned under the first unit spawn node, and its BattleUnit sits on the
        // child named root.
        GameObject charResource = Resources.Load<GameObject>("character/HO_LARC_UI");
        GameObject unitObj = GameObjectHelper.AddChild(StageManager.Inst._UnitSpawnNodeList[0], charResource);
		Transform unitNode = unitObj.transform.FindChild("root");
        _unit = unitNode.GetComponent<BattleUnit>();
        _unit.ParentNode = unitObj;


        // 2. data Loading
        DataManager.LoadData();
	}
	
	public override void Open()
	{

	}

	public override void Close()
	{

	}

	public void OnClickCreateMon()
    {
		// An unknown id logs an error and leaves any previous monster in place.
		_dtMonster = DataManager.GetDTMonster(_MonsterDataID);
		if(null == _dtMonster)
		{
			Log.Error(LogModule.MonsterTest, "UIMonsterTestPanel::OnClickCreateMon Error : Invalid dtMonster");
			return;
		}

        //2. Monster를 생성.
        if (null != _monster)
        {
            // Destroying ParentNode removes the whole spawned object, not only the root child.
            Destroy(_monster.ParentNode);
            _monster = null;
        }

        // Clears the lock so the new monster can attack even if the old one's animation never
        // ended.
        _useSkillSlotType = eSkillSlotType.None;

		GameObject monsterResource = Resources.Load<GameObject>(_dtMonster.Prefab);
		GameObject monsterObj = GameObjectHelper.AddChild(_BattleRootNode, monsterResource);
		monsterObj.transform.position = _SpawnMonsterNode.position;
		Transform monsterNode = monsterObj.transform.FindChild("root");
		_monster = monsterNode.GetComponent<BattleMonster>();
        _monster.InitTesterMonster();

		// 3. Event 등록
		_monster.ParentNode = monsterObj;
        // Both handlers are attached to the new skeleton's animation state, so hit events and
        // animation ends come from this monster.
        _monster._SkeletonAnimation.state.Event += AnimationEventHandler;
        _monster._SkeletonAnimation.state.End += AnimationEndHandler;
    }


    public void OnClickAttack()
    {
        if (null == _monster)
            return;
        if (eSkillSlotType.None != _useSkillSlotType)
            return;

        // Attack uses track 3 and skills use track 4; AnimationEndHandler relies on these track
        // numbers to release the lock.
        _monster._SkeletonAnimation.state.SetAnimation(3, "attack", false);
        if (null != _monster._AttackShootEffectRes)
            _monster.PlayEffect(_monster._AttackShootEffectRes, _monster._AttackSocket, true);

        _useSkillSlotType = eSkillSlotType.Default;
        _dtSkill = DataManager.GetDTSkill( _dtMonster.DefaultSkillID );
    }

    public void OnClickSkill1()
    {
        if (null == _monster)
            return;
        if (eSkillSlotType.None != _useSkillSlotType)
            return;

        if (null != _monster._Skill1AttackShootEffectRes)
            _monster.PlayEffect(_monster._Skill1AttackShootEffectRes, _monster._AttackSocket, true);

        _useSkillSlotType = eSkillSlotType.Slot1;

        // A monster without a skill1 animation falls back to attack, still on track 4, so the
        // skill slot and skill data are kept.
        if (null == _monster._SkeletonAnimation.skeletonDataAsset.GetSkeletonData(false).FindAnimation("skill1"))
            _monster._SkeletonAnimation.state.SetAnimation(4, "attack", false);
        else
            _monster._SkeletonAnimation.state.SetAnimation(4, "skill1", false);

        _dtSkill = DataManager.GetDTSkill(_dtMonster.SkillID1);
    }

    public void OnClickSkill2()
    {
        if (null == _monster)
            return;
        if (eSkillSlotType.None != _useSkillSlotType)
            return;

        if (null != _monster._Skill2AttackShootEffectRes)
            _monster.PlayEffect(_monster._Skill2AttackShootEffectRes, _monster._AttackSocket, true);

        _useSkillSlotType = eSkillSlotType.Slot2;

        if (null == _monster._SkeletonAnimation.skeletonDataAsset.GetSkeletonData(false).FindAnimation("skill2"))
            _monster._SkeletonAnimation.state.SetAnimation(4, "attack", false);
        else
            _monster._SkeletonAnimation.state.SetAnimation(4, "skill2", false);

        _dtSkill = DataManager.GetDTSkill(_dtMonster.SkillID2);
    }

	public void OnClickDamage()
	{
        if (null == _monster)
            return;

		// The hit reaction plays on track 2 and does not touch the lock, so it can play during an
		// attack.
		_monster._SkeletonAnimation.state.SetAnimation(2, "hit", false);
		if(null != _HitEffectPrefab)
			_monster.PlayEffect(_HitEffectPrefab, null, true);
        _monster.PlayDamageColor(false);
    }

    public void AnimationEndHandler(Spine.AnimationState state, int trackIndex)
    {
        switch (trackIndex)
        {
            case 3: _useSkillSlotType = eSkillSlotType.None; break;
            case 4: _useSkillSlotType = eSkillSlotType.None; break;
        }
    }

    public void AnimationEventHandler(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (trackIndex)
        {
            //attack
            case 3:
            //skill
            case 4:
                {
                    // Only the event named hit matters; other events on tracks 3 and 4 are
                    // ignored.
                    if (e.Data.Name != "hit")
                        return;

					if(null == _dtSkill)
					{
						Log.Error(LogModule.MonsterTest, "UIMonsterTestPanel::AnimationEventHandler Error : Invalid dtSkill");
						return;
					}

					// Heal and Buff play the hit effect on the monster itself. Every other skill
					// type plays the hit animation on track 1 of the test unit and the effect on
					// the unit.
					switch(_dtSkill.SkillType)
					{
						case eSkillType.Heal:
						case eSkillType.Buff:
						{
							switch (_useSkillSlotType)
							{
								case eSkillSlotType.Default:
								{
									if (null != _monster._AttackHitEffectRes)
										_monster.PlayEffect(_monster._AttackHitEffectRes, null, true);
								}
								break;
								case eSkillSlotType.Slot1:
								{
									if (null != _monster._Skill1AttackHitEffectRes)
										_monster.PlayEffect(_monster._Skill1AttackHitEffectRes, null, true);
								}
								break;
								case eSkillSlotType.Slot2:
								{
									if (null != _monster._Skill2AttackHitEffectRes)
										_monster.PlayEffect(_monster._Skill2AttackHitEffectRes, null, true);
								}
								break;
							}
						}
						break;
						default:
						{
							switch (_useSkillSlotType)
							{
								case eSkillSlotType.Default:
								{
									_unit._SkeletonAnimation.state.SetAnimation(1, "hit", false);
									if (null != _monster._AttackHitEffectRes)
										_unit.PlayEffect(_monster._AttackHitEffectRes, null, true);
								}
								break;
								case eSkillSlotType.Slot1:
								{
									_unit._SkeletonAnimation.state.SetAnimation(1, "hit", false);
									if (null != _monster._Skill1AttackHitEffectRes)
										_unit.PlayEffect(_monster._Skill1AttackHitEffectRes, null, true);
								}
								break;
								case eSkillSlotType.Slot2:
								{
									_unit._SkeletonAnimation.state.SetAnimation(1, "hit", false);
									if (null != _monster._Skill2AttackHitEffectRes)
										_unit.PlayEffect(_monster._Skill2AttackHitEffectRes, null, true);
								}
								break;
							}
						}
						break;
					}
                }
                break;
        }
    }
}
