using UnityEngine;

namespace Scenes.CaseSelect
{
    /// <summary>
    /// The parts every case button builds itself from when it wakes.
    /// </summary>
    public class CaseSelectSceneUI : MonoBehaviour
    {
        [SerializeField] public GameObject ButtonCompletionResource;
        [SerializeField] public GameObject PlayerNameResource;
        [SerializeField] public GameObject DownloadButtonResource;
        [SerializeField] public GameObject LockedIconResource;
    }
}
