// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceID;
        private static readonly Dictionary<int, Object> s_Live = new Dictionary<int, Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        private readonly int m_InstanceID;
        private bool m_Destroyed;
        private string m_Name = "";
        private HideFlags m_HideFlags;

        public Object()
        {
            // Ids here count up from 1 for every object, while Unity gives objects created at
            // runtime negative instance ids.
            m_InstanceID = ++s_NextInstanceID;
            s_Live.Add(m_InstanceID, this);
        }

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? ""; }
        }

        public HideFlags hideFlags
        {
            get { return m_HideFlags; }
            set { m_HideFlags = value; }
        }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        internal bool isDestroyed { get { return m_Destroyed; } }

        // Every object that is not destroyed, assets and scene objects alike.
        internal static IEnumerable<Object> liveObjects { get { return new List<Object>(s_Live.Values); } }

        internal static Object FindByInstanceID(int instanceID)
        {
            return s_Live.TryGetValue(instanceID, out var obj) ? obj : null;
        }

        public static void Destroy(Object obj)
        {
            // This stub destroys the object at once, as DestroyImmediate does, while Unity's
            // Destroy waits until after the current Update loop.
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
                return;
            obj.OnDestroyObject();
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored here, while Unity refuses to destroy an asset
            // unless it is true.
            DestroyImmediate(obj);
        }

        // Each kind of object undoes its own links (components, hierarchy); then it is gone.
        internal virtual void OnDestroyObject()
        {
            MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            m_Destroyed = true;
            s_Live.Remove(m_InstanceID);
        }

        // Calls a message method (Awake, OnEnable, Update...) found on the object's class or a base class.
        internal static void SendMessageMethod(object target, string methodName)
        {
            var method = FindMessage(target.GetType(), methodName);
            if (method == null)
                return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static MethodInfo FindMessage(Type type, string methodName)
        {
            var key = (type, methodName);
            if (s_Messages.TryGetValue(key, out var found))
                return found;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                    break;
            }
            s_Messages[key] = found;
            return found;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.m_Destroyed;
            bool yNull = (object)y == null || y.m_Destroyed;
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        public override bool Equals(object other)
        {
            var obj = other as Object;
            if (other != null && (object)obj == null)
                return false;
            return this == obj;
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }
    }
}
