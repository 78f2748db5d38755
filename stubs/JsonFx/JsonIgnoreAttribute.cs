// Stand-in for JsonFx (bundled with the A* Pathfinding Project): the attribute that keeps a member
// out of JSON. The game's JSON is read with Newtonsoft.Json here, which has its own.
using System;

namespace Pathfinding.Serialization.JsonFx
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
