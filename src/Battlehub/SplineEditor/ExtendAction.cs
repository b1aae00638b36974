/*
 * Enumerates three ways to extend: append, prepend or insert.
 */
namespace Battlehub.SplineEditor
{
    public enum ExtendAction
    {
        Append,
        Prepend,
        Insert
    }
}
