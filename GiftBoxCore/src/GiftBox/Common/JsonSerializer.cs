/*
 * Turns any object into JSON text and back through JavaScriptSerializer, making a new serializer
 * for each call, so calls share no serializer state.
 */
namespace GiftBox.Common
{
    using System.Web.Script.Serialization;

    public static class JsonSerializer
    {
        public static string ToJSON<T>(T obj)
        {
            return new JavaScriptSerializer().Serialize(obj);
        }

        public static T DeserializeJSon<T>(string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }
    }
}
