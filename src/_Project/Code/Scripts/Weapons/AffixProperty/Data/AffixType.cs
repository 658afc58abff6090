/// <summary>
/// Names the affix kinds, such as damage boosts, chain lightning and life steal.
/// </summary>
public enum AffixType
{
    BaseDamageBoost,
    DamageVsEffect,
    ApplyEffect,
    OnKillSpeedBoost,
    CritialHitChance,
    BelowHalfHealthBoost,
    EvadeAttack,
    EmpowerAttack,
    ChainLightning,
    LifeSteal
}
