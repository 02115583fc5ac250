/*
 * Freezing deals a Config percent of max HP per tick and cuts ATT by another Config percent while
 * active.
 */
using UnityEngine;

public class ModifierFreeze : Modifier
{
	private int dotDamage;

	public override void InitializeModifier () {
		dotDamage = _OwnerActor.HPMAX * Config.SKILL_EFFECT_FREEZE_DOT_PERCENT / 100;
		_FxName = Config.SKILL_EFFECT_FREEZE_FX;
	}

	public override void Apply() {
		_OwnerActor.AddStatPercent( eStat.ATT, -Config.SKILL_EFFECT_FREEZE_DECREASE_ATT_PERCENT / 100f );
		// UpdateState follows the ATT change on entry and on exit, so the owner refreshes its
		// state after the stat moves.
		_OwnerActor.UpdateState();
	}
	
	public override void Finish() {
		_OwnerActor.AddStatPercent( eStat.ATT, Config.SKILL_EFFECT_FREEZE_DECREASE_ATT_PERCENT / 100f );
		_OwnerActor.UpdateState();
	}

	public override void TickApplyPerSec() {
		if ( 0 < dotDamage )
			_OwnerActor.OnDamage( makeDamageInfo( dotDamage, eSkillType.DeBuff ) );
	}
}
