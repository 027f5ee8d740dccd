namespace VelroLix.CharacterInfo.Specs
{
    /// <summary>
    /// The battle specs table's sortable columns.
    /// </summary>
    public enum BattleSpecColumn
    {
        Caption,
        Pers,
        Equip,
        Bonuses,
        Enhancements,
        Total,
    }
}
