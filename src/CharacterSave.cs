using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// One outlaw's record in the campaign save: a gang member, a prospect or a permadead one.
    /// Traits run from 0 to 100; a new outlaw starts at 15 in each, like the founders.
    /// </summary>
    [System.Serializable]
    public class CharacterSave
    {
        // Trait points a rank-up hands out, in steps of TRAIT_STEP on random traits.
        private const int TRAIT_POINTS_PER_RANK = 40;
        private const int TRAIT_STEP = 5;
        private const int MAX_TRAIT = 100;

        public Guid m_id = Guid.NewGuid();
        public Character.Name m_name;
        public Character.Gender m_gender;
        public Appearance m_appearance;
        public int m_xp;
        public int m_health = 15;
        public int m_accuracy = 15;
        public int m_dexterity = 15;
        public int m_evasion = 15;
        public string[] m_perks;
        public string m_tag;
        public int m_cost;
        public int m_missions;
        public PlayerStats m_stats = new PlayerStats();

        public Assessor Assess { get { return new Assessor(this); } }

        /// <summary>
        /// Recruiting needs the cost in hand, the rank's notoriety and a free spot in the gang
        /// (the gang holds as many outlaws as its notoriety).
        /// </summary>
        public bool IsRecruitable
        {
            get
            {
                int notoriety = Game.Save.Assess.CurrentNotoriety;
                return Game.Save.m_money >= m_cost && notoriety >= Assess.MinRecruitNotoriety
                    && notoriety > Game.Save.m_characters.Count;
            }
        }

        /// <summary>
        /// Near recruitable prospects are shown in the camp: at most one notoriety level short.
        /// </summary>
        public bool IsNearRecruitable
        {
            get { return Game.Save.Assess.CurrentNotoriety + 1 >= Assess.MinRecruitNotoriety; }
        }

        /// <summary>
        /// Adds the xp and, for each rank gained, spreads TRAIT_POINTS_PER_RANK over random traits
        /// (each capped at 100). Returns what each trait gained.
        /// </summary>
        public TraitChanges GiveXP(int xp)
        {
            var changes = new TraitChanges();
            int ranksGained = (int)Assessor.RankOf(m_xp + xp) - (int)Assess.CurrentRank;
            m_xp += xp;
            for (int i = 0; i < ranksGained * TRAIT_POINTS_PER_RANK / TRAIT_STEP; i++)
            {
                switch (UnityEngine.Random.Range(0, 4))
                {
                    case 0: changes.m_health += Raise(ref m_health); break;
                    case 1: changes.m_accuracy += Raise(ref m_accuracy); break;
                    case 2: changes.m_dexterity += Raise(ref m_dexterity); break;
                    default: changes.m_evasion += Raise(ref m_evasion); break;
                }
            }
            return changes;
        }

        private static int Raise(ref int trait)
        {
            int gain = Math.Min(TRAIT_STEP, MAX_TRAIT - trait);
            trait += gain;
            return gain;
        }

        /// <summary>
        /// Reads rank and its numbers from the xp. Rank tables are indexed by (int)Rank.
        /// </summary>
        public class Assessor
        {
            public enum Rank { One, Two, Three, Four, Veteran }

            // The xp at which each rank starts. The prospects (200 to 12000 xp) fall two per rank.
            private static readonly int[] RANK_XP = { 0, 500, 1000, 3000, 8000 };
            // Talents usable per rank: one more per rank, as Game.PerksByRank has a tier per rank
            // from One to Four; a character holds four.
            private static readonly int[] RANK_PERKS = { 1, 2, 3, 4, 4 };
            // Notoriety a gang needs to recruit a prospect of each rank; the camp opens at 3.
            private static readonly int[] RANK_NOTORIETY = { 3, 4, 5, 7, 9 };
            private static readonly Color[] RANK_COLORS = {
                new Color(0.8f, 0.8f, 0.8f), new Color(0.45f, 0.8f, 0.4f), new Color(0.4f, 0.6f, 1f),
                new Color(0.7f, 0.45f, 0.9f), new Color(1f, 0.75f, 0.2f) };

            // A recruit's price by rank; founders and rescued outlaws cost 1000 like rank One.
            public static readonly Dictionary<Rank, int> RankToCost = new Dictionary<Rank, int>() {
                { Rank.One, 1000 }, { Rank.Two, 2500 }, { Rank.Three, 5000 }, { Rank.Four, 10000 }, { Rank.Veteran, 20000 } };

            private CharacterSave m_save;

            public Assessor(CharacterSave save)
            {
                m_save = save;
            }

            public static Rank RankOf(int xp)
            {
                int rank = RANK_XP.Length - 1;
                while (xp < RANK_XP[rank])
                {
                    rank--;
                }
                return (Rank)rank;
            }

            public Rank CurrentRank { get { return RankOf(m_save.m_xp); } }
            public bool IsMaxRank { get { return CurrentRank == Rank.Veteran; } }
            public Color RankColor { get { return RANK_COLORS[(int)CurrentRank]; } }
            public int CurrentLevelXP { get { return RANK_XP[(int)CurrentRank]; } }
            // At max rank there is no next rank; the current threshold is given.
            public int NextLevelXP { get { return RANK_XP[Math.Min((int)CurrentRank + 1, RANK_XP.Length - 1)]; } }
            public int UnlockedPerks { get { return RANK_PERKS[(int)CurrentRank]; } }
            public int MinRecruitNotoriety { get { return RANK_NOTORIETY[(int)CurrentRank]; } }
        }
    }
}
