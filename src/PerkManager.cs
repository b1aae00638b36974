/*
 * Holds the one perk that is currently primed and waiting for a target. Perk.Activate refuses all
 * perks while it is set, and Prime and Cancel clear it.
 */
namespace Boomtown
{
    public class PerkManager
    {
        private Perk m_primedPerk;

        public PerkManager() { }

        public Perk PrimedPerk
        {
            get
            {
                return m_primedPerk;
            }
        }

        public bool HasPrimedPerk
        {
            get
            {
                return m_primedPerk != null;
            }
        }

        public void Init()
        {
            m_primedPerk = null;
        }

        public void SetPrimedPerk(Perk perk)
        {
            m_primedPerk = perk;
        }
    }
}
