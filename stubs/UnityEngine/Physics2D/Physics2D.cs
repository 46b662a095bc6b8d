// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        // Stand-in only: Unity's physics is not simulated. The host delivers a collision message
        // ("OnCollisionEnter2D", "OnCollisionStay2D" or "OnCollisionExit2D") to every MonoBehaviour
        // of the target, as Unity does (disabled behaviours included).
        public static void DeliverCollision(GameObject target, Collision2D collision, string message)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            foreach (var behaviour in target.GetComponents<MonoBehaviour>())
            {
                for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    var withArg = type.GetMethod(message, flags | BindingFlags.DeclaredOnly, null, new[] { typeof(Collision2D) }, null);
                    var noArg = withArg == null ? type.GetMethod(message, flags | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null) : null;
                    if (withArg == null && noArg == null)
                        continue;
                    try
                    {
                        if (withArg != null)
                            withArg.Invoke(behaviour, new object[] { collision });
                        else
                            noArg.Invoke(behaviour, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        // A thrown exception here stops delivery to the later behaviours, while
                        // Unity logs it and goes on to the next one.
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    break;
                }
            }
        }
    }
}
