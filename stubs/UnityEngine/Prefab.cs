// Stand-in for the Unity engine's scene and prefab loading. A view is given in its plainest form: one
// component type a line (or more joined by '+' on one object), optionally followed by the first one's field settings:
//     TypeName field=value list=3 child=!Type1+Type2{field=value;field=value} items=TypeA,TypeB,-
//     event=Type.Method(argument) data={field=value} asset={field=value} file=Folder/Name
// A value sets a number, text (_ for a space, \_ for an underscore), bool or enum field, or enabled; for a GameObject or component
// field it names the components of a new child, each with its own settings in braces ('!' makes it
// inactive, '-' leaves the field empty, '@' takes the component's own object, '@name' a child made for
// an earlier setting of the same component or one above it, named after its field: m_Panels0 for a list's first); a list field takes its elements
// separated by commas, or a count; an event field calls a method of a component in the view (the one on the event's object or
// above it, else the first); a serializable object or a struct takes its settings in braces, and so does an asset of a script's
// own type; a text asset field names its file under Resources; a line written as such a child (Button{m_OnClick=Type.Method}+Text)
// makes a child of the first line's object, and a line A+B puts both on one object; a sprite, texture, sound or material field gets a blank placeholder. Every other serialized GameObject or component field left empty is filled as
// Unity's serialized references would be: with the script named in the view, or a component of that
// type on the same object or above it, else with a new blank child holding it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Prefab
    {
        static Dictionary<string, Type> s_types;

        internal static Type FindType(string name)
        {
            if (s_types == null)
            {
                s_types = new Dictionary<string, Type>();
                foreach (Assembly a in Assemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in types)
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                        {
                            s_types[t.FullName] = t;
                            if (!s_types.ContainsKey(t.Name) || t.Namespace == null) s_types[t.Name] = t;
                        }
                }
            }
            Type found;
            if (!s_types.TryGetValue(name, out found))
            {
                s_types = null;
                throw new ArgumentException("No component type named " + name);
            }
            return found;
        }

        /// <summary>The loaded assemblies and the others beside the program (the scripts).</summary>
        static IEnumerable<Assembly> Assemblies()
        {
            List<Assembly> found = AppDomain.CurrentDomain.GetAssemblies().ToList();
            HashSet<string> names = new HashSet<string>(found.Select(a => a.GetName().Name));
            foreach (string file in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(file);
                if (!name.StartsWith("System") && !name.StartsWith("Microsoft") && names.Add(name))
                    try { found.Add(Assembly.LoadFrom(file)); } catch (BadImageFormatException) { }
            }
            return found;
        }

        class Build
        {
            public readonly List<Component> named = new List<Component>();
            public readonly List<Component> all = new List<Component>();
        }

        /// <summary>A scene: each line is a root object holding that component.</summary>
        internal static void BuildScene(IEnumerable<string> lines)
        {
            List<Component> roots = Make(lines, type => new GameObject(type.Name).AddComponent(type));
            Time.LevelLoaded();
            foreach (Component c in roots) if (c.gameObject.activeInHierarchy) Engine.WakeTree(c.gameObject);
        }

        /// <summary>A prefab: every line is a component of the one root object. The result is an asset.</summary>
        internal static GameObject BuildAsset(string name, IEnumerable<string> lines)
        {
            GameObject go = new GameObject(name, true);
            Make(lines, type => go.GetComponent(type) ?? go.AddComponent(type));
            return go;
        }

        /// <summary>
        /// Places each line's component, applies its settings, then fills what is left empty; the
        /// components wake only after, so they see the whole view.
        /// </summary>
        static List<Component> Make(IEnumerable<string> lines, Func<Type, Component> place)
        {
            Build build = new Build();
            Engine.s_building++;
            try
            {
                List<(Component, string[])> settings = new List<(Component, string[])>();
                List<string> children = new List<string>();
                foreach (string line in lines)
                {
                    string[] words = Split(line);
                    if (words.Length == 0 || words[0].StartsWith("#")) continue;
                    if (words[0].IndexOfAny(new[] { '{', '!' }) >= 0) { children.Add(words[0]); continue; }
                    string[] types = words[0].Split('+');
                    Component c = place(FindType(types[0]));
                    build.named.Add(c); build.all.Add(c);
                    foreach (string more in types.Skip(1)) build.all.Add(c.gameObject.AddComponent(FindType(more)));
                    settings.Add((c, words));
                }
                foreach ((Component c, string[] words) in settings) Apply(c, words.Skip(1), c, build);
                foreach (string child in children) Parse(typeof(GameObject), child, build.named[0], child.TrimStart('!').Split('{', '+')[0], build, null);
                foreach (Component c in build.all.ToArray()) Fill(c, build);
            }
            finally { Engine.s_building--; }
            return build.named;
        }

        static string[] Split(string line)
        {
            return line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static void Apply(object target, IEnumerable<string> settings, Component owner, Build build)
        {
            foreach (string setting in settings)
            {
                int eq = setting.IndexOf('=');
                string fieldName = setting.Substring(0, eq), value = setting.Substring(eq + 1);
                if (fieldName == "enabled" && target is Behaviour behaviour) { behaviour.m_enabled = bool.Parse(value); continue; }
                FieldInfo f = Serialized.Field(target.GetType(), fieldName);
                if (f == null) throw new ArgumentException(target.GetType().Name + " has no serialized field " + fieldName);
                f.SetValue(target, Parse(f.FieldType, value, owner, f.Name, build, f.GetValue(target)));
            }
        }

        /// <summary>Splits at the separator where it stands outside braces.</summary>
        static List<string> SplitTop(string s, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                else if (s[i] == separator && depth == 0) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(s.Substring(start));
            return parts;
        }

        /// <summary>"Name{a=1;b=2}" gives Name and the settings inside the braces.</summary>
        static string Settings(string spec, out List<string> settings)
        {
            int brace = spec.IndexOf('{');
            settings = brace < 0 ? new List<string>() : SplitTop(spec.Substring(brace + 1, spec.Length - brace - 2), ';').Where(x => x != "").ToList();
            return brace < 0 ? spec : spec.Substring(0, brace);
        }

        static object Parse(Type type, string value, Component owner, string name, Build build, object current)
        {
            Type element = Serialized.ElementType(type);
            if (element != null)
            {
                List<string> items = int.TryParse(value, out int count) && (Serialized.IsObject(element) || Serialized.IsSerializableClass(element) || IsAsset(element))
                    ? Enumerable.Repeat("", count).ToList() : SplitTop(value, ',');
                IList list = Serialized.NewList(type, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = Parse(element, items[i], owner, name + i, build, null);
                    if (type.IsArray) list[i] = item; else list.Add(item);
                }
                return list;
            }
            if (Serialized.IsObject(type))
            {
                if (value == "-") return null;
                if (value == "") return Child(type, null, owner, name, build);
                if (value.StartsWith("@"))
                {
                    Transform found = value == "@" ? owner.transform : null;
                    for (Transform t = owner.transform; found == null && t != null; t = t.parent) found = t.Find(value.Substring(1));
                    if (found == null) throw new ArgumentException("No child " + value + " of " + owner.GetType().Name);
                    return type == typeof(GameObject) ? (object)found.gameObject : found.GetComponent(type);
                }
                bool inactive = value.StartsWith("!");
                List<(Type, List<string>)> parts = new List<(Type, List<string>)>();
                foreach (string part in SplitTop(value.TrimStart('!'), '+').Where(x => x != ""))
                {
                    string typeName = Settings(part, out List<string> settings);
                    parts.Add((FindType(typeName), settings));
                }
                object o = Child(type, parts.Select(x => x.Item1).ToArray(), owner, name, build);
                GameObject go = (o as GameObject) ?? ((Component)o).gameObject;
                foreach ((Type t, List<string> settings) in parts) Apply(go.GetComponent(t), settings, go.GetComponent(t), build);
                if (inactive) go.m_active = false;
                return o;
            }
            if (IsAsset(type)) return BlankAsset(type, value);
            if (type == typeof(TextAsset)) return Resources.Load<TextAsset>(value);
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                Settings(value, out List<string> settings);
                Apply(asset, settings, owner, build);
                return asset;
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
            {
                Events.UnityEventBase e = (Events.UnityEventBase)(current ?? Activator.CreateInstance(type, true));
                foreach (string call in value.Split(','))
                {
                    int open = call.IndexOf('(');
                    string[] parts = (open < 0 ? call : call.Substring(0, open)).Split('.');
                    Component target = null;
                    for (Transform t = owner.transform; target == null && t != null; t = t.parent) target = t.gameObject.GetComponent(parts[0]);
                    target = target ?? build.all.FirstOrDefault(c => c.GetType().Name == parts[0]);
                    if (target == null) throw new ArgumentException("No " + parts[0] + " in the view for " + call);
                    e.m_PersistentCalls.Add(new Events.PersistentCall { m_Target = target, m_MethodName = parts[1], m_Argument = open < 0 ? null : call.Substring(open + 1).TrimEnd(')') });
                }
                return e;
            }
            if (Serialized.IsSerializableClass(type) || (type.IsValueType && value.StartsWith("{")))
            {
                object o = current ?? Serialized.New(type);
                Settings(value, out List<string> settings);
                Apply(o, settings, owner, build);
                return o;
            }
            if (type == typeof(string)) return string.Join("_", value.Split("\\_").Select(part => part.Replace('_', ' ')));
            if (type.IsEnum) return Enum.Parse(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static bool IsAsset(Type t) { return t == typeof(Sprite) || t == typeof(Texture2D) || t == typeof(AudioClip) || t == typeof(Material); }

        /// <summary>A blank placeholder for an art or sound asset, as the view names it.</summary>
        static Object BlankAsset(Type type, string name)
        {
            Texture2D texture = new Texture2D(1, 1);
            Object asset = type == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f))
                : type == typeof(AudioClip) ? new AudioClip() : type == typeof(Material) ? new Material((Shader)null) : (Object)texture;
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// A new child of the owner, holding the given components (or the one the field needs). A blank
        /// one is filled at once; the named ones once their settings are applied, in the build's last pass.
        /// </summary>
        static object Child(Type fieldType, Type[] components, Component owner, string name, Build build)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            bool blank = components == null;
            if (blank && typeof(Component).IsAssignableFrom(fieldType) && !typeof(Transform).IsAssignableFrom(fieldType))
                components = new[] { fieldType };
            foreach (Type t in components ?? Type.EmptyTypes)
            {
                Component c = go.GetComponent(t) ?? go.AddComponent(t);
                build.all.Add(c);
                if (blank) Fill(c, build);
            }
            if (fieldType == typeof(GameObject)) return go;
            return go.GetComponent(fieldType);
        }

        /// <summary>
        /// Fills what a scene or prefab would have set: a script named in the view, or a component on
        /// the same object or above it, else a new blank child; empty lists, empty text, new serializable
        /// objects.
        /// </summary>
        static void Fill(Component c, Build build)
        {
            foreach (FieldInfo f in Serialized.Fields(c.GetType()))
            {
                if (!Serialized.IsProjectType(f.DeclaringType) || f.IsDefined(typeof(HideInInspector), true)) continue;
                object value = f.GetValue(c);
                Type type = f.FieldType;
                if (value != null && !(value is Object o && o == null)) continue;
                if (type == typeof(string)) f.SetValue(c, "");
                else if (Serialized.ElementType(type) != null) f.SetValue(c, Serialized.NewList(type, 0));
                else if (Serialized.IsObject(type))
                {
                    if (type.IsAbstract || type.IsInterface) continue;
                    Component reuse = Serialized.IsProjectType(type) ? build.named.FirstOrDefault(x => type.IsInstanceOfType(x)) : null;
                    for (Transform t = c.transform; reuse == null && t != null; t = t.parent) reuse = t.gameObject.GetComponent(type);
                    f.SetValue(c, reuse != null ? (object)reuse : Child(type, null, c, f.Name, build));
                }
                else if (Serialized.IsSerializableClass(type)) f.SetValue(c, Serialized.New(type));
            }
        }
    }

    /// <summary>Unity's view of a script's fields: what it serializes, and how Instantiate copies it.</summary>
    internal static class Serialized
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsProjectType(Type t) { return t.Assembly != typeof(Object).Assembly; }
        internal static bool IsObject(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || (t.IsInterface && t.Namespace == null);
        }
        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !t.IsAbstract && (HasEmptyConstructor(t) || !t.Assembly.GetName().Name.StartsWith("System"));
        }
        static bool HasEmptyConstructor(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }
        /// <summary>A new serializable object; as Unity's deserializer, it makes one without a parameterless constructor too.</summary>
        internal static object New(Type t)
        {
            return HasEmptyConstructor(t) ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }
        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }
        internal static IList NewList(Type t, int count)
        {
            return t.IsArray ? Array.CreateInstance(t.GetElementType(), count) : (IList)Activator.CreateInstance(t);
        }

        internal static FieldInfo[] Fields(Type type)
        {
            if (s_fields.TryGetValue(type, out FieldInfo[] found)) return found;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return s_fields[type] = list.ToArray();
        }

        internal static FieldInfo Field(Type type, string name) { return Fields(type).FirstOrDefault(f => f.Name == name); }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, 0));
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return value;
            if (depth > 8) return value;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (ElementType(t) != null)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(Copy(item, map, depth + 1));
                return copy;
            }
            if (IsSerializableClass(t))
            {
                object copy = New(t);
                foreach (FieldInfo f in Fields(t)) f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}
