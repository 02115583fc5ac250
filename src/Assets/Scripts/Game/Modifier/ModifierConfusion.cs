/*
 * Confusion only deals per-tick damage, a Config percent of max HP rounded down, and sets its
 * effect name.
 */
using UnityEngine;

public class ModifierConfusion : Modifier
{
	private int dotDamage;

	public override void InitializeModifier () {
		dotDamage = _OwnerActor.HPMAX * Config.SKILL_EFFECT_CONFUSION_DOT_PERCENT / 100;
		_FxName = Config.SKILL_EFFECT_CONFUSION_FX;
	}

	public override void TickApplyPerSec() {
		if ( 0 < dotDamage )
			_OwnerActor.OnDamage( makeDamageInfo( dotDamage, eSkillType.DeBuff ) );
	}
}
