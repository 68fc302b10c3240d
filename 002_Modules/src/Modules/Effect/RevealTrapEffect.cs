/*
 * Reveals every trap on the source hero's tile, running each trap's reveal routine to the end
 * before starting the next. A source that is not a BaseHero ends the effect at once; the tile
 * comes from the hero's position on the board.
 */
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Character;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Modules.Traps;

namespace Modules.Effect
{
    public class RevealTrapEffect : BaseEffect
    {
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            if(!(args.Source is BaseHero))
                yield break;
            BaseHero hero = (BaseHero) args.Source;

            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            TileId currentTile = boardModule.GetTileIdFromPosition(hero.Position);
            ReadOnlyCollection<IEntity> entities = boardModule.GetEntityOnTile(currentTile);
            foreach (IEntity entity in entities)
            {
                if (entity.Type == EEntityType.Trap)
                {
                    yield return ((TrapEntity)entity).OnReveal();
                }
            }
        }
    }
}
