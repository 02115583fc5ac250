/*
 * Carries a skill's hit from the casting unit to a point fixed at firing time, then applies the
 * hit there. Initialize stores the caster, target and skill data. Fire places and rotates the
 * projectile and starts the flight. Update moves it each frame until it arrives, then calls
 * applyHit and destroys it. If the target object is gone before arrival, the projectile is
 * destroyed with no hit.
 */
using UnityEngine;

/// <summary> 발사체 : 유닛 위치에서 대상 몬스터까지 날아가 타격 후 제거 </summary>
public class Projectile : MonoBehaviour
{
    public float        _Speed = 20f;       //초당 이동 거리
    public GameObject   _HitEffectRes;      //타격 Effect (없을 수 있음)

    private BattleUnit      _ownerUnit;
    private BattleMonster   _target;
    private DTSkill         _dtSkill;
    private int             _skillLevel;
    private ComboResult     _comboResult;
    private bool            _isLastAttack;

    private bool            _isFired = false;
    private Vector3         _targetPos;

    public void Initialize(BattleUnit ownerUnit, BattleMonster target, ref SkillParam skillParam, bool isLastAttack)
    {
        _ownerUnit = ownerUnit;
        _target = target;
        _dtSkill = skillParam.dtSkill;
        _skillLevel = skillParam.skillLevel;
        _comboResult = skillParam.comboResult;
        _isLastAttack = isLastAttack;
    }

    public void Fire(Vector3 targetPos)
    {
        // The point is kept as given, so the projectile does not follow a target that moves
        // afterwards.
        _targetPos = targetPos;

        // 유닛 위치에서 출발
        if (null != _ownerUnit && null != StageManager.Inst)
        {
            transform.position = StageManager.Inst.GetProjectileStartPos(_ownerUnit);
        }

        Vector3 startPos = transform.position;
        // Skipped when both heights match, which would divide by zero. For example, a target 1
        // right and 1 up gives atan(1) = 45°, so the sprite turns to −45° about z.
        if (targetPos.y != startPos.y)
        {
            float radian = Mathf.Atan((targetPos.x - startPos.x) / (targetPos.y - startPos.y));
            transform.localRotation = Quaternion.Euler(0, 0, -radian * Mathf.Rad2Deg);
        }

        _isFired = true;
    }

    void Update()
    {
        if (false == _isFired)
        {
            return;
        }

        // 대상이 사라진 경우
        if (null == _target)
        {
            _isFired = false;
            Destroy(gameObject);
            return;
        }

        Vector3 pos = transform.position;
        Vector3 dir = _targetPos - pos;
        float step = _Speed * Time.deltaTime;
        // With _Speed 20 and a 0.05 s frame, the step is 1 unit. While more than a step remains,
        // the projectile only moves; otherwise it lands exactly on the point and hits.
        if (step < dir.magnitude)
        {
            transform.position = pos + dir.normalized * step;
            return;
        }

        transform.position = _targetPos;
        _isFired = false;
        applyHit();
        Destroy(gameObject);
    }

    //타격 처리 (SkillTemplate 의 Hit 와 동일)
    void applyHit()
    {
        if (null == _ownerUnit || null == _dtSkill)
        {
            return;
        }

        if (null != _HitEffectRes)
        {
            _target.PlayEffect(_HitEffectRes);
        }

        // Only attack damage is added to this total. A heal hit leaves it at 0, so Inhale never
        // triggers from a heal.
        int totalDamage = 0;
        switch (_dtSkill.SkillType)
        {
            case eSkillType.NormalAttack:
            case eSkillType.SkillAttack:
                {
                    DamageInfo damageInfo = _ownerUnit.GetSkillDamageInfo(_target, _skillLevel, _dtSkill, _comboResult);
                    _target.OnDamage(damageInfo);
                    totalDamage += damageInfo.damage;
                }
                break;

            case eSkillType.Heal:
                {
                    DamageInfo damageInfo = _ownerUnit.GetSkillDamageInfo(_target, _skillLevel, _dtSkill, _comboResult);
                    _target.OnHeal(damageInfo);
                }
                break;
        }

        //Passive - 흡혈 : 스킬 총 피해량의 N% 회복
        if (0 < totalDamage && eSkillType.SkillAttack == _dtSkill.SkillType && true == _ownerUnit.CheckInvokePassiveModifier(ePassiveModifierType.Inhale))
        {
            float healValue = totalDamage * (Config.P_SKILL_EFFECT_INHALE_POWER_PERCENT / 100f);
            // Every field is set because C# needs a local struct fully assigned before it is
            // passed. For example, 200 damage at a 10 percent setting heals 20, with any fraction
            // cut off.
            DamageInfo healDamageInfo;
            healDamageInfo.damage = (int)healValue;
            healDamageInfo.skillType = eSkillType.Heal;
            healDamageInfo.damageAttributeType = eDamageAttributeType.Default_Damage;
            healDamageInfo.isCritical = false;
            healDamageInfo.isGuard = false;
            healDamageInfo.comboResult = null;
            healDamageInfo.attacker = null;
            healDamageInfo.isSmite = false;
            _ownerUnit.OnHeal(healDamageInfo);
            Log.Debug(LogModule.PassiveSkill, "Projectile::applyHit Inhale Passive Invoke Heal:{0}", healDamageInfo.damage);
        }

        // Modifiers are cast only when the caller marks this projectile as the last attack.
        if (_isLastAttack)
        {
            _ownerUnit.CastModifier(_target, _dtSkill, _skillLevel, _comboResult);
        }
    }
}
