/*
 * Base for buffs and debuffs, whose _Value the skill factory fills with skill power.
 */
using UnityEngine;

public abstract class ModifierBuff : Modifier
{
	public override bool IsBuffModifier () {
		return true;
	}

	protected float getSkillPower () {
		return _Value;
	}
}
