/*
 * Timed status effects on a battle actor. Three static factories build the subclass for a skill, a
 * trap or a ready-made buff, then set its owner, type, lifetime, level and value; a type they do
 * not handle gives null. InitializeModifier is not called here, so it must run after a factory has
 * set the owner and before PlayFx, which reads the effect name it sets. TickModifier counts the
 * lifetime down, fires TickApplyPerSec as whole seconds pass, and has the owner remove the
 * modifier at zero.
 */
using UnityEngine;

public abstract class Modifier
{
	public int _Level;
	public float _LifeTime;
	public eModifierType _ModifierType;
	/// <summary>
	/// For buff subclasses this is the skill power handed to AddStatPercent; for Cure it is the
	/// heal amount before truncation to int.
	/// </summary>
	public float _Value;

	public BattleActor _AttackerActor;
	public BattleActor _OwnerActor;
	public EffectRepeatObject _RepeatFx;
	public string _FxName;

	public abstract void InitializeModifier();

	/// <summary>
	/// Unhandled types return null without a log. casterActor is read only for Cure, and dtSkill
	/// only for Cure and ModifierBuff subclasses.
	/// </summary>
	public static Modifier CreateModifierBySkill( BattleActor casterActor, BattleActor ownerActor, eModifierType modifierType, float lifeTime, DTSkill dtSkill, int skillLevel, ComboResult comboResult = null ) {
		Modifier modifier = null;

		switch ( modifierType ) {
		case eModifierType.Burn:
			modifier = new ModifierBurn();
			break;
		case eModifierType.Bleed:
			modifier = new ModifierBleed();
			break;
		case eModifierType.Confusion:
			modifier = new ModifierConfusion();
			break;
		case eModifierType.Stone:
			modifier = new ModifierStone();
			break;
		case eModifierType.Freeze:
			modifier = new ModifierFreeze();
			break;
		case eModifierType.Cure:
			{
				modifier = new ModifierCure();

				float stat = 0;
				switch ( dtSkill.SkillPowerStat ) {
				case eStat.HP:
					stat = casterActor.HPMAX;
					break;
				case eStat.ATT:
					stat = casterActor.ATT;
					break;
				case eStat.DEF:
					stat = casterActor.DEF;
					break;
				default:
					stat = casterActor.ATT;
					break;
				} 

				// Power grows with level: SkillPower 0.2, SkillPowerAdd 0.05 and level 3 give 0.2
				// + 2 × 0.05 = 0.3, so a chosen stat of 100 gives _Value 30.
				float final = dtSkill.SkillPower + (float)( skillLevel - 1 ) * dtSkill.SkillPowerAdd;
				modifier._Value = stat * final;

				// A same-attribute target adds a Config share on top of the heal.
				if ( casterActor.GetActorAttribute() == ownerActor.GetActorAttribute() ) {
					modifier._Value = modifier._Value + modifier._Value * Config.ATTRIBUTE_SKILL_HEAL_UP;
				}
			}
			break;
		case eModifierType.ATDFUP:
			modifier = new ModifierBuffATDFUP();
			break;
		case eModifierType.ATUP:
			modifier = new ModifierBuffATUP();
			break;
		case eModifierType.DFUP:
			modifier = new ModifierBuffDFUP();
			break;
		case eModifierType.ATDFDOWN:
			modifier = new ModifierBuffATDFDOWN();
			break;
		case eModifierType.ATDOWN:
			modifier = new ModifierBuffATDOWN();
			break;
		case eModifierType.DFDOWN:
			modifier = new ModifierBuffDFDOWN();
			break;
		}
		
		if ( modifier == null ) {
			return null;
		}
		
		modifier._ModifierType = modifierType;
		modifier._OwnerActor   = ownerActor;
		modifier._LifeTime     = lifeTime;
		modifier._Level        = skillLevel;

		// A positive KeepTimeUp multiplies the lifetime, so 5 seconds × 1.5 gives 7.5; zero leaves
		// it unchanged.
		if ( null != comboResult && 0 < comboResult.GetComboEffectValue( eComboEffect.KeepTimeUp ) ) {
			Log.Debug( LogModule.Combo, "Modifier::CreateModifierBySkill : Combo KeepTimeUp Apply : DefaultValue:{0} AfterValue:{1}", modifier._LifeTime, modifier._LifeTime * comboResult.GetComboEffectValue( eComboEffect.KeepTimeUp ) );

			modifier._LifeTime = modifier._LifeTime * comboResult.GetComboEffectValue( eComboEffect.KeepTimeUp );
		}

		// ModifierCure derives from ModifierBuff, so it enters here too, but it keeps its
		// stat-based _Value.
		if ( modifier.IsBuffModifier() ) {
			float inputValue = dtSkill.SkillPower + (float) ( skillLevel - 1 ) * dtSkill.SkillPowerAdd;
			if ( modifierType != eModifierType.Cure ) {
				modifier._Value = inputValue;
			}

			// PowerUp also scales Cure's heal, since InitializeModifier reads _Value later.
			if ( null != comboResult && 0 < comboResult.GetComboEffectValue( eComboEffect.PowerUp ) ) {
				Log.Debug( LogModule.Combo, "Modifier::CreateModifierBySkill : Combo PowerUp Apply : DefaultValue:{0} AfterValue:{1}", modifier._Value, modifier._Value * comboResult.GetComboEffectValue( eComboEffect.PowerUp ) );

				modifier._Value = modifier._Value * comboResult.GetComboEffectValue( eComboEffect.PowerUp );
			}
		}
		
		return modifier;
	}

	/// <summary>
	/// Only the five damage-over-time types are accepted; they carry no value or combo scaling.
	/// </summary>
	public static Modifier CreateModifierByTrap( BattleActor ownerActor, eModifierType modifierType, float lifeTime, int level ) {
		Modifier modifier = null;
		
		switch ( modifierType ) {
		case eModifierType.Burn:
			modifier = new ModifierBurn();
			break;
		case eModifierType.Bleed:
			modifier = new ModifierBleed();
			break;
		case eModifierType.Confusion:
			modifier = new ModifierConfusion();
			break;
		case eModifierType.Stone:
			modifier = new ModifierStone();
			break;
		case eModifierType.Freeze:
			modifier = new ModifierFreeze();
			break;
		default:
			Log.Error( LogModule.Unit, "Modifier::CreateModifierByTrap Error : Invalid ModifierType : {0}", modifierType );
			return null;
		}
		
		if ( modifier == null ) {
			return null;
		}
		
		modifier._ModifierType = modifierType;
		modifier._OwnerActor   = ownerActor;
		modifier._LifeTime     = lifeTime;
		modifier._Level        = level;
		
		return modifier;
	}

	public static Modifier CreateModifierByBuff( BattleActor ownerActor, eModifierType modifierType, float modifierValue, float lifeTime ) {
		Modifier modifier = null;

		switch ( modifierType ) {
		case eModifierType.ATDFUP:
			modifier = new ModifierBuffATDFUP();
			break;
		case eModifierType.ATUP:
			modifier = new ModifierBuffATUP();
			break;
		case eModifierType.DFUP:
			modifier = new ModifierBuffDFUP();
			break;
		default:
			Log.Error( LogModule.Unit, "Modifier::CreateModifierByBuff Error : Invalid ModifierType : {0}", modifierType );
			return null;
		}
		
		if ( modifier == null ) {
			return null;
		}
		
		modifier._ModifierType = modifierType;
		modifier._OwnerActor   = ownerActor;
		modifier._LifeTime     = lifeTime;
		modifier._Value        = modifierValue;
		modifier._Level        = 1;
		
		return modifier;
	}

	public eModifierType GetModifierType () {
		return _ModifierType;
	}

	public virtual void Apply () {

	}

	public virtual void Finish () {

	}

	public virtual void TickApplyPerSec () {

	}
	
	/// <summary>
	/// A tick fires when the integer part drops: 3.2 minus 0.3 is 2.9, and 2 &lt; 3. A frame that
	/// skips several seconds fires once, and the frame reaching zero or below removes the modifier
	/// with no final tick.
	/// </summary>
	public void TickModifier ( float deltaTime ) {
		float prevLifeTime = _LifeTime;

		_LifeTime -= deltaTime;
		if ( _LifeTime > 0 ) {
			if ( (int)_LifeTime < (int)prevLifeTime ) {
				TickApplyPerSec();
			}
		} else {
			_OwnerActor.RemoveModifier( this );
		}
	}

	public virtual bool IsBuffModifier () {
		return false;
	}

	public void PlayFx () {
		if ( !ContainerHelper.IsNullOrEmpty( _FxName ) ) {
			this._RepeatFx = _OwnerActor.PlayRepeatEffect( _FxName );
		}
	}

	public void ClearFx () {
		if ( null != _RepeatFx ) {
			_RepeatFx.DestroyFx();
			_RepeatFx = null;
		}
	}

	/// <summary>
	/// Modifier damage has no attacker or combo and is never critical, guarded or smite.
	/// </summary>
	protected DamageInfo makeDamageInfo ( int damage, eSkillType skillType ) {
		DamageInfo damageInfo;
		
		damageInfo.damage = damage;
		damageInfo.skillType = skillType;
		damageInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
		damageInfo.isCritical = false;
		damageInfo.isGuard = false;
		damageInfo.comboResult = null;
		damageInfo.attacker = null;
		damageInfo.isSmite = false;

		return damageInfo;
	}
}
