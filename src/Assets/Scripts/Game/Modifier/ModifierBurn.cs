/*
 * Burning deals a Config percent of max HP per tick and lowers DEF while active.
 */
using UnityEngine;

public class ModifierBurn : Modifier
{
	private int dotDamage;

	public override void InitializeModifier () {
		dotDamage = _OwnerActor.HPMAX * Config.SKILL_EFFECT_BURN_DOT_PERCENT / 100;
		_FxName = Config.SKILL_EFFECT_BURN_FX;
	}

	public override void Apply() {
		// The percent becomes a fraction, so 20 gives -0.2. Finish adds the same amount back, so
		// both must read one Config value.
		_OwnerActor.AddStatPercent( eStat.DEF, -Config.SKILL_EFFECT_BURN_DECREASE_DEF_PERCENT / 100f );
	}

	public override void Finish() {
		_OwnerActor.AddStatPercent( eStat.DEF, Config.SKILL_EFFECT_BURN_DECREASE_DEF_PERCENT / 100f );
	}

	public override void TickApplyPerSec() {
		if ( 0 < dotDamage )
			_OwnerActor.OnDamage( makeDamageInfo( dotDamage, eSkillType.DeBuff ) );
	}
}
