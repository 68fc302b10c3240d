using UnityEngine;

/// <summary>
/// Keeps a visual, reparented out of a layout group, on the layout element it stands for, so the
/// layout can reorder elements while the visual is animated on its own.
/// </summary>
public class FollowLayoutElement : MonoBehaviour
{
    [SerializeField]
    private Transform target;

    private void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}
