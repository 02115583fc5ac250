/*
 * Six stat modifiers in mirrored pairs. ATDF changes ATT and DEF, AT changes ATT, LUK and CRI, and
 * DF changes DEF, BLO and GUA; UP types add the skill power and DOWN types subtract it. Apply and
 * Finish use the same _Value with opposite signs. The owner's stats return to where they started
 * only if _Value stays the same between the two calls and each Apply is matched by exactly one
 * Finish.
 */
using UnityEngine;

public class ModifierBuffATDFUP : ModifierBuff
{
	public override void InitializeModifier () {
		_FxName = Config.SKILL_EFFECT_ATDFUP_FX;
	}

	public override void Apply() {
		// getSkillPower returns _Value unchanged, so a value of 0.3 reaches AddStatPercent as 0.3
		// for each stat.
		_OwnerActor.AddStatPercent( eStat.ATT, getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.DEF, getSkillPower() );
	}
	
	public override void Finish() {
		// Takes back exactly what Apply added, one stat at a time.
		_OwnerActor.AddStatPercent( eStat.ATT, -getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.DEF, -getSkillPower() );
	}
}

public class ModifierBuffATUP : ModifierBuff
{
	public override void InitializeModifier () {
		_FxName = Config.SKILL_EFFECT_ATUP_FX;
	}

	public override void Apply() {
		_OwnerActor.AddStatPercent( eStat.ATT, getSkillPower() );
		// LUK and CRI rise together with ATT under the attack buff.
		_OwnerActor.AddStatPercent( eStat.LUK, getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.CRI, getSkillPower() );
	}
	
	public override void Finish() {
		_OwnerActor.AddStatPercent( eStat.ATT, -getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.LUK, -getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.CRI, -getSkillPower() );
	}
}

public class ModifierBuffDFUP : ModifierBuff
{
	public override void InitializeModifier () {
		_FxName = Config.SKILL_EFFECT_DFUP_FX;
	}

	public override void Apply() {
		_OwnerActor.AddStatPercent( eStat.DEF, getSkillPower() );
		// BLO and GUA rise together with DEF under the defense buff.
		_OwnerActor.AddStatPercent( eStat.BLO, getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.GUA, getSkillPower() );
	}
	
	public override void Finish() {
		_OwnerActor.AddStatPercent( eStat.DEF, -getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.BLO, -getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.GUA, -getSkillPower() );
	}
}

public class ModifierBuffATDFDOWN : ModifierBuff
{
	public override void InitializeModifier () {
		_FxName = Config.SKILL_EFFECT_ATDFDOWN_FX;
	}

	public override void Apply() {
		// Debuffs flip the signs: Apply subtracts and Finish adds back.
		_OwnerActor.AddStatPercent( eStat.ATT, -getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.DEF, -getSkillPower() );
	}
	
	public override void Finish() {
		_OwnerActor.AddStatPercent( eStat.ATT, getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.DEF, getSkillPower() );
	}
}

public class ModifierBuffATDOWN : ModifierBuff
{
	public override void InitializeModifier () {
		_FxName = Config.SKILL_EFFECT_ATDOWN_FX;
	}

	public override void Apply() {
		// Lowers the same three stats that ModifierBuffATUP raises.
		_OwnerActor.AddStatPercent( eStat.ATT, -getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.LUK, -getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.CRI, -getSkillPower() );
	}
	
	public override void Finish() {
		_OwnerActor.AddStatPercent( eStat.ATT, getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.LUK, getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.CRI, getSkillPower() );
	}
}

public class ModifierBuffDFDOWN : ModifierBuff
{
	public override void InitializeModifier () {
		_FxName = Config.SKILL_EFFECT_DFDOWN_FX;
	}

	public override void Apply() {
		// Mirrors ModifierBuffDFUP with the signs reversed.
		_OwnerActor.AddStatPercent( eStat.DEF, -getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.BLO, -getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.GUA, -getSkillPower() );
	}
	
	public override void Finish() {
		_OwnerActor.AddStatPercent( eStat.DEF, getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.BLO, getSkillPower() );
		_OwnerActor.AddStatPercent( eStat.GUA, getSkillPower() );
	}
}
