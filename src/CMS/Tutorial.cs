/*
 * Defines tutorials, their text elements and shared strings, and chooses which tutorial to show.
 * GetCurrentTutorial returns the first tutorial whose scene, parent-viewed state and case progress
 * fit. CheckForTutorialsToEnd marks tutorials viewed when their ending case element finishes,
 * which changes what GetCurrentTutorial returns afterwards.
 */
using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;
using Game;
using Unicorn.UI;
using Unicorn;

namespace CMS
{
    public class TutorialData : Dictionary<string, Tutorial>
    {
    }

    public class TutorialStringData : Dictionary<string, TutorialString>
    {
    }

    [CMSKey("tutorial_strings")]
    public class TutorialString : CMSDataGroup
    {
        [CMSField("text")]
        public string Text { get; private set; }
    }

	[CMSKey("tutorial")]
	public class Tutorial : CMSDataGroup
	{
		[CMSField("scene")]
		public Unicorn.SceneManager.SceneName SceneName { get; private set; }

		/// <summary>
		/// Parent chains tutorials into a sequence: a child is offered only after the user has
		/// viewed its parent.
		/// </summary>
		[CMSField("parent")]
		[CMSReference]
		public Tutorial Parent { get; private set; }

		[CMSField("case_element_dependency")]
		[CMSReference]
		public CaseElement CaseElementParent { get; private set; }

		/// <summary>
		/// When true, the tutorial can be offered again after it has been viewed, as long as its
		/// parent condition still holds.
		/// </summary>
		[CMSField("can_be_shown_multiple_times")]
		public bool CanBeShownMoreThanOnce { get; private set; }
		
		[CMSReference]
		[CMSField("case_element_that_ends_tutorial")]
		public CaseElement CaseElementThatEndsTutorial { get; private set; }

		[CMSField("controller_prefab")]
		public string ControllerPrefab { get; private set; }

		[CMSField("tutorial_data")]
		public TutorialElement[] TutorialElements { get; private set; }
    }

	public class TutorialElement : CMSDataCollection
	{
		public enum MessageType { Message, Popup }

		[CMSField("message_type")]
		public MessageType messageType { get; private set; }

		[CMSField("text")]
		public string Text { get; private set; }

		[CMSField("text_ref")]
		[CMSReference]
		public TutorialString TextRef { get; private set; }

		[CMSDefault(0f)]
		[CMSField("position_x")]
		public float PositionX { get; private set; }

		[CMSDefault(0f)]
		[CMSField("position_y")]
		public float PositionY { get; private set; }

		[CMSField("radius")]
		[CMSDefault(0f)]
		public float Radius { get; private set; }
	}

    public class TutorialUtils
    {
        /// <summary>
        /// Returns null when the DisableTutorial cheat is on or when nothing matches. Otherwise it
        /// returns the first match in the dictionary's enumeration order, so that order decides
        /// between several eligible tutorials.
        /// </summary>
        public static Tutorial GetCurrentTutorial(TutorialData tutorialData, Unicorn.SceneManager.SceneName sceneName, User user, Case caseDef)
        {
            if (Cheats.Instance.DisableTutorial) return null;

            foreach (var kvp in tutorialData)
            {
                Tutorial tutorial = kvp.Value;
                bool matchesScene = tutorial.SceneName == sceneName;
                bool hasntBeenViewed;

                if (tutorial.CanBeShownMoreThanOnce)
                {
                    hasntBeenViewed = tutorial.Parent == null || user.IsTutorialSequenceViewed(tutorial.Parent.Id);
                }
                else
                {
                    // A one-shot tutorial also needs its own id unviewed; for example, with the
                    // parent viewed and itself viewed the result is false, so the tutorial is
                    // skipped.
                    hasntBeenViewed = (tutorial.Parent == null || user.IsTutorialSequenceViewed(tutorial.Parent.Id)) &&
                                      !user.IsTutorialSequenceViewed(tutorial.Id);
                }


                bool caseDepViewed = true;
                
                // Case progress gates the tutorial only when it names a case element and a case is
                // given; with no case the check passes. The named element must be completed and
                // the element depending on it not yet completed, which is a window between two
                // steps of the case flow.
                if (tutorial.CaseElementParent != null && caseDef != null)
                {
                    bool parentCompleted = tutorial.CaseElementParent == null || user.HasCompletedCaseElement(caseDef, tutorial.CaseElementParent);

                    bool childCompleted = false;
                    if (tutorial.CaseElementParent != null)
                    {
                        CaseElement childCaseElement = GetChildCaseElement(caseDef, tutorial.CaseElementParent);
                        childCompleted = childCaseElement != null && user.HasCompletedCaseElement(caseDef, childCaseElement);
                    }

                    caseDepViewed = parentCompleted && !childCompleted;
                }

                if (matchesScene && hasntBeenViewed && caseDepViewed)
                {
                    return tutorial;
                }
            }

            return null;
        }

        /// <summary>
        /// Scans CaseFlow in order and returns the first element that lists caseElement's id among
        /// its dependencies, or null when caseDef is null or no element depends on it.
        /// </summary>
        public static CaseElement GetChildCaseElement(Case caseDef, CaseElement caseElement)
        {
            if (caseDef == null) return null;

            foreach (var element in caseDef.CaseFlow)
            {
                foreach (var dependency in element.Dependencies)
                {
                    if (dependency.Id == caseElement.Id)
                    {
                        return element;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Marks as viewed every tutorial whose ending case element has the finished element's id,
        /// so several tutorials can end at once.
        /// </summary>
        public static void CheckForTutorialsToEnd(CaseElement finishedCaseElement, User user, Dictionary<string, Tutorial> tutorialData)
        {
            foreach (var kvp in tutorialData)
            {
                var tutorial = kvp.Value;

                if (tutorial.CaseElementThatEndsTutorial != null && tutorial.CaseElementThatEndsTutorial.Id == finishedCaseElement.Id)
                {
                    user.TutorialSequenceViewed(tutorial.Id);
                }
            }
        }
    }
}
