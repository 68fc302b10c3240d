/*
 * Draws a straight line between two transforms, offset in z, and can grow it from origin to
 * destination in steps. LateUpdate sets both endpoints every frame so the line follows the
 * transforms. While animating, the end is a point that the AnimateLine coroutine moves forward,
 * and the texture scale follows the visible length. OnAnimationFinish fires once the line reaches
 * its full length.
 */
using System.Collections;

using UnityEngine;

public class MapPathLine : MonoBehaviour
{
    [SerializeField]
    private float animWaitDuration = 0.5f;
    [SerializeField]
    private float zDistance = -5f;

    private Transform origin;
    private Transform destination;
    private LineRenderer line;

    private float currentDot;
    private float totalDistance;
    private float nbDots;
    private bool animating;
    private float currentPositionOnLine;

    public delegate void OnAnimationFinishEvent(MapPathLine line);
    public event OnAnimationFinishEvent OnAnimationFinish;

    public void Init(Transform start, Transform end, bool animateLine, float delay = 0f)
    {
        origin = start;
        destination = end;

        line = GetComponent<LineRenderer>();

        line.positionCount = 2;

        totalDistance = Vector3.Distance(OriginPos, DestinationPos);
        // nbDots is the line's length measured in line widths. For example, a length of 10 with a
        // width multiplier of 0.5 gives 20 steps.
        nbDots = totalDistance / line.widthMultiplier;
        currentDot = 0;

        if (animateLine)
        {
            animating = true;
            currentPositionOnLine = 0f;
            StartCoroutine(AnimateLine(delay));
        }

        else
        {
            UpdateMaterialTexture(OriginPos, DestinationPos);
        }
    }


    void LateUpdate()
    {
        if (!animating)
        {
            line.SetPosition(0, OriginPos);
            line.SetPosition(1, DestinationPos);
        }
        else
        {
            line.SetPosition(0, OriginPos);
            line.SetPosition(1, PointAlongTheLine);

            UpdateMaterialTexture(OriginPos, PointAlongTheLine);
        }
    }

    IEnumerator AnimateLine(float delay)
    {
        yield return new WaitForSeconds(delay);
        while (currentDot <= nbDots)
        {
            currentDot++;

            // Mathf.Lerp clamps its factor to the range 0 to 1. With nbDots at 20 the loop runs 21
            // times, and the last factor, 21/20, still gives the full length. Each step waits
            // animWaitDuration, so at 0.5 s per step the line takes about 10.5 s after the delay.
            currentPositionOnLine = Mathf.Lerp(0f, totalDistance, currentDot / nbDots);

            yield return new WaitForSeconds(animWaitDuration);
        }

        if (OnAnimationFinish != null)
        {
            // Listeners run before animating is cleared.
            OnAnimationFinish(this);
        }

        animating = false;
    }

    private Vector3 OriginPos
    {
        get
        {
            return new Vector3(origin.position.x, origin.position.y, origin.position.z + zDistance);
        }
    }

    private Vector3 DestinationPos
    {
        get
        {
            return new Vector3(destination.position.x, destination.position.y, destination.position.z + zDistance);
        }
    }

    private Vector3 PointAlongTheLine
    {
        get { return currentPositionOnLine * Vector3.Normalize(DestinationPos - OriginPos) + OriginPos; }
    }

    private void UpdateMaterialTexture(Vector3 pointA, Vector3 pointB)
    {
        float distance = Vector3.Distance(pointA, pointB);
        // The texture repeats once per line width along the length. For example, a length of 10
        // with a width of 0.5 gives a tiling of 20.
        GetComponent<Renderer>().material.mainTextureScale = new Vector2(distance / line.widthMultiplier, 1);
    }
}
