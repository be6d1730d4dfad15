// Replaces JsonFx.Json (the 1.x Unity API: JsonReader.Deserialize<T>, JsonWriter.Serialize) over Newtonsoft.Json.
// Untyped values come back as: object -> Dictionary<string,object>; number -> int when it fits, else long,
// else double; array -> an array of the elements' common type (int[], long[], double[], string[], bool[],
// Dictionary<string,object>[]), object[] when mixed, holding nulls or empty. Typed targets get their public
// fields and settable properties filled, nested classes and arrays included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public static class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return default(T);
            return (T)Convert(Parse(value), typeof(T));
        }

        static JToken Parse(string value)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(value)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                JToken token = JToken.ReadFrom(reader);
                if (reader.Read() && reader.TokenType != JsonToken.Comment) throw new JsonReaderException("Additional text after the JSON value.");
                return token;
            }
        }

        /// <summary>The plain form of a value read with no target type.</summary>
        static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = Plain(p.Value);
                    return dict;
                case JTokenType.Array:
                    object[] items = token.Select(Plain).ToArray();
                    Type common = CommonType(items);
                    if (common == typeof(object)) return items;
                    Array typed = Array.CreateInstance(common, items.Length);
                    for (int i = 0; i < items.Length; i++) typed.SetValue(common.IsPrimitive ? System.Convert.ChangeType(items[i], common, CultureInfo.InvariantCulture) : items[i], i);
                    return typed;
                case JTokenType.Integer:
                    if (((JValue)token).Value is long l) return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                    return (double)token;
                case JTokenType.Float: return (double)token;
                case JTokenType.String: return (string)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                default: return ((JValue)token).Value;
            }
        }

        static Type CommonType(object[] items)
        {
            if (items.Length == 0 || items.Any(i => i == null)) return typeof(object);
            Type[] types = items.Select(i => i.GetType()).Distinct().ToArray();
            if (types.Length == 1) return types[0];
            if (types.All(t => t == typeof(int) || t == typeof(long))) return typeof(long);
            if (types.All(t => t == typeof(int) || t == typeof(long) || t == typeof(double))) return typeof(double);
            return typeof(object);
        }

        static object Convert(JToken token, Type type)
        {
            if (type == typeof(object)) return Plain(token);
            if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(JToken)) return token;

            Type nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null) return Convert(token, nullable);

            if (type == typeof(string))
                return token.Type == JTokenType.String ? (string)token : System.Convert.ToString(Plain(token), CultureInfo.InvariantCulture);
            if (type.IsEnum)
            {
                if (token.Type == JTokenType.String)
                {
                    string name = (string)token;
                    return long.TryParse(name, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number) ? Enum.ToObject(type, number) : Enum.Parse(type, name, true);
                }
                return Enum.ToObject(type, System.Convert.ToInt64(Plain(token), CultureInfo.InvariantCulture));
            }
            if (type.IsPrimitive || type == typeof(decimal))
                return System.Convert.ChangeType(Plain(token), type, CultureInfo.InvariantCulture);

            if (type.IsArray)
            {
                Type element = type.GetElementType();
                JArray array = Expect<JArray>(token, type);
                Array result = Array.CreateInstance(element, array.Count);
                for (int i = 0; i < array.Count; i++) result.SetValue(Convert(array[i], element), i);
                return result;
            }

            Type dictionary = GenericOf(type, typeof(IDictionary<,>));
            if (dictionary != null)
            {
                Type[] args = dictionary.GetGenericArguments();
                if (args[0] != typeof(string)) throw new JsonSerializationException("Dictionary keys must be strings: " + type);
                IDictionary result = (IDictionary)Activator.CreateInstance(type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(args) : type);
                foreach (JProperty p in Expect<JObject>(token, type).Properties()) result[p.Name] = Convert(p.Value, args[1]);
                return result;
            }

            Type list = GenericOf(type, typeof(IEnumerable<>));
            if (list != null && token.Type == JTokenType.Array)
            {
                Type element = list.GetGenericArguments()[0];
                IList result = (IList)Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(element) : type);
                foreach (JToken item in token) result.Add(Convert(item, element));
                return result;
            }

            JObject obj = Expect<JObject>(token, type);
            object target = Activator.CreateInstance(type, true);
            foreach (JProperty p in obj.Properties())
            {
                MemberInfo member = FindMember(type, p.Name, StringComparison.Ordinal) ?? FindMember(type, p.Name, StringComparison.OrdinalIgnoreCase);
                if (member is FieldInfo field) field.SetValue(target, Convert(p.Value, field.FieldType));
                else if (member is PropertyInfo property) property.SetValue(target, Convert(p.Value, property.PropertyType));
            }
            return target;
        }

        static T Expect<T>(JToken token, Type type) where T : JToken
        {
            if (token is T t) return t;
            throw new JsonSerializationException("Cannot read " + token.Type + " as " + type + " at " + token.Path);
        }

        static Type GenericOf(Type type, Type definition)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition) return type;
            return type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
        }

        static MemberInfo FindMember(Type type, string name, StringComparison comparison)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (!f.IsInitOnly && string.Equals(f.Name, name, comparison)) return f;
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.CanWrite && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0 && string.Equals(p.Name, name, comparison)) return p;
            return null;
        }
    }

    public static class JsonWriter
    {
        /// <summary>Dictionaries as objects, lists and arrays as arrays, enums as their numbers, and any
        /// other object as its public fields then its public readable properties.</summary>
        public static string Serialize(object value)
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = Formatting.None;
                Write(writer, value, 0);
            }
            return text.ToString();
        }

        static void WriteNumber(JsonTextWriter writer, double value, string text)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) writer.WriteNull();
            else writer.WriteRawValue(text);
        }

        static void Write(JsonTextWriter writer, object value, int depth)
        {
            if (depth > 64) throw new JsonSerializationException("Too deep (a reference loop?)");
            switch (value)
            {
                case null: writer.WriteNull(); return;
                case string s: writer.WriteValue(s); return;
                case bool b: writer.WriteValue(b); return;
                case char c: writer.WriteValue(c.ToString()); return;
                // Enums are written as their numbers in this stub, unlike JsonFx 1.x, whose writer
                // gives an enum's name as a string.
                case Enum e: writer.WriteValue(System.Convert.ToInt64(e, CultureInfo.InvariantCulture)); return;
                case float f: WriteNumber(writer, f, f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double d: WriteNumber(writer, d, d.ToString("R", CultureInfo.InvariantCulture)); return;
                case decimal m: writer.WriteValue(m); return;
                case DateTime dt: writer.WriteValue(dt.ToString("o", CultureInfo.InvariantCulture)); return;
                case JToken token: token.WriteTo(writer); return;
                case IDictionary dict:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        writer.WritePropertyName(System.Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        Write(writer, entry.Value, depth + 1);
                    }
                    writer.WriteEndObject();
                    return;
                case IEnumerable items:
                    writer.WriteStartArray();
                    foreach (object item in items) Write(writer, item, depth + 1);
                    writer.WriteEndArray();
                    return;
            }
            if (value.GetType().IsPrimitive) { writer.WriteRawValue(System.Convert.ToString(value, CultureInfo.InvariantCulture)); return; }

            writer.WriteStartObject();
            Type type = value.GetType();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                writer.WritePropertyName(field.Name);
                Write(writer, field.GetValue(value), depth + 1);
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // A property of the declaring type itself (Vector3.normalized) would never end.
                if (!property.CanRead || !property.GetMethod.IsPublic || property.GetIndexParameters().Length > 0 || property.PropertyType == type) continue;
                writer.WritePropertyName(property.Name);
                Write(writer, property.GetValue(value), depth + 1);
            }
            writer.WriteEndObject();
        }
    }
}
