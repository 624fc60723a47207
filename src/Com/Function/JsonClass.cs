/*
 * Converts objects to and from JSON with Newtonsoft.Json. Both directions share one settings
 * object, so both skip null values.
 */
using Newtonsoft.Json;

namespace Com.Function
{
    /// <summary>
    /// JSON转换：管线实体存入图形扩展记录的文本格式
    /// </summary>
    public static class JsonClass
    {
        /// <summary>
        /// 转换设置：空值不写出（读回时保持实体的默认值）
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// 对象转为JSON文本（标注JsonIgnore的临时成员与计算成员不写出）
        /// </summary>
        public static string ObjectToJSON(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>
        /// JSON文本转为对象
        /// </summary>
        public static T JsonToObject<T>(string json)
        {
            // Because nulls are ignored here too, a JSON null leaves the target property at its
            // initial value rather than setting it to null.
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
