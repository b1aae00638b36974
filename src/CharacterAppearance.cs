namespace Boomtown
{
    /// <summary>
    /// Layout of a character's sprite sheets.
    /// </summary>
    public static class CharacterAppearance
    {
        /// <summary>
        /// Frames of the head sheet (Appearance.m_headSprites): 1 is the front-facing head, 7 the
        /// death frame (CharacterAnimator's DEATH_FRAME).
        /// </summary>
        public enum HeadSlot
        {
            Face = 1,
            Skull = 7
        }
    }
}
