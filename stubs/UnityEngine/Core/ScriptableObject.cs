// Stand-in for UnityEngine.ScriptableObject (engine): data assets; CreateInstance sends Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = Raw(type);
            Wake(so);
            return so;
        }
        internal static ScriptableObject Raw(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.m_Name = "";
            Serial.FillNulls(so, 0);
            return so;
        }
        internal static void Wake(ScriptableObject so) { Messages.Send(so, "Awake"); Messages.Send(so, "OnEnable"); }
    }
}
