/*
 * Builds and caches, per type, the help link and tooltip shown for a script. The link comes from
 * Unity's HelpURL attribute. The tooltip names the type's DocumentMenu entry, or the type name
 * when there is none. Each type is computed once and kept for the session, including empty results
 * for types without a help link.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Nostalgia.Internal;
using UnityEngine;
using Object = UnityEngine.Object;

namespace NostalgiaEditor
{
    /// <summary>
    /// スクリプトのヘルプ情報 ([HelpURL] と Document 属性から)
    /// </summary>
    public sealed class ScriptInfo
    {
        public string helpUrl;
        public string helpTooltip;
    }

    public static class ScriptInfoUtility
    {
        private static readonly Dictionary<Type, ScriptInfo> s_ScriptInfos = new Dictionary<Type, ScriptInfo>();

        public static ScriptInfo GetScriptInfo(Object obj)
        {
            // Uses the runtime type, so a derived component gets its own entry rather than sharing
            // its base type's.
            return GetScriptInfo(obj.GetType());
        }

        public static ScriptInfo GetScriptInfo(Type type)
        {
            ScriptInfo scriptInfo;
            if (!s_ScriptInfos.TryGetValue(type, out scriptInfo))
            {
                scriptInfo = new ScriptInfo();

                var helpURL = type.GetCustomAttribute<HelpURLAttribute>();
                if (helpURL != null)
                {
                    var menu = type.GetCustomAttribute<DocumentMenuAttribute>();
                    scriptInfo.helpUrl = helpURL.URL;
                    // Example: a type named Map without a menu attribute gets "Open Reference for
                    // Map.".
                    scriptInfo.helpTooltip = string.Format("Open Reference for {0}.", menu != null ? menu.menuName : type.Name);
                }

                s_ScriptInfos.Add(type, scriptInfo);
            }

            return scriptInfo;
        }
    }
}
