/*
 * Maps perk names to constructors so perks can be created by name or picked at random. The table
 * is built once in the static constructor from each perk class's Name field and its Create method.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Boomtown
{
    public static class PerkFactory
    {
        private static Dictionary<string, Func<Character, Perk>> m_factory;

        public static Perk Create(string perk, Character owner)
        {
            // An unregistered name throws KeyNotFoundException, and Perk_Elixir and Perk_Dastardly
            // have no entry here.
            return m_factory[perk].Invoke(owner);
        }

        public static string Random()
        {
            // Range with ints excludes the upper bound, so with 16 entries the index runs from 0
            // to 15.
            return m_factory.Keys.ToList()[UnityEngine.Random.Range(0, m_factory.Count)];
        }

        static PerkFactory()
        {
            // Dictionary initializers call Add, so two perks with the same Name would make this
            // constructor throw.
            m_factory = new Dictionary<string, Func<Character, Perk>>()
            {
                { Perk_FastLoader.Name, Perk_FastLoader.Create },
                { Perk_Remedy.Name, Perk_Remedy.Create },
                { Perk_Rattle.Name, Perk_Rattle.Create },
                { Perk_PocketSand.Name, Perk_PocketSand.Create },
                { Perk_KnifeThrow.Name, Perk_KnifeThrow.Create },
                { Perk_DualWield.Name, Perk_DualWield.Create },
                { Perk_PlayDead.Name, Perk_PlayDead.Create },
                { Perk_LootCorpse.Name, Perk_LootCorpse.Create },
                { Perk_FastSecure.Name, Perk_FastSecure.Create },
                { Perk_Ricochet.Name, Perk_Ricochet.Create },
                { Perk_Bribery.Name, Perk_Bribery.Create },
                { Perk_Fortify.Name, Perk_Fortify.Create },
                { Perk_BulletCram.Name, Perk_BulletCram.Create },
                { Perk_EagleEye.Name, Perk_EagleEye.Create },
                { Perk_Penetration.Name, Perk_Penetration.Create },
                { Perk_Perceptive.Name, Perk_Perceptive.Create }
            };
        }
    }
}
