using System;
using System.Collections.Generic;

using Galmetec.CodeGen.Common;
using Pathfinding.Serialization.JsonFx;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// Plain data holder with no validation, so every property may be null or zero until set.
    /// </summary>
    public class ShopProduct
    {
        /// <summary>
        /// Readonly field initialized here, so every instance reports this value regardless of the
        /// data it was built from.
        /// </summary>
        public readonly string Version = "1.0.0";

        public StatusType Status { get; set; }

        public int UserId { get; set; } //App provides the user Id

        public string ProductDefId { get; set; } //Id of the product definition
        public int ProductType { get; set; } //Integer substitute for text values.

        public string PurchaseUniqueId { get; set; } //System Id for verifing transaction
        public string PurchaseId { get; set; } //User friendly id of transaction
        public string ReceiptProductId { get; set; } //BundleId in case of iOS

        /// <summary>
        /// Kept as a string, so no currency or number format is enforced here.
        /// </summary>
        public string Worth { get; set; } //Money worth of the purchase.
    }

    public class HeroProficiency 
    {
        [JsonIgnore]
        public static int PointsMaxCount = 10;
        public HeroProficiency()
        {
            // Sized from ProficiencyMaxCount when constructed, so with the default of 3 every new
            // instance starts with three tier levels, all 0. Changing the static later does not
            // resize existing lists.
            TierIndexes = new List<int>();
            for ( int i = 0; i < ProficiencyMaxCount; ++i ) 
            {
                TierIndexes.Add(0);
            }
        }

        /// <summary>
        /// Static and JsonIgnore'd, so these limits are never serialized and are shared by every
        /// instance; a client and server with different values disagree silently.
        /// </summary>
        [JsonIgnore]
        public static int ProficiencyMaxCount = 3;
        [JsonIgnore]
        public static int ProficiencyTresholdCount = 3;

        //The type associated with this proficiency, could be
        //the skill type, mutation type, or item type
        //Should be easily translated to code queryable names
        //via the gamedata things.
        public string Type { get; set; }

        //The level of restrction per proficiency,
        //this could only count up to the value associated with
        //the Tier controller. Meaning if a tier controller of
        //say 3 tier is present, and you have a tier of 2 in hero proficiency,
        //you can only incur into allowing one tier controller to be slotted.
        //A secondary controller before you could trick this restriction
        //producing a permutation where you can have an extra tier controller
        //reducing to 1 for the restriction controller. 
        public List<int> TierIndexes { get; set; }

        //Helper function
        public ProficiencyType ProficiencyType { get { return (ProficiencyType)Enum.Parse(typeof(ProficiencyType), Type); } set { Type = value.ToString(); } }
    }

    //We are matching the same type with the proficiency graph hierarchy
    public enum ProficiencyType { Skill, Item, Mutation };
}
