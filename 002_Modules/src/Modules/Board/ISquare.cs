/*
 * One board square with its id and its entities, all or filtered by target validations and an
 * optional team; adding or removing an entity returns coroutine factories for the caller to run.
 */
using Core.DataTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using IEntity = Core.Interface.IEntity;
using System.Collections.ObjectModel;

namespace Modules.Board
{
    interface ISquare
    {
        SquareId Id { get; }

        ReadOnlyCollection<IEntity> GetEntityOnSquare();

        ReadOnlyCollection<IEntity> GetEntityOnSquare(List<TargetValidation> validation, TeamId teamRef = null);

        List<Func<IEnumerator>> RemoveEntity(IEntity entity);
        List<Func<IEnumerator>> AddEntity(IEntity entity);
    }
}
