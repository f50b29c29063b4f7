/*
 * Displays one beast entry: Init draws its icon and name, and keeps an index that GetButtonIndex
 * later returns to callers.
 */
using Unicorn.Gateway.Model;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Unicorn;

public class BeastUI : MonoBehaviour {

    [SerializeField] tk2dSprite Icon;
    [SerializeField] TMPro.TextMeshPro Name;

    int _buttonIndex;

    public void Init(tk2dSpriteCollectionData beastCollection, string spriteId, string name, int buttonIndex) {
        Icon.SetSprite(beastCollection, spriteId);
        // Runs before the text assignment, preparing the label's material through the localiser.
        Localisation.Localiser.ReassignMeshMaterial(Name);
        Name.text = name;
        _buttonIndex = buttonIndex;
    }

    public int GetButtonIndex() {
        return _buttonIndex;
    }
}
