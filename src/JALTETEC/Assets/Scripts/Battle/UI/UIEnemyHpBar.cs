/*
 * Shows one monster's HP gauge, level and buff icons above it, styled by the monster's attribute.
 * InitHpBar binds the monster, passes it to the embedded UIBuff, and shows the full bar or hides
 * it for XL monsters. Update keeps the gauge fill in step with HP and hides the whole bar once the
 * monster dies.
 */
using UnityEngine;
using System;

/// <summary>
/// UIEnemyHpBar
/// </summary>
public class UIEnemyHpBar : MonoBehaviour
{
    public GameObject       _HpNode;

    public UISprite         _HpGauge;

    public UISprite         _LevelIcon;

    public UILabel          _LevelLabel;

    public UIBuff           _UIBuff;

    public TweenPosition    _DamageTweenPos;

    public UILabel          _PassiveLabel;

    /// <summary>
    /// False for XL monsters or when the monster has no table data; it blocks gauge updates and the
    /// damage tween.
    /// </summary>
    private bool            _useHpbar = false;
    
    private BattleMonster   _ownerMonster;

    public void InitHpBar(BattleMonster ownerMonster)
    {
        _ownerMonster = ownerMonster;

        _UIBuff.SetOwnerActor(_ownerMonster);

        DTMonster dtMonster = ownerMonster.GetDTMonster();
        // Without table data the method stops here: the bar keeps its prefab look and UpdatePos is
        // not called.
        if (null == dtMonster)
        {
            return;
        }

        if (eMonsterSizeType.XL == dtMonster.SizeType)
        {
            _HpNode.SetActive(false);
            _HpGauge.gameObject.SetActive(false);
            _LevelIcon.gameObject.SetActive(false);
            _LevelLabel.gameObject.SetActive(false);

            _useHpbar = false;
        }
        else
        {
            _useHpbar = true;
            _HpNode.SetActive(true);
            _HpGauge.gameObject.SetActive(true);
            _LevelIcon.gameObject.SetActive(true);

            // The attribute picks matching gauge and level icon sprites; any other attribute keeps
            // the prefab's sprites.
            switch (dtMonster.Attribute)
            {
                case eAttribute.Fire:
                    _HpGauge.spriteName = "enemyhp_fire";
                    _LevelIcon.spriteName = "PZ_IC_004_1";
                    break;
                case eAttribute.Water:
                    _HpGauge.spriteName = "enemyhp_water";
                    _LevelIcon.spriteName = "PZ_IC_004_2";
                    break;
                case eAttribute.Wood:
                    _HpGauge.spriteName = "enemyhp_wood";
                    _LevelIcon.spriteName = "PZ_IC_004_3";
                    break;
                case eAttribute.Metal:
                    _HpGauge.spriteName = "enemyhp_metal";
                    _LevelIcon.spriteName = "PZ_IC_004_4";
                    break;
                case eAttribute.Earth:
                    _HpGauge.spriteName = "enemyhp_earth";
                    _LevelIcon.spriteName = "PZ_IC_004_5";
                    break;
            }

            _LevelLabel.gameObject.SetActive(true);
            _LevelLabel.text = ownerMonster.GetLevel().ToString();
        }

        // The passive label starts hidden until ShowPassiveInfo is called.
        _PassiveLabel.gameObject.SetActive(false);

        UpdatePos();
    }

    /// <summary>
    /// Puts the bar at the monster's HP socket if it has one, else at its root. It moves the bar
    /// once per call, and Update does not call it.
    /// </summary>
    public void UpdatePos()
    {
        // HP Node가 있으면 HP Node에 붙인다.
        if(null != _ownerMonster._HPSocket)
            transform.position = _ownerMonster._HPSocket.position;
        // 없으면 몬스터 자식으로 붙인다.
        else
            transform.position = _ownerMonster.transform.position;
    }

    void Update()
    {
        if (null == _ownerMonster)
        {
            return;
        }

        if (_ownerMonster.IsDead())
        {
            // Deactivating this object also stops Update, so the bar stays hidden.
            gameObject.SetActive(false);
            return;
        }

        if (false == _useHpbar)
        {
            return;
        }

        // Both values are cast to float before dividing, so 30 of 120 HP gives a fill of 0.25.
        _HpGauge.fillAmount = (float)_ownerMonster.HP / (float)_ownerMonster.HPMAX;
    }

    public void PlayDamageTween()
    {
        if (false == _useHpbar)
        {
            return;
        }

        _DamageTweenPos.gameObject.SetActive(true);
        // Rewinding before playing makes every hit restart the tween, even if one is still
        // running.
        _DamageTweenPos.ResetToBeginning();
        _DamageTweenPos.PlayForward();
    }

    public void ShowPassiveInfo(ePassiveModifierType passiveType)
    {
        _PassiveLabel.text = ContentsHelper.GetPassiveModifierName(passiveType);
        // Turning the object off and on again reruns its OnEnable handlers, so a repeated passive
        // restarts the label's show effect.
        _PassiveLabel.gameObject.SetActive(false);
        _PassiveLabel.gameObject.SetActive(true);
    }
}
