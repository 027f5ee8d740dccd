namespace Prividex.Code.Common.EnumsAndConstants.Battle
{
    /// <summary>
    /// Implicit numbering from 0, so inserting a member renumbers every later line type and any
    /// stored or mapped value shifts with it.
    /// </summary>
    public enum BattleLogLineTypes
    {
        BattleStarts,
        ParticipantMoves,
        BattleEnds,
        EnemyParticipantAdded,
        BattlefieldNumber,
        ParticipantCollectsRedGems,
        ParticipantCollectsGreenGems,
        ParticipantCollectsBlueGems,
        ParticipantCollectsYellowGems,
        ParticipantCollectsVioletGems,
        ParticipantCollectsPinkGems,
        ParticipantSkipsATurnByTimeout,
        ParticipantInflictsDamage,
        ParticipantSkipsATurnByWrongAction,
        Disqualified,
        ParticipantKilled,
        UsedArmor,
        ArmorPierced,
        DamageBlocked,
        Counterstrike,
        CriticalHit,
        AdditionalMove,
        Heal,
        Luck,
        GetsRedGems,
        GetsGreenGems,
        GetsBlueGems,
        SelfDamage,
        SkullCollect,
        Stun,
        Stun2,
        Vampire,
        Uses,
        Uses2,
        Uses3,
        Uses4,
    }
}
