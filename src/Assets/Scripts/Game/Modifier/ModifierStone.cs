/*
 * Petrification deals a Config percent of max HP per tick and changes no stat; Apply and Finish
 * only have the owner refresh its state.
 */
using UnityEngine;

public class ModifierStone : Modifier
{
	private int dotDamage;

	public override void InitializeModifier () {
		dotDamage = _OwnerActor.HPMAX * Config.SKILL_EFFECT_STONE_DOT_PERCENT / 100;
		_FxName = Config.SKILL_EFFECT_STONE_FX;
	}

	public override void Apply() {
		_OwnerActor.UpdateState();
	}
	
	public override void Finish() {
		_OwnerActor.UpdateState();
	}

	public override void TickApplyPerSec() {
		if ( 0 < dotDamage )
			_OwnerActor.OnDamage( makeDamageInfo( dotDamage, eSkillType.DeBuff ) );
	}
}
