// Stand-in for Unity's ScriptableObject (UnityEngine): data assets made with CreateInstance (serializer
// defaults applied, then Awake and OnEnable) or read from json by Resources.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return Create(type, true); }

        internal static ScriptableObject Create(Type type, bool wake)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Cloner.ApplyDefaults(so);
            if (wake) Wake(so);
            return so;
        }

        internal static void Wake(ScriptableObject so)
        {
            EngineLoop.Send(so, "Awake");
            EngineLoop.Send(so, "OnEnable");
        }
    }
}
