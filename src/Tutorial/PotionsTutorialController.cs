/*
 * Runs the potions tutorial. It gives three step callbacks to the case-select scene and a continue
 * callback to the tutorial view, and each callback moves to the next tutorial element after a
 * delay. SetupCustomCallbacks must be called first to connect them.
 */
using Scenes.CaseSelect;
using Rennelor;

namespace Tutorial {
    public class PotionsTutorialController : TutorialController {
        private CaseSelectScene _caseSelectScene;

        public void SetupCustomCallbacks(CaseSelectScene caseSelectScene) {
            _caseSelectScene = caseSelectScene;

            //potions scene
            _caseSelectScene.SetupPotionsTutorial(OnSetupComplete, OnPotionsDisplayed, OnBrewStarted);
            TutorialView.Instance.RegisterPopupContinueCallback(OnContinue);
        }

        private void OnSetupComplete() {
            ShowNextTutorialElement(1.5f);
        }

        private void OnPotionsDisplayed() {
            TutorialView.Instance.HideCurrentTutorialElement();
            ShowNextTutorialElement(1.5f);
        }

        private void OnBrewStarted() {
            TutorialView.Instance.HideCurrentTutorialElement();
            ShowNextTutorialElement(3.5f);
            
            // The tutorial is marked complete as soon as the last element is scheduled, before the
            // player dismisses it.
            MarkTutorialAsComplete();
        }

        private void OnContinue() {
            // While elements remain, Continue advances. Once the flow is empty, the view is
            // hidden, its callback is removed and the back-button flag is cleared.
            if(_tutorialFlow.Count > 0) {
                ShowNextTutorialElement(1f);
            } else {
                TutorialView.Instance.HideCurrentTutorialElement();
                TutorialView.Instance.RemoveCallback();

                MainController.Instance.AndroidBackButton.FlagTutorialControllerActive(false);
            }
        }
    }
}
