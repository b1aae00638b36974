// Stand-in for Unity's UnityEngine.Assertions: the namespace src imports; checks log an error.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed. " + message); }
    }
}
