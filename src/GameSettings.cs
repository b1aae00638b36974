namespace Boomtown
{
    /// <summary>
    /// Player options kept in settings.xml (Game.LoadSettings/SaveSettings). Volumes are 0..1
    /// slider values.
    /// </summary>
    public class GameSettings
    {
        public bool m_snowFX = true;
        public bool m_ambientOcclusion = true;
        public float m_gameVolume = 1f;
        public float m_musicVolume = 1f;
        public bool m_edgeScrolling = true;
        public bool m_autoTarget = true;
    }
}
