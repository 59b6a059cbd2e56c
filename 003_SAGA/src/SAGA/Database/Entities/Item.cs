/*
 * Item is the persisted record for the "items" table. It holds shared fields such as rarity, shop
 * flags, prices and tier, plus one optional info object per kind of item, and each nested type
 * carries the data for its kind. Assigning Type keeps those info objects consistent: it creates
 * the one matching the new type and nulls the ones that case lists. On a new Item every info
 * object is null until Type is set to a kind that has a case. The nested list classes hold
 * equipment slots, equipped items and effects, and the two slot lists offer first-match lookups by
 * slot.
 */
namespace Saga.Database.Entities {
    using System;
    using System.ComponentModel;
    using Saga.Security;
    using Saga.Common;
    using Saga.Database.Entities;

    /// <summary>
    /// Registered under the "items" table name, the same name ItemList uses.
    /// </summary>
    [TableDb("items", "Items")]
    [TypeConverter(typeof(JSONClassConverter<Item>))]
    public class Item : DbEntity {
        //==========================================
        //
        // SCRIPT
        //
        //============================================
        #region SCRIPT
        [Db("tid", true, true)] public string TitleID { get; set; }
        [Db("did", false, true)] public string DescriptionID { get; set; }
        /// <summary>
        /// Setting Type reshapes the item. The matching info object is created only if it is null,
        /// so existing data survives when the same type is set again, and each case clears the
        /// objects it lists. None, or any value without a case, changes nothing but the stored
        /// type. No case clears Currency, Quest or Misc, so data in them survives a type change.
        /// </summary>
        [Db("type")]
        public RewardItemType Type
        {
            get { return _Type; }
            set {
                _Type = value;
                switch(_Type) {
                    // Currency keeps its CurrencyItemInfo and clears the eight other kind-specific
                    // objects it names.
                    case RewardItemType.Currency:
                        if(Currency == null)
                            Currency = new CurrencyItemInfo();
                        Consumable = null;
                        Effect = null;
                        Token = null;
                        Region = null;
                        Experience = null;
                        Equippment = null;
                        Recipe = null;
                        Material = null;
                        break;
                    // Currency is not in this list, so an item changed from currency to equipment
                    // still carries its Currency data.
                    case RewardItemType.Equipment:
                        if(Equippment == null)
                            Equippment = new EquippmentItemInfo();
                        Effect = null;
                        Token = null;
                        Region = null;
                        Experience = null;
                        Consumable = null;
                        Recipe = null;
                        Material = null;
                        break;
                    case RewardItemType.Experience:
                        if(Experience == null)
                            Experience = new ExperienceItemInfo();
                        Effect = null;
                        Token = null;
                        Region = null;
                        Consumable = null;
                        Equippment = null;
                        Recipe = null;
                        Material = null;
                        break;
                    case RewardItemType.Recipe:
                        if(Recipe == null)
                            Recipe = new RecipeItemInfo();
                        Effect = null;
                        Token = null;
                        Region = null;
                        Experience = null;
                        Equippment = null;
                        Consumable = null;
                        Material = null;
                        break;
                    case RewardItemType.Material:
                        if(Material == null)
                            Material = new MaterialItemInfo();
                        Effect = null;
                        Token = null;
                        Region = null;
                        Experience = null;
                        Consumable = null;
                        Recipe = null;
                        Equippment = null;
                        break;
                    case RewardItemType.Region:
                        if(Region == null)
                            Region = new RegionItemInfo();
                        Effect = null;
                        Token = null;
                        Consumable = null;
                        Experience = null;
                        Equippment = null;
                        Recipe = null;
                        Material = null;
                        break;
                    // Consumable items keep their data in Effect as a SkillRef; the Consumable
                    // info object itself is cleared here rather than created.
                    case RewardItemType.Consumable:
                        if(Effect == null)
                            Effect = new SkillRef();
                        Consumable = null;
                        Token = null;
                        Region = null;
                        Experience = null;
                        Equippment = null;
                        Recipe = null;
                        Material = null;
                        break;
                    case RewardItemType.Token:
                        if(Token == null)
                            Token = new TokenItemInfo();
                        Effect = null;
                        Consumable = null;
                        Region = null;
                        Experience = null;
                        Equippment = null;
                        Recipe = null;
                        Material = null;
                        break;
                }
            }
        }
        /// <summary>
        /// The backing field starts at None, and the info properties start null, so nothing
        /// kind-specific exists until the setter runs with a kind that has a case.
        /// </summary>
        protected RewardItemType _Type = RewardItemType.None;

        [Db("rarity")]  public Rarity rarity { get; set; }
        [Db("icon")]    public string Icon { get; set; }

        [Db("canSell")]     public bool canSell { get; set; }
        [Db("canBuy")]      public bool canBuy { get; set; }

        // If =0 then it cant be bought with Gems
        [Db("gems")] public int Gems { get; set; }

        // If =0 then it cant be bought with Coins
        [Db("buycoins")] public int BuyPrice { get; set; }
        [Db("sellcoins")] public int SellPrice { get; set; }
        [Db("tier")] public Tier Tier { get; set; }

        /// <summary>
        /// Title resolves TitleID through Lang, while the stored field is only the string id.
        /// </summary>
        public override string Title
        {
            get { return Lang.stringWithStringId(TitleID); }
        }

        
        /// <summary>
        /// Kind-specific info objects; the Type setter manages all but Quest and Misc, which are
        /// set only by direct assignment.
        /// </summary>
        [Db("effect")]      public SkillRef Effect { get; set; }
        [Db("token")]       public TokenItemInfo Token { get; set; }
        [Db("region")]      public RegionItemInfo Region { get; set; }
        [Db("experience")]  public ExperienceItemInfo Experience { get; set; }
        [Db("material")]    public MaterialItemInfo Material { get; set; }
        [Db("equippment")]  public EquippmentItemInfo Equippment { get; set; }
        [Db("consumable")]  public ConsumableItemInfo Consumable { get; set; }
        [Db("currency")]    public CurrencyItemInfo Currency { get; set; }
        [Db("recipe")]      public RecipeItemInfo Recipe { get; set; }
        [Db("quest")]       public QuestItemInfo Quest { get; set; }
        [Db("misc")]        public MiscItemInfo Misc { get; set; }
        #endregion

        /// <summary>
        /// Each new item gets a fresh GUID string as Id; setting Type to None matches no case, so
        /// no info object is created here.
        /// </summary>
        public Item() {
            Id = Guid.NewGuid().ToString();
            Type = RewardItemType.None;
            Icon = "";
        }
        #region TYPE SPECIFICS
        /// <summary>
        /// Token data holds tier bounds, class, equipment type and quality, item type and rarity
        /// filters, an item id, and a count range stored as "from" and "to".
        /// </summary>
        [TypeConverter(typeof(JSONClassConverter<TokenItemInfo>))]
        public class TokenItemInfo : DbBase {
            [Db("itemType")] public TokenItemType tokenItemType { get; set; }
            [Db("type")]     public TokenType tokenType { get; set; }
            [Db("tierMin")]  public Tier tokenTier { get; set; }
            [Db("tierMax")]  public Tier tokenTierMax { get; set; }
            [Db("class")]    public Classes tokenClass { get; set; }

            [Db("itemId")]   public string itemId { get; set; }

            [Db("iType")]   public RewardItemType itemType { get; set; }

            [Db("eType")] public EquippmentType equippmentType { get; set; }
            [Db("eQual")] public Quality equippmentQuality { get; set; }

            [Db("iRar")] public Rarity itemRarity { get; set; }

            [Db("from")] public int countMin { get; set; }
            [Db("to")] public int countMax { get; set; }

            /// <summary>
            /// The count range defaults to exactly one, from 1 to 1.
            /// </summary>
            public TokenItemInfo() {
                countMin = 1;
                countMax = 1;
            }
        }

        [TypeConverter(typeof(JSONClassConverter<QuestItemInfo>))]
        public class QuestItemInfo: DbBase {
            [Db("qs")] public QuestStatus status { get; set; }
            [Db("qid")] public string questId { get; set; }
        }

        [TypeConverter(typeof(JSONClassConverter<RegionItemInfo>))]
        public class RegionItemInfo: DbBase {
            [Db("regionID", "regions", false)]
            public string regionID { get; set; }

        }

        [TypeConverter(typeof(JSONClassConverter<MiscItemInfo>))]
        public class MiscItemInfo: DbBase {
            [Db("mit")] public MiscItemType miscItemType { get; set; }
            [Db("mia")] public int miscItemAttribute { get; set; }
        }

        /// <summary>
        /// Unlike the other info types, experience info derives from DbEntity rather than DbBase.
        /// </summary>
        [TypeConverter(typeof(JSONClassConverter<ExperienceItemInfo>))]
        public class ExperienceItemInfo: DbEntity {
            [Db("exp")] public float exp { get; set; }
        }

        [TypeConverter(typeof(JSONClassConverter<EquippmentItemInfo>))]
        public class EquippmentItemInfo : DbBase {
            [Db("etype")] public EquippmentType equippmentType { get; set; }

            [Db("minLvl")] public int minLevel { get; set; }

            [Db("exChId", "characters", false)] public string exclusiveCharacterId { get; set; }
            [Db("exChTitleId", "lang", false)] public string exclusiveCharacterTitleId { get; set; }
            [Db("drop")] public ProbabilityItemList itemsDropped { get; set; }

            [Db("qual")] public int quality { get; set; }

            // base skills
            [Db("skillsg")] public SkillWithGenDataList skills { get; set; }

            /// <summary>
            /// The drop and skill lists start empty rather than null, and quality starts at 1.
            /// </summary>
            public EquippmentItemInfo() {
                itemsDropped = new ProbabilityItemList();
                quality = 1;
                skills = new SkillWithGenDataList();
            }
        }

        /// <summary>
        /// Has no fields; the Consumable case of the Type setter clears this object and uses Effect
        /// instead.
        /// </summary>
        [TypeConverter(typeof(JSONClassConverter<ConsumableItemInfo>))]
        public class ConsumableItemInfo : DbBase {
        }

        [TypeConverter(typeof(JSONClassConverter<CurrencyItemInfo>))]
        public class CurrencyItemInfo: DbBase {
            [Db("ctype")] public CurrencyType currencyType { get; set; }
            [Db("cnt")] public int count { get; set; }
        }

        [TypeConverter(typeof(JSONClassConverter<MaterialItemInfo>))]
        public class MaterialItemInfo : DbBase { }

        [TypeConverter(typeof(JSONClassConverter<RecipeItemInfo>))]
        public class RecipeItemInfo : DbBase {
            [Db("etype")] 	public EquippmentType equippmentType { get; set; }
            [Db("itemId", "items", false)]
            public string specificItemId { get; set; }
            [Db("craftCost")] 	public int craftCost { get; set; }
            [Db("items", "itemRefs", false)] public ItemRefList itemsNeeded { get; set; }
            [Db("rarity")] 	public Rarity rarity { get; set; }
            /// <summary>
            /// The ingredient list starts empty and rarity defaults to Common.
            /// </summary>
            public RecipeItemInfo() {
                itemsNeeded = new ItemRefList();
                rarity = Rarity.Common;
            }
        }

        //==========================================
        //
        // Equpment info
        //
        //============================================
        #region Equipment
        [TypeConverter(typeof(JSONTableConverter<EquippmentItemInfoList, EquippmentItemInfo>))]
        public class EquippmentItemInfoList : DbTable<EquippmentItemInfo> { }
        //==========================================
        //
        // Equpment effect
        //
        //============================================
        [TypeConverter(typeof(JSONClassConverter<EquippmentEffectInfo>))]
        public class EquippmentEffectInfo  : DbBase {
            /// <summary>
            /// Each effect pairs a type, target, condition and duration with an integer power, plus
            /// a flag to ignore defence.
            /// </summary>
            [Db("etype")]       public EquippmentEffectType				equippmentEffectType { get; set; }
            [Db("etarget")]     public EquippmentEffectTarget			equippmentEffectTarget { get; set; }
            [Db("econd")]       public EquippmentEffectCondition		equippmentEffectCondition { get; set; }
            [Db("etime")]       public Duration							equippmentEffectDuration { get; set; }
            [Db("power")]       public int 								power { get; set; }
            [Db("ignoreDef")]   public bool                             ignoreDefence { get; set; }
        }
        //==========================================
        //
        // Equpment slot
        //
        //============================================
        [TypeConverter(typeof(JSONClassConverter<EquippmentSlotInfo>))]
        public class EquippmentSlotInfo : DbBase {
            [Db("slot")] 		public EquippmentSlot EquippmentSlot { get; set; }
            [Db("type")] 		public EquippmentType EquippmentType { get; set; }

            public EquippmentSlotInfo() {}
            /// <summary>
            /// Fills both fields at once; the parameterless constructor leaves them at their enum
            /// defaults.
            /// </summary>
            public EquippmentSlotInfo(EquippmentSlot equippmentSlot, EquippmentType equippmentType) {
                EquippmentSlot = equippmentSlot;
                EquippmentType = equippmentType;
            }
        }
        //==========================================
        //
        // Equpment slot list
        //
        //============================================
        [TypeConverter(typeof(JSONTableConverter<EquippmentSlotInfoList, EquippmentSlotInfo>))]
        public class EquippmentSlotInfoList : DbTable<EquippmentSlotInfo> {
            /// <summary>
            /// Linear scan that returns the first entry whose slot matches, or null when none does;
            /// if slots are duplicated, later entries are never returned.
            /// </summary>
            public EquippmentSlotInfo findBySlot(EquippmentSlot slot) {
                foreach(var rec in this) {
                    if (rec.EquippmentSlot == slot) {
                        return rec;
                    }
                }
                return null;
            }
        }
        //==========================================
        //
        // Equipped item info
        //
        //============================================
        [TypeConverter(typeof(JSONClassConverter<EquippmentInfo>))]
        public class EquippmentInfo : DbBase {
            [Db("slot")] 	public EquippmentSlot EquippmentSlot { get; set; }
            [Db("itemRef")]	public string EquippmentItemId { get; set; }
        }
        //==========================================
        //
        // Equippment info list
        //
        //============================================
        [TypeConverter(typeof(JSONTableConverter<EquippmentInfoList, EquippmentInfo>))]
        public class EquippmentInfoList : DbTable<EquippmentInfo> {
            /// <summary>
            /// Same first-match lookup over equipped items; null means this list has no entry for
            /// the slot.
            /// </summary>
            public EquippmentInfo findBySlot(EquippmentSlot slot) {
                foreach(var rec in this) {
                    if (rec.EquippmentSlot == slot) {
                        return rec;
                    }
                }
                return null;
            }
        }
        //==========================================
        //
        // Equippment effect info list
        //
        //============================================
        [TypeConverter(typeof(JSONTableConverter<EquippmentEffectInfoList, EquippmentEffectInfo>))]
        public class EquippmentEffectInfoList : DbTable<EquippmentEffectInfo>{ }
        #endregion

        #endregion
    }
}
