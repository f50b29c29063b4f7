/*
 * Sets up a spell prefab: builds the template from the definition's resource id, then hands its
 * spline and display name to the cast controller along with the completion callback.
 */
using UnityEngine;
using System;

public class Spell : MonoBehaviour {

    // Public Exposed Parameters
    [SerializeField] private GameObject Background;

    // Private Attributes
    private SpellTemplate _spellTemplate;
    private SpellCastController _spellCastController;

    public void Init(Action onSpellComplete, CMS.Spell spellDefinition) {
        _spellTemplate = GetComponent<SpellTemplate>();
        _spellTemplate.Init(spellDefinition.ResourceId);

        // This must come after the template's Init, because that call is what creates the spline
        // positions.
        _spellCastController = GetComponent<SpellCastController>();
        _spellCastController.Init(_spellTemplate.GetSplinePositions(), spellDefinition.DisplayName, onSpellComplete);
    }
}
