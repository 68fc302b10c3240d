/*
 * Adds a default unit cube as a child at start, raised half a unit so its base sits at the
 * parent's local origin.
 */
using UnityEngine;

public class Wallhack : MonoBehaviour
{
    private void Start()
    {
        GameObject test = GameObject.CreatePrimitive(PrimitiveType.Cube);
        test.transform.SetParent(transform);
        Vector3 targetPosition = Vector3.zero;
        targetPosition.y += 0.5f;
        test.transform.localPosition = targetPosition;
    }
}
