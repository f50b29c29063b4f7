using CMS;

namespace Scenes.CaseSelect
{
    /// <summary>
    /// The user's progress in a case as the case buttons show it.
    /// </summary>
    public static class CaseManagerUtils
    {
        /// <summary>
        /// Stars earned in a case, and how many it has.
        /// </summary>
        public struct CaseStarStats
        {
            public int EarnedStars;
            public int TotalStars;
        }

        public static bool CalculateIsBeastIdentified(Case caseDef)
        {
            return caseDef != null && MainController.Instance.User.IsBeastIdentified(caseDef);
        }

        /// <summary>
        /// One star per quest of the case; earned ones are the quests completed.
        /// </summary>
        public static CaseStarStats CountEarnedStars(Case caseDef)
        {
            return new CaseStarStats {
                EarnedStars = MainController.Instance.User.GetStarsForCase(caseDef.Id),
                TotalStars = caseDef.Quests.Length
            };
        }
    }
}
