/*
 * Shows the tutorial page for the current step and shows or hides the player object, in answer to
 * the step and player events of _main, which it subscribes to in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialView : BasePanelUIView<Tutorial>
{
    [SerializeField] GameObject tutorial1;
    [SerializeField] GameObject tutorial2;
    [SerializeField] GameObject tutorial3;
    GameObject tutorialActive;
    [SerializeField] GameObject playerObj;

    protected override void Awake()
    {
        base.Awake();
        _main.OnSetStepTutorial += SetStepTutorial;
        _main.OnSetActivePlayer += SetActivePlayer;
    }

    private void SetActivePlayer(bool isActive) {
        playerObj.SetActive(isActive);
    }

    private void SetStepTutorial(int step) {
        // Hides the page shown before, so only one page is visible at a time.
        if (tutorialActive != null) {
            tutorialActive.SetActive(false);
        }
        switch (step)
        {
            case 1:
                tutorialActive = tutorial1;
                break;
            case 2:
                tutorialActive = tutorial2;
                break;
            case 3:
                tutorialActive = tutorial3;
                break;
            // Any other step keeps the previous page, which is shown again below.
            default:
                break;
        }
        tutorialActive.SetActive(true);
    }
}
