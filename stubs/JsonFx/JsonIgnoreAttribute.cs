// Stand-in for JsonFx (Pathfinding.Serialization.JsonFx, the JSON library that the game's server
// model marks its members with), handed on to Newtonsoft.Json: Settings reads and writes JSON as
// JsonFx does, skipping the members marked [JsonIgnore] and setting each member read from JSON
// anew (a list the constructor made is replaced, not added to).
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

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
