namespace Host
{
    /// <summary>The prefabs that the code loads through Resources, built once as assets.</summary>
    public static class Prefabs
    {
        public static void Register()
        {
        }
    }
}
