/*
 * Heals the owner by _Value on each per-second tick; the value is truncated to int once, at
 * initialization.
 */
using UnityEngine;

public class ModifierCure : ModifierBuff
{
	private int dotHeal;

	public override void InitializeModifier () {
		dotHeal = (int)_Value;
		_FxName = Config.SKILL_EFFECT_CURE_FX;
	}

	public override void TickApplyPerSec() {
		if ( 0 < dotHeal )
			_OwnerActor.OnHeal( makeDamageInfo( dotHeal, eSkillType.Buff ) );
	}
}
