/*
 * Exposes a single inspector-assigned tk2d sprite for other components to read.
 */
using UnityEngine;

public class JournalBeastIcon : MonoBehaviour {
    [SerializeField]
    public tk2dBaseSprite spriteIcon;
}
