namespace Boomtown
{
    /// <summary>
    /// A character's trade. AppearanceData has a head height for every value but None and Outlaw.
    /// </summary>
    public enum Occupation
    {
        None,
        Outlaw,
        Sheriff,
        Deputy,
        Marshal,
        Posse,
        Banker,
        Bartender,
        Madame,
        Merchant,
        Miner,
        Farmer,
        Apothecary,
        Priest,
        Heir
    }
}
