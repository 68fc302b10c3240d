/*
 * Steps a CharacterRotator on a plain Transform frame by frame, then checks that it turns toward
 * +X, stops within five degrees and holds still after that.
 */
using Modules.Character;
using UnityEngine;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// The world math (rotations, projection, ray tests) as the game's scripts rely on it.
    /// </summary>
    public class WorldTests : TestGame
    {
        [Fact]
        public void CharacterRotator_TurnsTowardTargetAndStopsWithinFiveDegrees()
        {
            Transform hero = new GameObject("Hero").transform;
            CharacterRotator rotator = new CharacterRotator(hero, 10f);
            // A target at (5, 0, 0) lies 90 degrees from a hero at the origin facing +Z.
            rotator.SetLookAtTarget(new Vector3(5f, 0f, 0f), true);

            for (int i = 0; i < 60; i++)
            {
                EngineLoop.RunFrame();
                rotator.UpdateRotation();
            }
            Quaternion reached = hero.rotation;
            EngineLoop.RunFrame();
            rotator.UpdateRotation();

            // The lower bound of 0.01 shows the rotation stops short of exact alignment.
            Assert.InRange(Vector3.Angle(hero.forward, Vector3.right), 0.01f, 5f);
            Assert.Equal(reached, hero.rotation);
        }
    }
}
