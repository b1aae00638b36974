namespace Boomtown
{
    /// <summary>
    /// Trait points gained by one CharacterSave.GiveXP call; the victory card counts them down.
    /// </summary>
    public class TraitChanges
    {
        public int m_health;
        public int m_accuracy;
        public int m_dexterity;
        public int m_evasion;
    }
}
