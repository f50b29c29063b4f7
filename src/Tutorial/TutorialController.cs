using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tutorial {
    /// <summary>
    /// Runs a tutorial's elements in order through the TutorialView; subclasses decide when the next
    /// one is due. While it runs, the back key belongs to the tutorial.
    /// </summary>
    public class TutorialController : MonoBehaviour {
        protected Queue<CMS.TutorialElement> _tutorialFlow = new Queue<CMS.TutorialElement>();
        private CMS.Tutorial _tutorial;

        public void Init(CMS.Tutorial tutorial) {
            _tutorial = tutorial;
            _tutorialFlow = new Queue<CMS.TutorialElement>(tutorial.TutorialElements);
            MainController.Instance.AndroidBackButton.FlagTutorialControllerActive(true);
        }

        // Leaving the scene mid-tutorial must not keep the back key held.
        private void OnDestroy() {
            if (MainController.InstanceExists) {
                MainController.Instance.AndroidBackButton.FlagTutorialControllerActive(false);
            }
        }

        /// <summary>
        /// Shows the next element after the delay; nothing when none is left.
        /// </summary>
        protected void ShowNextTutorialElement(float delay) {
            StartCoroutine(ShowNextAfter(delay));
        }

        private IEnumerator ShowNextAfter(float delay) {
            yield return new WaitForSeconds(delay);
            if (_tutorialFlow.Count > 0) {
                TutorialView.Instance.ShowTutorialElement(_tutorialFlow.Dequeue());
            }
        }

        protected void MarkTutorialAsComplete() {
            MainController.Instance.User.TutorialSequenceViewed(_tutorial.Id);
        }
    }
}
