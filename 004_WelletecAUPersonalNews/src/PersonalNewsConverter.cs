using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Welletec.AU.PersonalNews {
    ///<summary>
    ///Чтение сообщения {Title, CreationTime, ContentType, Body, Link}. CreationTime записывается в виде
    ///dd.MM.yyyy HH:mm zzz (например 01.02.2024 10:30 +03:00) и приводится к местному времени;
    ///ContentType - имя или номер NewsContentType.
    ///</summary>
    public class PersonalNewsConverter : JsonConverter {
        public override bool CanConvert(Type objectType) {
            return objectType == typeof(PersonalNews);
        }

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            reader.DateParseHandling = DateParseHandling.None;
            JObject message = JObject.Load(reader);

            DateTime creationtime = DateTimeOffset.ParseExact((string)message["CreationTime"], "dd.MM.yyyy HH:mm zzz", CultureInfo.InvariantCulture).LocalDateTime;
            NewsContentType contenttype = (NewsContentType)Enum.Parse(typeof(NewsContentType), (string)message["ContentType"] ?? nameof(NewsContentType.Text), true);

            return new PersonalNews().GetPersonalNews((string)message["Title"], creationtime, contenttype, (string)message["Body"], (string)message["Link"]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }
    }
}
