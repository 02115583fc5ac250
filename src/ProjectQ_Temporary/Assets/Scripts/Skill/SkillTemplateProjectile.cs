/*
 * Runs a timed skill presentation as a coroutine. Play stores the caster, targets, skill data and
 * completion callback, then playSkillEffect advances a timer by frame time until _SkillPlayTime is
 * reached. On each frame it fires every inspector-configured entry whose ApplyTime has arrived: a
 * single UI cut-in, visual effects placed per target, over an area, aimed at a target or on a
 * target's row, projectiles launched at each monster target, and camera shakes. Each entry's flag
 * marks it done so it fires once, and the caster's skill animation waits for the cut-in's
 * lifetime. When the timer runs out the callback runs, the combo display is hidden and the
 * animation stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillTemplateProjectile : Skill
{
	public enum eProjectileTargetType
	{
		TargetOne = 0x1,
	}

	/// <summary>
	/// One visual effect entry, timed in seconds from the start of playback; IsPlayed is hidden
	/// from the inspector and set by the loop so the entry fires once.
	/// </summary>
	[System.Serializable]
	public class SkillEffectInfo
	{
		public GameObject EffectRes;
		public float ApplyTime;
		public eSkillEffectTargetType SkillEffectTargetType;
		public AudioClip SoundClip;

		[HideInInspector]
		public bool IsPlayed;
		public SkillEffectInfo()
		{
			EffectRes = null;
			ApplyTime = 0f;
			SkillEffectTargetType = eSkillEffectTargetType.TargetOne;
			SoundClip = null;
			IsPlayed = false;
		}
	}

	/// <summary>
	/// One projectile volley: at ApplyTime a copy of ProjectileRes is spawned and fired at every
	/// monster in the target list.
	/// </summary>
	[System.Serializable]
	public class ProjectileApplyInfo
	{
		public float ApplyTime;
		public GameObject ProjectileRes;
		public AudioClip SoundClip;

		[HideInInspector]
		public bool IsApplyed;
		public ProjectileApplyInfo()
		{
			ApplyTime = 0f;
			ProjectileRes = null;
			SoundClip = null;
			IsApplyed = false;
		}
	}

	/// <summary>
	/// One camera shake, triggered once when playback time reaches ApplyTime.
	/// </summary>
	[System.Serializable]
	public class CameraShakeInfo
	{
		public float ApplyTime;
		public float Duration;
		public float ShakeAmount;

		[HideInInspector]
		public bool IsApplyed;
		public CameraShakeInfo()
		{
			ApplyTime = 0f;
			Duration = 0f;
			ShakeAmount = 0f;
		}
	}

	/// <summary>
	/// Optional cut-in effect; the lifetime of its EffectObject delays the caster's skill
	/// animation.
	/// </summary>
	public GameObject _UIEffectRes;
	public SkillEffectInfo[] _SkillEffectInfoList;
	public ProjectileApplyInfo[] _ProjectileApplyInfoList;
	public CameraShakeInfo[] _CameraShakeInfoList;
	/// <summary>
	/// Total playback length in seconds; an entry whose ApplyTime is at or beyond it never fires,
	/// because the loop ends before the timer can reach it.
	/// </summary>
	public float _SkillPlayTime = 0f;

	private bool _isPlayedUIEffect = false;
	private BattleUnit _ownerUnit;
	private List<BattleActor> _targetList;
	private DTSkillCard _dtSkillCard;
	private DTSkill _dtSkill;
	private ComboResult _comboResult;
	private int _skillLevel;
	private System.Action _callBack;

	/// <summary>
	/// Copies the parameters into fields that the coroutine reads across frames; with a
	/// non-positive play time it logs and returns, and callBack is not called.
	/// </summary>
	public override void Play(BattleUnit ownerUnit, List<BattleActor> targetList, ref SkillParam skillParam, System.Action callBack)
	{
		_ownerUnit = ownerUnit;
		_targetList = targetList;
		_dtSkillCard = skillParam.dtSkillCard;
		_dtSkill = skillParam.dtSkill;
		_skillLevel = skillParam.skillLevel;
		_comboResult = skillParam.comboResult;
		_callBack = callBack;

		if ( _SkillPlayTime <= 0f )
		{
			Log.Error(LogModule.Skill, "SkillTemplateProjectile::Play Error : Invalid SkillPlayTime Name:{0}", name);
			return;
		}
		// Started by name, so the method must keep the name playSkillEffect.
		StartCoroutine("playSkillEffect");
	}

	IEnumerator playSkillEffect()
	{
		bool playSkillAnim = false;
		// Stays 0 when there is no cut-in, so the skill animation then starts on the first frame.
		float playSkillAnimTime = 0f;
		// Shown only when there is a combo result and a battle panel; the same condition hides it
		// again after the loop.
		if ( _comboResult != null && null != SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel() )
		{
			SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel()._UISkillCombo.ShowSkillCombo(_comboResult);
		}
		float playTime = 0f;
		// With _SkillPlayTime 1.0 at 60 frames per second the body runs about 60 times, and an
		// entry with ApplyTime 0.5 fires on the first frame whose accumulated time has reached
		// 0.5.
		while( playTime < _SkillPlayTime )
		{
			// EffectUI
			if ( null != _UIEffectRes && _isPlayedUIEffect == false )
			{
				// If the spawned cut-in has no EffectObject, it is destroyed and the whole
				// coroutine ends, which skips the callback and StopSkillAnim.
				GameObject uiEffectObj = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, _UIEffectRes);
				EffectObject uiEffectCom = uiEffectObj.GetComponent<EffectObject>();
				if ( null == uiEffectCom )
				{
					Log.Error(LogModule.Skill, "SkillTemplateProjectile::playSkillEffect Error : Invalid EffectObject Name:{0}", name);
					Destroy(uiEffectObj);
					yield break;
				}
				uiEffectCom.enabled = true;
				playSkillAnimTime = uiEffectCom._LifeTime;
				CutInCard cutInCard = uiEffectObj.GetComponent<CutInCard>();
				if ( null != cutInCard )
				{
					cutInCard.SetCard(_dtSkillCard);
				}

				_isPlayedUIEffect = true;
			}
			// Placed after the cut-in block so that a lifetime read on this frame already delays
			// the animation.
			if ( playSkillAnim ==false && playSkillAnimTime <= playTime )
			{
				playSkillAnim =true;
				_ownerUnit.PlaySkillAnim();
			}

			// SkillEffect
			if( _SkillEffectInfoList != null && 0 < _SkillEffectInfoList.Length )
			{
				for( int i = 0; i < _SkillEffectInfoList.Length; ++i )
				{
					// Entries with no resource are never flagged, so this check skips them again
					// on every frame.
					if( null == _SkillEffectInfoList[i].EffectRes )
						continue;
					if( _SkillEffectInfoList[i].IsPlayed == true )
						continue;
					if( playTime < _SkillEffectInfoList[i].ApplyTime )
						continue;

					// EffectGeneric
					switch ( _SkillEffectInfoList[i].SkillEffectTargetType )
					{
					case eSkillEffectTargetType.TargetOne :
						// Plays the effect on every target that is a BattleMonster; other actors
						// in the list are skipped.
						for(int targetIndex = 0; targetIndex < _targetList.Count; ++targetIndex)
						{
							BattleMonster monster = _targetList[targetIndex] as BattleMonster;
							if ( null == monster )
								continue;
							monster.PlayEffect(_SkillEffectInfoList[i].EffectRes);
						}
						break;
					case eSkillEffectTargetType.Area :
						{
							// One effect under the skill area node for the whole target group; a
							// null result ends the coroutine.
							EffectObject uiEffectCom = SBehaviourSingleton<EffectManager>.Inst.PlayEffect(_SkillEffectInfoList[i].EffectRes, SBehaviourSingleton<StageManager>.Inst._SkillAreaNode);
							if( null == uiEffectCom )
							{
								Log.Error(LogModule.Skill, "SkillTemplateProjectile::playSkillEffect Error : Invalid EffectObject2 Name:{0}", name);
								yield break;
							}
						}
						break;
					case eSkillEffectTargetType.TargetPierce :
						{
							// Uses only the first target; an empty list or a first target that is
							// not a monster leaves the switch, and the entry is still marked
							// played.
							if( null == _targetList || _targetList.Count <= 0 )
								break;
							BattleMonster monster = _targetList[0] as BattleMonster;
							if ( null == monster )
								break;
							EffectObject uiEffectCom = SBehaviourSingleton<EffectManager>.Inst.PlayEffect(_SkillEffectInfoList[i].EffectRes, SBehaviourSingleton<StageManager>.Inst._BattleRootNode);
							if( null == uiEffectCom )
							{
								Log.Error(LogModule.Skill, "SkillTemplateProjectile::playSkillEffect Error : Invalid EffectObject3 Name:{0}", name);
								yield break;
							}
							uiEffectCom.transform.position = SBehaviourSingleton<StageManager>.Inst.GetProjectileStartPos(monster.GetPosIndex());
							Vector3 targetPos = SBehaviourSingleton<StageManager>.Inst.GetMonsterDefaultSpawnPos(monster.GetPosIndex());
							// Atan(dx/dy) is the angle away from vertical: with dx 1 and dy 1 it
							// is 45°, and the rotation of -45° about Z turns the effect's up axis
							// toward +x, aiming it from its start slot at the monster's spawn
							// position.
							float radian = Mathf.Atan((targetPos.x-uiEffectCom.transform.position.x)/(targetPos.y-uiEffectCom.transform.position.y));
							uiEffectCom.transform.localRotation = Quaternion.Euler (0, 0, -radian*Mathf.Rad2Deg);
						}
						break;
					case eSkillEffectTargetType.TargetRow :
						{
							if( null == _targetList || _targetList.Count <= 0 )
								break;
							BattleMonster monster = _targetList[0] as BattleMonster;
							if ( null == monster )
								break;
							EffectObject uiEffectCom = SBehaviourSingleton<EffectManager>.Inst.PlayEffect(_SkillEffectInfoList[i].EffectRes, SBehaviourSingleton<StageManager>.Inst._BattleRootNode);
							if( null == uiEffectCom )
							{
								Log.Error(LogModule.Skill, "SkillTemplate::playSkillEffect Error : Invalid EffectObject4 Name:{0}", name);
								yield break;
							}
							// Keeps the effect's spawned x and z and moves only its y to the first
							// target's height.
							Vector3 pos = uiEffectCom.transform.position;
							pos.y = monster.transform.position.y;
							uiEffectCom.transform.position = pos;
						}
						break;
					}
					_SkillEffectInfoList[i].IsPlayed = true;
				}
			}

			// AttackInfo
			if( _ProjectileApplyInfoList != null && 0 < _ProjectileApplyInfoList.Length )
			{
				for( int i = 0; i < _ProjectileApplyInfoList.Length; ++i )
				{
					if( _ProjectileApplyInfoList[i].IsApplyed == true )
						continue;
					if( playTime < _ProjectileApplyInfoList[i].ApplyTime )
						continue;

					// True only for the last array entry, whatever order the entries fire in: with
					// three entries only index 2 passes true, to each of its projectiles.
					bool isLastAttack = i == _ProjectileApplyInfoList.Length - 1;

					for(int targetIndex = 0; targetIndex < _targetList.Count; ++targetIndex)
					{
						BattleMonster monster = _targetList[targetIndex] as BattleMonster;
						if ( null == monster )
							continue;

						// A prefab without a Projectile component is destroyed and ends the
						// coroutine, leaving any projectiles already fired in flight.
						GameObject projectileObj = GameObjectHelper.AddChild(SBehaviourSingleton<StageManager>.Inst._BattleRootNode, _ProjectileApplyInfoList[i].ProjectileRes);
						Projectile projectileCom = projectileObj.GetComponent<Projectile>();
						if( null == projectileCom )
						{
							Log.Error(LogModule.Skill, "SkillTemplateProjectile::playSkillEffect Error : Invalid projectileObj Name:{0}", name);
							Destroy(projectileObj);
							yield break;
						}						
						// Each field of this uninitialized struct local has to be assigned before
						// it can be passed by ref.
						SkillParam skillParam;
						skillParam.dtSkillCard = _dtSkillCard;
						skillParam.dtSkill = _dtSkill;
						skillParam.skillLevel = _skillLevel;
						skillParam.comboResult = _comboResult;
						projectileCom.Initialize(_ownerUnit, monster, ref skillParam, isLastAttack);
						projectileCom.Fire(monster._DefaultSocket.position);
					}

					_ProjectileApplyInfoList[i].IsApplyed = true;
				}
			}

			// Camera
			if( _CameraShakeInfoList != null && 0 < _CameraShakeInfoList.Length )
			{
				for( int i = 0; i < _CameraShakeInfoList.Length; ++i )
				{
					if( _CameraShakeInfoList[i].IsApplyed == true )
						continue;
					if( playTime < _CameraShakeInfoList[i].ApplyTime )
						continue;

					// Flagged before the StageManager check, so a shake due while no StageManager
					// exists is dropped, not retried.
					_CameraShakeInfoList[i].IsApplyed = true;

					if ( null != SBehaviourSingleton<StageManager>.Inst )
					{
						SBehaviourSingleton<StageManager>.Inst.PlayCameraShake(_CameraShakeInfoList[i].ShakeAmount, _CameraShakeInfoList[i].Duration);
					}
				}
			}

			// Advanced after processing, so the first frame sees playTime 0 and entries with
			// ApplyTime 0 fire at once.
			playTime += Time.deltaTime;
			yield return null;
		}

		// Runs before the combo is hidden and the animation is stopped.
		if( _callBack != null )
		{
			_callBack();
		}
		if ( _comboResult != null && null != SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel() )
		{
			SBehaviourSingleton<StageManager>.Inst.GetUIBattlePanel()._UISkillCombo.HideSkillCombo();
		}
		_ownerUnit.StopSkillAnim();
	}
}
