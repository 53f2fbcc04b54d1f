using Newtonsoft.Json;
using TELTATRO.UI.DataAccess.Serialization;

namespace TELTATRO.UI.DataAccess.Extensions;

public static class JsonExtensions
{
    /// <summary>
    /// Numbers are written through DecimalJsonConverter, so 2.500m is sent as 2.5.
    /// </summary>
    public static string ToJson<T>(this T data) => JsonConvert.SerializeObject(data, new DecimalJsonConverter());

    public static T FromJson<T>(this string json) => JsonConvert.DeserializeObject<T>(json);
}
