/*
 * Turns a character's occupation into Unity components. A switch adds the matching AI controller,
 * plus a Farming component for farmers and a Mining component for miners. Occupations with no case
 * get nothing added.
 */
using UnityEngine;

namespace Boomtown
{
    public static class OccupationFactory
    {
        public static void Load(Character character)
        {
            var gameObject = character.gameObject;
            // AddComponent always adds a new component, so calling Load twice for one character
            // gives it two controllers.
            switch (character.m_occupation)
            {
                case Occupation.Farmer:
                    // Init runs straight away, so the farm and tile cursor are set before the
                    // controller's Start, which Unity runs later.
                    gameObject.AddComponent<Farming>().Init(Game.Farm);
                    gameObject.AddComponent<FarmerController>();
                    break;
                case Occupation.Miner:
                    // Added without a mine, so Mining.Mine stays null until SetMine is called.
                    gameObject.AddComponent<Mining>();
                    gameObject.AddComponent<MinerController>();
                    break;
                // The sheriff, posse, marshal and deputy controllers all report IsLaw and
                // hostility to the player.
                case Occupation.Sheriff:
                    gameObject.AddComponent<SheriffController>();
                    break;
                case Occupation.Outlaw:
                    gameObject.AddComponent<OutlawController>();
                    break;
                case Occupation.Posse:
                    gameObject.AddComponent<PosseController>();
                    break;
                case Occupation.Marshal:
                    gameObject.AddComponent<MarshalController>();
                    break;
                case Occupation.Banker:
                    gameObject.AddComponent<BankerController>();
                    break;
                case Occupation.Bartender:
                    gameObject.AddComponent<BartenderController>();
                    break;
                case Occupation.Madame:
                    gameObject.AddComponent<MadameController>();
                    break;
                case Occupation.Deputy:
                    gameObject.AddComponent<DeputyController>();
                    break;
                case Occupation.Priest:
                    gameObject.AddComponent<PriestController>();
                    break;
                case Occupation.Apothecary:
                    gameObject.AddComponent<ApothecaryController>();
                    break;
                case Occupation.Merchant:
                    gameObject.AddComponent<MerchantController>();
                    break;
                case Occupation.Heir:
                    gameObject.AddComponent<HeirController>();
                    break;
            }
        }
    }
}
