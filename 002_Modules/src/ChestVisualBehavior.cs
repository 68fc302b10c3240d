/*
 * Holds only a public openedFX object reference, with no logic of its own.
 */
using UnityEngine;

public class ChestVisualBehavior : MonoBehaviour
{
    public GameObject openedFX;
}
