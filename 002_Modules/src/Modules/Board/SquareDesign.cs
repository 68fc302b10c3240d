/*
 * Editor-time visual for one board square. It draws the square as a flat gizmo cube, split into
 * one colored strip per child entity, and lays out the child entities along the square's z axis.
 * Init must be called first: it supplies the side length and the config getter, and it pins the
 * current position, which Update then restores whenever the object is moved.
 * ValidateSquareOccupation reports when more than one child entity claims the square.
 */
using Core.DataTypes;
using System;
using System.Linq;
using Core.Interface;
using UnityEngine;

namespace Modules.Board
{
    [ExecuteInEditMode]
    public class SquareDesign : MonoBehaviour
    {
        /// <summary>
        /// Subtracted from the side length to leave a gap between adjacent squares' cubes, and also
        /// used as each cube's height.
        /// </summary>
        const float squareBorder = 0.1f;

        Vector3 position;

        Color defaultColor = Color.green;

        bool positionLocked;

        float squareLength;

        Func<TileEditorConfig> getConfig;

        public void Init(float squareLength, Func<TileEditorConfig> getConfig)
        {
            this.squareLength = squareLength;
            this.getConfig = getConfig;

            position = transform.position;
            positionLocked = true;
        }

        void OnDrawGizmos()
        {
            // Before Init, getConfig is null, so a single default-colored cube is drawn even when
            // there are children.
            if (transform.childCount > 0 && getConfig != null)
            {
                var squarePosition = transform.position;
                var cubeBase = squareLength - squareBorder;
                var offset = cubeBase / transform.childCount;

                for (int i = 0; i < transform.childCount; i++)
                {
                    // Centers strip i along z. With squareLength 1.1, cubeBase is 1, and two
                    // children give an offset of 0.5, so the strips sit at +0.25 and -0.25.
                    var disposition = (cubeBase / 2) - ((offset / 2) + (offset * i));
                    var entityPosition = new Vector3(squarePosition.x, squarePosition.y, squarePosition.z + disposition);

                    Gizmos.color = GetChildrenEntityColor(transform.GetChild(i));

                    Gizmos.DrawCube(entityPosition, new Vector3(cubeBase, squareBorder, cubeBase / transform.childCount));
                }
            }
            else
            {
                Gizmos.color = defaultColor;

                var cubeBase = squareLength - squareBorder;

                Gizmos.DrawCube(transform.position, new Vector3(cubeBase, squareBorder, cubeBase));
            }
        }

        /// <summary>
        /// Falls back to defaultColor when the child has no IEntity component or its type has no
        /// entry in the config.
        /// </summary>
        Color GetChildrenEntityColor(Transform childrenTransform)
        {
            if (getConfig == null)
                return defaultColor;

            var entityComponent = childrenTransform.GetComponent<IEntity>();
            if (entityComponent != null)
            {
                // If the config lists the same type twice, the first matching entry wins.
                var debugColor = getConfig().EntityColors.FirstOrDefault(c => c.EntityType == entityComponent.Type);

                return debugColor != null ? debugColor.DebugColor : defaultColor;
            }

            return defaultColor;
        }

        /// <summary>
        /// Because of ExecuteInEditMode this also runs in the editor, so after Init a dragged
        /// square snaps back to the position it had at Init.
        /// </summary>
        void Update()
        {
            // lock position in editor
            if (positionLocked && transform.position != position)
            {
                transform.position = position;
            }
        }

        /// <summary>
        /// Places each child entity at the same z slot its gizmo strip uses and resets its local x
        /// and y to zero.
        /// </summary>
        public void ReorganizeChildrenIcon()
        {
            if (transform.childCount > 0)
            {
                var cubeBase = squareLength - squareBorder;
                var offset = cubeBase / transform.childCount;

                for (int i = 0; i < transform.childCount; i++)
                {
                    var entityChildrenTranform = transform.GetChild(i);
                    var disposition = (cubeBase / 2) - ((offset / 2) + (offset * i));

                    entityChildrenTranform.localPosition = new Vector3(0, 0, disposition);
                }
            }
        }

        /// <summary>
        /// Returns true when two or more children with OccupySquare set share the square, logging
        /// an error for each extra one that names the first occupant. Returns false otherwise,
        /// including when there are no children.
        /// </summary>
        public bool ValidateSquareOccupation()
        {
            bool hasToMuchEntities = false;
            bool squareOccupied = false;
            string entityId = string.Empty;

            for (int i = 0; i < transform.childCount; i++)
            {
                var entity = transform.GetChild(i).GetComponent<IEntity>();
                if (entity != null && entity.OccupySquare)
                {
                    if (squareOccupied)
                    {
                        hasToMuchEntities = true;
                        Debug.LogError($"Tile {name} is already occupied by {entityId}. {entity.Id} is conflicting with it and should be removed!");
                    }
                    else
                    {
                        entityId = entity.Id.ToString();
                        squareOccupied = true;
                    }

                    squareOccupied |= entity.OccupySquare;
                }
            }

            return hasToMuchEntities;
        }
    }
}
