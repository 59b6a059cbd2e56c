// MonsterRefType as AI.cs declares it. AI.cs stays out of the build: its MonsterRef, MonsterRefList and
// ProbabilityMonster are the thinner copies of the ones in this folder, which use this enum.
namespace Saga.Common
{
    public enum MonsterRefType
    {
        None = 0,
        Random = 1,
        Selected = 2
    }
}
