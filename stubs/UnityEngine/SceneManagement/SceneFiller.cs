// Stand-in for what a scene file would hold: once a builder has made a scene, every empty
// serialized reference of the game's components is filled as a blank scene would fill it. A
// reference to one of the game's components gets the scene's component of that type (a new blank
// object holding one if there is none); a GameObject or engine component gets a blank object named
// after the field, child of the component's object; an array or List gets blank elements named
// field[i] (as many as the builder made room for, else one); an AnimationCurve gets a straight
// line from (0,0) to (1,1). Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    internal static class SceneFiller
    {
        internal static void Fill(List<MonoBehaviour> scene)
        {
            for (int i = 0; i < scene.Count; i++)
            {
                MonoBehaviour c = scene[i];
                if (Engine.IsEngineType(c.GetType()) || c.destroyed) continue;
                for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Engine.IsSerialized(f)) FillField(c, f, scene);
            }
        }

        static void FillField(MonoBehaviour c, FieldInfo f, List<MonoBehaviour> scene)
        {
            Type type = f.FieldType;
            object value = f.GetValue(c);
            if (type == typeof(AnimationCurve))
            {
                if (value == null) f.SetValue(c, AnimationCurve.Linear(0f, 0f, 1f, 1f));
            }
            else if (type.IsArray && Fillable(type.GetElementType()))
            {
                var array = (Array)value ?? Array.CreateInstance(type.GetElementType(), 1);
                for (int i = 0; i < array.Length; i++)
                    if (IsEmpty(array.GetValue(i))) array.SetValue(Make(type.GetElementType(), f.Name + "[" + i + "]", c, scene), i);
                f.SetValue(c, array);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Fillable(type.GetGenericArguments()[0]))
            {
                Type element = type.GetGenericArguments()[0];
                var list = (IList)value;
                if (list == null)
                {
                    list = (IList)Activator.CreateInstance(type);
                    list.Add(null);
                }
                for (int i = 0; i < list.Count; i++)
                    if (IsEmpty(list[i])) list[i] = Make(element, f.Name + "[" + i + "]", c, scene);
                f.SetValue(c, list);
            }
            else if (Fillable(type) && IsEmpty(value))
            {
                f.SetValue(c, Make(type, f.Name, c, scene));
            }
        }

        static bool IsEmpty(object value) { return value == null || (value is Object o && o == null); }

        static bool Fillable(Type type)
        {
            return type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract);
        }

        static Object Make(Type type, string name, MonoBehaviour owner, List<MonoBehaviour> scene)
        {
            if (!Engine.IsEngineType(type))
            {
                foreach (MonoBehaviour b in scene)
                    if (type.IsInstanceOfType(b) && !b.destroyed) return b;
                // The scene has none: a blank object holding one, filled and woken with the rest.
                return new GameObject(type.Name).AddComponent(type);
            }
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
        }
    }
}
