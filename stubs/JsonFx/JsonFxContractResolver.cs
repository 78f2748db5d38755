// Stand-in for JsonFx (bundled with the A* Pathfinding Project), handed on to Newtonsoft.Json:
// Settings reads and writes JSON as JsonFx does, skipping the members marked [JsonIgnore] and
// setting each member read from JSON anew (a list the constructor made is replaced, not added to).
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
    public class JsonFxContractResolver : DefaultContractResolver
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new JsonFxContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Ignored |= member.IsDefined(typeof(JsonIgnoreAttribute), true);
            return property;
        }
    }
}
