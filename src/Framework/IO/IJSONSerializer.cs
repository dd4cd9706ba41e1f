/*
 * Objects that fill a JSON node to save and read one to load, reporting success or failure.
 */
namespace Framework.IO
{
    public enum JSONSerializerResult
    {
        Success,
        Failed
    }

    public interface IJSONSerializer
    {
        void OnJSONSerialize(JSONNode json, out JSONSerializerResult result);
        void ONJSONDeserialize(JSONNode json, out JSONSerializerResult result);
    }
}
