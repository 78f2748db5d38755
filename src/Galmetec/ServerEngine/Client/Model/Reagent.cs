using System;
using Newtonsoft.Json;

namespace Galmetec.ServerEngine.Client.Model
{
    public enum ReagentType
    {
        Earth,
        Water,
        Air,
        Thunder,
        Fire
    }

    /// <summary>An amount of one reagent, the currency of the profile; the server names its type.</summary>
    public class Reagent
    {
        public string Type { get; set; }

        public int Quantity { get; set; }

        [JsonIgnore]
        public ReagentType ReagentType
        {
            get { return (ReagentType)Enum.Parse(typeof(ReagentType), Type); }
        }
    }
}
