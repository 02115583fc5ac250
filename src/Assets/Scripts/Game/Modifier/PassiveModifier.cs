/*
 * Holds a passive effect type and a rate. AddRate adds to the stored rate, so 0.1 followed by
 * AddRate(0.05) gives 0.15.
 */
using UnityEngine;

public class PassiveModifier
{
	private ePassiveModifierType _passiveModifierType;
	private float _rate;
	
	public PassiveModifier( ePassiveModifierType passiveModifierType, float rate ) {
		_passiveModifierType = passiveModifierType;
		_rate = rate;
	}

	public float GetRate () {
		return _rate;
	}

	public void AddRate( float rate ) {
		_rate += rate;
	}
	
	public ePassiveModifierType GetPassiveModifierType () {
		return _passiveModifierType;
	}
}
