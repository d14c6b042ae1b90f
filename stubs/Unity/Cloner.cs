// Stand-in for Unity's Instantiate: a deep copy of a GameObject hierarchy (or of a single component's object, or of an
// asset), with the serialized field values copied and references inside the copied hierarchy re-pointed to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null) return CloneAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = null;
            EngineLoop.Deferred(() =>
            {
                copy = CopyObjects(sourceGo, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
                copy.name = sourceGo.name + "(Clone)";
                var t = copy.transform;
                if (parent != null) t.SetParent(parent, worldStays);
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
                // activation runs Awake/OnEnable once the whole copy exists (deferred to the end of this block)
                foreach (var g in copy.Hierarchy(true)) g.activeSelfFlag = false;
                foreach (var pair in map)
                    if (pair.Key is GameObject src && src.activeSelfFlag)
                    {
                        var g = (GameObject)pair.Value;
                        bool was = g.activeInHierarchy;
                        g.activeSelfFlag = true;
                        if (!was && g.activeInHierarchy) EngineLoop.ActiveChanged(g, true);
                    }
            });
            return original is GameObject ? copy : (Object)map[original];
        }

        // Creates the copied GameObjects and components (no lifecycle yet), filling the source-to-copy map.
        static GameObject CopyObjects(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false, src.isPlaceholder) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = false;
            map[src] = go;
            var st = (RectTransform)src.transform; var dt = (RectTransform)go.transform;
            map[st] = dt;
            dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax; dt.pivot = st.pivot; dt.sizeDelta = st.sizeDelta;
            dt.anchoredPosition3D = st.anchoredPosition3D; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || !Object.Alive(c)) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObjectRef = go;
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cg = CopyObjects(child.gameObject, map);
                var ct = (RectTransform)cg.transform;
                var keep = ct.anchoredPosition3D;
                ct.parentRef = dt; dt.children.Add(ct);
                ct.anchoredPosition3D = keep;
            }
            foreach (var c in go.components) if (c is MonoBehaviour) EngineLoop.Added(c);
            return go;
        }

        static Object CloneAsset(Object original)
        {
            if (original is Material material) return new Material(material) { name = material.name + "(Clone)" };
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            CopyFields(original, copy, original.GetType(), map);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Copies the fields Unity would serialize (all fields of engine types), from the most derived type up to the engine's base classes.
        internal static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly && f.DeclaringType.Assembly != engine || f.IsLiteral) continue;
                    if (f.IsNotSerialized) continue;
                    bool engineField = f.DeclaringType.Assembly == engine;
                    if (!engineField && !IsSerialized(f)) continue;
                    if (!engineField && !Serializable(f.FieldType)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, engineField));
                }
        }
        internal static bool IsSerialized(FieldInfo f) => !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engineField)
        {
            switch (v)
            {
                // Null stays null here, even for a field of a [Serializable] class type, where
                // Unity's serializer gives such a field a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engineField), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) nl.Add(CopyValue(item, map, engineField));
                return nl;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                // Makes the value's runtime type, where Unity outside SerializeReference rebuilds
                // a plain serialized field as its declared type.
                var copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, type, map);
                return copy;
            }
            // In a script's own field, a value that is not an array, a List or a copyable
            // [Serializable] class is set to null: for example a Dictionary, which Unity does not
            // serialize and so leaves at whatever the copy's constructor gave it.
            return engineField ? v : null;
        }
    }
}
