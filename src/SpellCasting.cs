/*
 * Scene controller that, during Init, starts the spell from the "veraverto" definition; completing
 * it only writes a log message.
 */
using UnityEngine;
using Unicorn;
using Rennelor;

public class SpellCasting : SceneController {

    // Public Exposed Parameters
    [SerializeField] private Spell _spell;


    protected override void Awake() {
        base.Awake();
    }

    protected override void Init() {
        base.Init();

        _spell.Init(() => SpellComplete(), MainController.Instance.CMSData.SpellsData["veraverto"]);
    }

    private void SpellComplete() {
        Debug.Log("The spell is complete great");
    }




}
