/*
 * Bleeding costs the owner a Config percent of max HP per tick, in integer math, so small pools
 * can round to zero.
 */
using UnityEngine;

public class ModifierBleed : Modifier
{
	private int dotDamage;

	public override void InitializeModifier () {
		dotDamage = _OwnerActor.HPMAX * Config.SKILL_EFFECT_BLEED_DOT_PERCENT / 100;
		_FxName = Config.SKILL_EFFECT_BLEED_FX;
	}
	
	public override void TickApplyPerSec() {
		if ( 0 < dotDamage )
			_OwnerActor.OnDamage( makeDamageInfo( dotDamage, eSkillType.DeBuff ) );
	}
}
