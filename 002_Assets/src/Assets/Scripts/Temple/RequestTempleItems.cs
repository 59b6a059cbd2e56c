/*
 * Describes a temple data record read through the database layer, holding a free flag, two single
 * skill entries, low and high skill lists and a price list, each bound to a stored key.
 */
using Saga.Database;
using System.ComponentModel;

public class RequestTempleItems
{
    [TypeConverter(typeof(JSONClassConverter<Data>))]
    public class Data : DbBase
    {
		/// <summary>
		/// The three lists start empty rather than null until a read replaces them.
		/// </summary>
		public Data()
		{
			skills_low = new SkillInfoList();
			skills_high = new SkillInfoList();
			lcost = new TmpCostList();
		}
		
		[Db("free")]             public bool free { get; set; }
		[Db("skill_exp")]        public SkillInfo skills_exp { get; set; }
		[Db("skill_trap_imm")]   public SkillInfo skills_trap_imm { get; set; }
		[Db("skills_low")]       public SkillInfoList skills_low { get; set; }
		[Db("skills_high")]      public SkillInfoList skills_high { get; set; }
		[Db("temple_prices")]    public TmpCostList lcost { get; set; }     
    }
}
