/*
 * Shows a combo popup with the combo name, the count and up to two effect bonus lines. A line is
 * hidden when its effect slot is None. Combos with an id above 100 use the special label and
 * animation.
 */
using UnityEngine;

/// <summary>
/// 스킬 콤보 표시
/// </summary>
public class UISkillCombo : MonoBehaviour
{
	public Animation _ComboAnim;

	public UISprite _ComboSprite;
	public UILabel _ComboNameLabel;
	public UILabel _SpecialComboNameLabel;
	public UILabel _ComboCountLabel;
	public UILabel _RiseValueLabel;
	public UILabel _RiseValueLabel2;

	public void ShowSkillCombo(ComboResult comboResult)
	{
		gameObject.SetActive(true);
		_ComboNameLabel.gameObject.SetActive(false);
		_SpecialComboNameLabel.gameObject.SetActive(false);

		_ComboNameLabel.text = comboResult._DtCombo.Name;
		_SpecialComboNameLabel.text = comboResult._DtCombo.Name;
		_ComboCountLabel.text = comboResult._ComboCount.ToString();

		_RiseValueLabel.gameObject.SetActive(false);
		_RiseValueLabel2.gameObject.SetActive(false);
		string riseValue = getComboRiseValueString(comboResult, 0);
		if (0 < riseValue.Length)
		{
			_RiseValueLabel.gameObject.SetActive(true);
			_RiseValueLabel.text = riseValue;
		}

		string riseValue2 = getComboRiseValueString(comboResult, 1);
		if (0 < riseValue2.Length)
		{
			_RiseValueLabel2.gameObject.SetActive(true);
			_RiseValueLabel2.text = riseValue2;
		}
		
		// For example, id 101 plays combo_special_on and id 100 plays combo_on; only one of the
		// two name labels ends up active.
		if (100 < comboResult._DtCombo.ID)
		{
			_SpecialComboNameLabel.gameObject.SetActive(true);

			// Special
			_ComboAnim.Play("combo_special_on");
		}
		else
		{
			_ComboNameLabel.gameObject.SetActive(true);

			// Normal
			_ComboAnim.Play("combo_on");
		}
	}

	public void HideSkillCombo()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns an empty string for a None slot, which keeps that label hidden. Otherwise it turns
	/// the effect value, read as a fraction, into a rounded percent; for example, 0.2 gives
	/// "&lt;effect&gt; +20%". The effect list needs at least index+1 entries, and slots 0 and 1 are
	/// both read.
	/// </summary>
	private string getComboRiseValueString(ComboResult comboResult, int index)
	{
		if (comboResult._DtCombo.ComboEffectList[index] == eComboEffect.None)
			return string.Empty;

		float value = comboResult.GetComboEffectValue(comboResult._DtCombo.ComboEffectList[index]);
		int percentValue = Mathf.RoundToInt(value * 100);

        return string.Format("{0} +{1}%", comboResult._DtCombo.ComboEffectList[index].ToString(), percentValue);
	}

}
