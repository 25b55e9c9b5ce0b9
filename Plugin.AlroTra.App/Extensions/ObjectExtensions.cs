namespace Plugin.AlroTra.App.Extensions
{
    using System.IO;
    using System.Xml.Serialization;

    using Newtonsoft.Json;
    
    /// <summary>
    /// Расширения для <see cref="object"/>
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Приводит объект в строку JSON
        /// </summary>
        /// <param name="source">
        /// Источник
        /// </param>
        /// <param name="formatting">
        /// Форматирование
        /// </param>
        /// <returns>
        /// Строка в формате JSON
        /// </returns>
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
        {
            // Reference loops are skipped rather than throwing, and nulls are written out
            // explicitly.
            var serializerSettings = new JsonSerializerSettings
                                         {
                                             Formatting = formatting,
                                             NullValueHandling = NullValueHandling.Include,
                                             ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                                             PreserveReferencesHandling = PreserveReferencesHandling.None,
                                             ObjectCreationHandling = ObjectCreationHandling.Replace
                                         };

            // A null source yields an empty string, not the JSON literal "null".
            if (source != null)
            {
                return JsonConvert.SerializeObject(source, serializerSettings);
            }

            return string.Empty;
        }

        /// <summary>
        /// Приводит объект в строку XML
        /// </summary>
        /// <param name="source">
        /// Источник
        /// </param>
        /// <typeparam name="T">
        /// Тип источника
        /// </typeparam>
        /// <returns>
        /// Строка в формате XML
        /// </returns>
        public static string ToXml<T>(this T source)
            where T : class
        {
            // Serializes by the compile-time type T, so members present only on a derived runtime
            // type are not written.
            var serializer = new XmlSerializer(typeof(T));
            using var writer = new StringWriter();
            serializer.Serialize(writer, source);
            return writer.ToString();
        }
    }
}
