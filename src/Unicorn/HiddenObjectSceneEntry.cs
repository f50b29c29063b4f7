using System;
using CMS;

namespace Unicorn
{
    /// <summary>
    /// One hidden-object scene of a case as the scene grid shows it: its definition (or, for a bonus
    /// scene, its bonus definition), its flags, how much of it is done and the best score.
    /// </summary>
    public struct HiddenObjectSceneEntry
    {
        [Flags]
        public enum Flag
        {
            Locked = 1,
            IsBonus = 2,
            IsNew = 4
        }

        /// <summary>
        /// The bonus round a bonus entry stands for.
        /// </summary>
        public class BonusSceneInfo
        {
            public readonly HiddenObjectSceneBonusDefinition BonusSceneDefinition;

            public BonusSceneInfo(HiddenObjectSceneBonusDefinition bonusSceneDefinition)
            {
                BonusSceneDefinition = bonusSceneDefinition;
            }
        }

        public readonly HiddenObjectSceneDefinition Definition;
        public readonly Flag Flags;
        /// <summary>
        /// The share of the scene's objects found, 0 to 1.
        /// </summary>
        public readonly float Completion;
        /// <summary>
        /// -1 while the scene has no score.
        /// </summary>
        public readonly int HighScore;
        public readonly BonusSceneInfo BonusScene;

        public HiddenObjectSceneEntry(HiddenObjectSceneDefinition definition, Flag flags, float completion, int highScore, BonusSceneInfo bonusScene)
        {
            Definition = definition;
            Flags = flags;
            Completion = completion;
            HighScore = highScore;
            BonusScene = bonusScene;
        }

        public bool IsSet(Flag flag)
        {
            return (Flags & flag) != 0;
        }

        /// <summary>
        /// The scene whose art the entry shows; a bonus round uses its regular scene's.
        /// </summary>
        public HiddenObjectSceneDefinition SceneDefinition
        {
            get { return IsSet(Flag.IsBonus) && BonusScene != null ? BonusScene.BonusSceneDefinition.SceneDefinition : Definition; }
        }
    }
}
