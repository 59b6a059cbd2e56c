/*
 * ProbabilityMonster pairs a monster id with a probability weight that defaults to 10, and shows
 * the id as its title.
 */
using Saga.Security;

namespace Saga.Database.Entities
{
    public class ProbabilityMonster : DbBase
    {
        [Db("probability")]
        public SafeInt Probability { get; set; }

        [Db("monsterId")]
        public SafeString MonsterId { get; set; }

        public ProbabilityMonster()
        {
            Probability = 10;
        }


        public override string Title
        {
            get { return MonsterId; }
        }
    }
}
