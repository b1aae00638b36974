/*
 * Declares a sealed database of Character that adds nothing to the generic Database base.
 */
namespace Boomtown
{
    public sealed class CharacterDatabase : Database<Character>
    {
    }
}
