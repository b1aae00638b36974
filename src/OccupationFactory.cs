using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Adds the AI components for a character's occupation to its game object.
    /// </summary>
    public static class OccupationFactory
    {
        public static void Load(Character character)
        {
            var obj = character.gameObject;
            // An occupation without a case gets no controller at all and so no AI behaviour.
            switch (character.m_occupation)
            {
                case Occupation.Farmer:
                    // Farming is added before the controller so the component exists when the
                    // farmer's moves look it up.
                    obj.AddComponent<Farming>().Init(Game.Farm);
                    obj.AddComponent<FarmerController>();
                    break;
                case Occupation.Miner:
                    // Mining is added before the controller for the same reason as Farming above.
                    obj.AddComponent<Mining>();
                    obj.AddComponent<MinerController>();
                    break;
                case Occupation.Sheriff:
                    obj.AddComponent<SheriffController>();
                    break;
                case Occupation.Outlaw:
                    obj.AddComponent<OutlawController>();
                    break;
                case Occupation.Posse:
                    obj.AddComponent<PosseController>();
                    break;
                case Occupation.Marshal:
                    obj.AddComponent<MarshalController>();
                    break;
                case Occupation.Banker:
                    obj.AddComponent<BankerController>();
                    break;
                case Occupation.Bartender:
                    obj.AddComponent<BartenderController>();
                    break;
                case Occupation.Madame:
                    obj.AddComponent<MadameController>();
                    break;
                case Occupation.Deputy:
                    obj.AddComponent<DeputyController>();
                    break;
                case Occupation.Priest:
                    obj.AddComponent<PriestController>();
                    break;
                case Occupation.Apothecary:
                    obj.AddComponent<ApothecaryController>();
                    break;
                case Occupation.Merchant:
                    obj.AddComponent<MerchantController>();
                    break;
                case Occupation.Heir:
                    obj.AddComponent<HeirController>();
                    break;
            }
        }
    }
}
