// JSON shapes shared by the data types: enums go to Kodi as its strings, and the item of a
// Playlist.OnAdd notification is decoded into the class that fits its "type".
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace KodiSimplSharp
{
    /// <summary>
    /// Writes an enum value as Kodi's string: the member's EnumMember value, or else its name in
    /// lower case. Reading takes Kodi's string back to the value.
    /// </summary>
    internal class KodiEnumConverter : JsonConverter
    {
        private static string KodiName(FieldInfo field)
        {
            var member = (EnumMemberAttribute)Attribute.GetCustomAttribute(field, typeof(EnumMemberAttribute));
            return member != null ? member.Value : field.Name.ToLowerInvariant();
        }

        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetValue(null).Equals(value))
                {
                    writer.WriteValue(KodiName(field));
                    return;
                }
            }
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Type type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            string text = Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (KodiName(field) == text)
                    return field.GetValue(null);
            }
            return Enum.Parse(type, text, true);
        }
    }

    /// <summary>
    /// Reads a Notifications item as a MovieItem ("movie"), an AudioItem ("song") or a plain Item.
    /// </summary>
    internal class NotificationItemConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject item = JObject.Load(reader);
            switch ((string)item["type"])
            {
                case "movie":
                    return item.ToObject<Notifications.MovieItem>(serializer);
                case "song":
                    return item.ToObject<Notifications.AudioItem>(serializer);
                default:
                    return item.ToObject<Notifications.Item>(serializer);
            }
        }
    }
}
