// Stand-in for Mono.Android's Java.Lang base types, Android.Runtime's binding attributes and Org.Json's JSONObject.
using System;
using System.Text.Json;

namespace Java.Lang
{
    public class Object
    {
    }

    public interface ICharSequence
    {
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value;
        }

        public override string ToString() => _value;
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        private readonly JsonElement _json;

        public JSONObject(string json)
        {
            _json = JsonDocument.Parse(json).RootElement.Clone();
        }

        public bool Has(string name) => _json.TryGetProperty(name, out _);

        public string GetString(string name)
        {
            // A missing name throws KeyNotFoundException from JsonElement in this stub, unlike
            // Org.Json, which throws JSONException.
            var value = _json.GetProperty(name);
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }

        public JSONObject GetJSONObject(string name) => new JSONObject(_json.GetProperty(name).GetRawText());

        public override string ToString() => _json.GetRawText();
    }
}
