/*
 * Spins its object about the Z axis by 20 degrees per second, scaled by frame time.
 */
using UnityEngine;

public class GlowRotation : MonoBehaviour
{
    void Update()
    {
        transform.rotation = (Quaternion.Euler(0, 0, -Time.deltaTime * 20)) * transform.rotation;
    }
}
