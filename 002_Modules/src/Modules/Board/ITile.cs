/*
 * One tile of squares in a container Transform: InitTile gives it an id, data, a starting and a
 * board reference square, a square rotation function and the container, and squares and entities
 * are then read from it.
 */
using Core.DataTypes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using IEntity = Core.Interface.IEntity;

namespace Modules.Board
{
    interface ITile
    {
        TileId Id { get; }

        Transform TileContainer { get; }
        
        void InitTile(TileId id, TileData data, SquareId startingSquare, SquareId boardRef, Func<SquareId, SquareId> rotation, Transform container);
        
        SquareId GetPlacementRefSquare(EDirection exploreDirection);
        ReadOnlyCollection<ISquare> GetSquares();

        ISquare GetSquare(SquareId squareId);

        bool ContainSquare(SquareId id);

        ReadOnlyCollection<IEntity> GetEntityOnTile();

        ReadOnlyCollection<IEntity> GetEntityOnTile(List<TargetValidation> validation, TeamId teamRef = null);
        
    }
}
