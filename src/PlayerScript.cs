/*
 * Holds player state in public fields only; it has no methods.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    public bool hingeRoll = false;
    public Vector3 currentUp = Vector3.up;
    public float currentPositionTrundleOffset = 0.0f;
    public float cubeSpeed = 1000.0f;
}
