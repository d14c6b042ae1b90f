// Stand-in for what scenes and prefabs would have set up: a component added to a placeholder object gets its null
// serialized reference fields that a designer sets (not [HideInInspector]) filled with placeholder children named after the field, and blank art assets;
// a field of one of the game's own component types is the nearest such component up the hierarchy, as a designer would link it,
// and a scene manager's is the live one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static int depth;

        internal static void Fill(Component c)
        {
            if (depth > 8) return;
            depth++;
            try { FillObject(c, c.GetType(), c.gameObject.transform); }
            finally { depth--; }
        }

        static void FillObject(object target, Type type, Transform owner)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (!Cloner.IsSerialized(f) || f.IsInitOnly || f.IsLiteral) continue;
                    var ft = f.FieldType;
                    var value = f.GetValue(target);
                    if (ft == typeof(string)) { if (value == null) f.SetValue(target, ""); continue; }
                    if (ft.IsArray) { if (value == null && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                    if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (value == null) f.SetValue(target, Activator.CreateInstance(ft)); continue; }
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if (Object.Alive(value as Object) || f.IsDefined(typeof(HideInInspector), true)) continue; // the code sets those itself
                        var made = Make(ft, f.Name, owner);
                        if (made != null) f.SetValue(target, made);
                        continue;
                    }
                    if (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && !(ft.Namespace ?? "").StartsWith("System")
                        && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        if (value == null) { value = Activator.CreateInstance(ft, true); f.SetValue(target, value); }
                        if (HoldsObjects(ft)) FillObject(value, ft, Child(owner, f.Name));
                    }
                }
        }

        static bool HoldsObjects(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (Cloner.IsSerialized(f) && typeof(Object).IsAssignableFrom(f.FieldType)) return true;
            return false;
        }

        static Transform Child(Transform owner, string name) => owner.Find(name) ?? EngineLoop.Placeholder(name, owner).transform;

        // A placeholder value for a field of the given type named name, below owner; null when none can be made.
        internal static Object Make(Type type, string name, Transform owner)
        {
            if (type == typeof(GameObject)) return Child(owner, name).gameObject;
            if (typeof(Transform).IsAssignableFrom(type)) return Child(owner, name);
            if (typeof(Component).IsAssignableFrom(type) && type.Assembly != typeof(Component).Assembly)
            {
                for (var up = owner; up != null; up = up.parent)
                    foreach (var c in up.gameObject.GetComponents(type)) return c;
                // A scene's one manager (a class holding its own static Instance) is not made again: the live one, if any.
                const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
                if (type.GetProperty("Instance", statics)?.PropertyType == type) return Object.FindObjectOfType(type);
            }
            if (typeof(Component).IsAssignableFrom(type))
                return type.IsAbstract ? (type.IsAssignableFrom(typeof(RectTransform)) ? Child(owner, name) : null) : Child(owner, name).gameObject.GetComponent(type);
            return Asset(type, name);
        }

        // A blank art asset of the given type, or null when the type is not art.
        internal static Object Asset(Type type, string name)
        {
            if (type == typeof(Sprite)) return Sprite.Placeholder(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Texture2D.Placeholder(name);
            if (type == typeof(Font)) return new Font(name);
            if (type == typeof(AudioClip)) return AudioClip.Placeholder(name);
            if (type == typeof(Material)) return new Material(Shader.Find("UI/Default")) { name = name };
            return null;
        }
    }
}
