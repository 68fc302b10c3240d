/*
 * Tracks which board square is under the mouse and reports it through events. Each frame, unless
 * inactive or locked, it casts a camera ray onto the floor plane and turns the hit point into a
 * square. If that square exists and has no wall, it moves itself and the pointer there and raises
 * selection and update events. A left click on that square raises OnClick, optionally only for one
 * square set by SetSpecificSquareClick; a click with no valid square raises OnClickInvalidSquare.
 */
using System;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;
using UnityEngine.EventSystems;
using Modules.Tutorial;

public class SquareRaySelector : MonoBehaviour
{
    public event Action<SquareId> OnClick = delegate { };
    public event Action OnClickInvalidSquare = delegate { };
    public event Action<SquareId> OnSquareSelected = delegate { };

    public event Action<SquareId> OnSquareUpdate = delegate { };

    [SerializeField]
    private GameObject pointer;

    private Plane floorPlane;

    private IBoardModule boardModule;

    private SquareId lastSquareId;

    private bool isActive;
    private bool isSquareLocked;

    private bool isMouseControlled = true;
    private SquareId specificSquareClick = SquareId.Invalid;

    private void Start()
    {
        // A horizontal plane through the origin, the surface the mouse ray is intersected with.
        floorPlane = new Plane(Vector3.up, Vector3.zero);

        boardModule = GameEngine.Module<IBoardModule>();

        UpdateActive();
    }

    public void SetActive(bool active)
    {
        isActive = active;

        UpdateActive();
    }

    private void UpdateActive()
    {
        // Deactivating the GameObject also stops Unity from calling Update.
        gameObject.SetActive(isActive);
    }

    /// <summary>
    /// OnSquareSelected fires only when the square changes, except that Invalid is reported every
    /// time; OnSquareUpdate fires on each call.
    /// </summary>
    private void SetCurrentSquareId(SquareId squareId)
    {
        if (squareId != lastSquareId)
        {
            lastSquareId = squareId;
            OnSquareSelected(lastSquareId);
        }
        else if (squareId == SquareId.Invalid) {
            OnSquareSelected(squareId);
        }

        OnSquareUpdate(squareId);
    }

    void Update()
    {
        if (!isActive || isSquareLocked)
        {
            return;
        }

        SquareId newSquareId = null;

        if (isMouseControlled)
        {
            Ray ray = GameEngine.Module<ICameraModule>().ScreenPointToRay(Input.mousePosition);

            // Over a UI element nothing changes this frame: no events, no pointer update and no
            // click.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            float midDistance = 0f;
            if (floorPlane.Raycast(ray, out midDistance))
            {
                Vector3 positionOnRay = ray.GetPoint(midDistance);

                SquareId squareId = boardModule.GetSquareIdFromPosition(positionOnRay);

                Vector3 positionOnBoard = boardModule.GetPositionFromSquareId(squareId);

                Debug.DrawLine(ray.GetPoint(0f), positionOnRay);

                if (boardModule.SquareExist(squareId))
                {
                    ReadOnlyCollection<IEntity> entities = boardModule.GetEntityOnSquare(squareId);

                    bool hasWallOnSquare = false;

                    foreach (IEntity entity in entities)
                    {
                        // Reassigned for each entity, but the loop breaks on the first wall, so it
                        // ends true only when some entity is a wall.
                        hasWallOnSquare = entity.Type == EEntityType.Wall;

                        if (hasWallOnSquare)
                        {
                            break;
                        }
                    }

                    if (!hasWallOnSquare)
                    {
                        newSquareId = squareId;
                        gameObject.transform.position = positionOnBoard;

                        SetCurrentSquareId(squareId);
                    }
                    else
                    {
                        SetCurrentSquareId(SquareId.Invalid);
                    }
                }
                else
                {
                    // Setting lastSquareId first sends the next call into its Invalid branch, so
                    // OnSquareSelected(Invalid) is still raised.
                    lastSquareId = SquareId.Invalid;
                    GameEngine.Module<IScreenModule>().UpdateCursor(ECursorType.Default);
                    SetCurrentSquareId(SquareId.Invalid);
                }
            }
        }

        // newSquareId stays null when the ray misses, the square is missing or walled, or input is
        // not mouse-controlled.
        pointer.SetActive(newSquareId != null);

        if (newSquareId != null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Invalid means no restriction; otherwise only the chosen square can be clicked.
                if((specificSquareClick == SquareId.Invalid) || (newSquareId == specificSquareClick))
                {
                    if(lastSquareId != null && lastSquareId == newSquareId)
                    {
                        OnClick(lastSquareId);
                        GameEngine.CoroutineRunner.Invoke(GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(ETutorialEvent.SquareClick));
                    }
                }
            }
        }
        else
        {
            // Fires only when the last square is Invalid, so the click counts as off the board or
            // on a wall.
            if (Input.GetMouseButtonDown(0) && lastSquareId == SquareId.Invalid)
            {
                OnClickInvalidSquare();
            }
        }
    }

    public void SetSpecificSquareClick(SquareId id)
    {
        // Choosing a square also lifts the input lock.
        isSquareLocked = false;
        specificSquareClick = id;
    }

    public void ToggleBoardInputLock(bool isLocked)
    {
        isSquareLocked = isLocked;
        if (isLocked)
        {
            pointer.SetActive(false);
        }
        // Unlocking resets the restriction to Invalid, while locking stores an id built from
        // int.MinValue. Update returns early while locked, so the pointer stays hidden until
        // unlock.
        specificSquareClick = isLocked ? new SquareId(int.MinValue, int.MinValue) : SquareId.Invalid;
    }

    public void Destroy()
    {
        GameObject.Destroy(gameObject);
    }
}
