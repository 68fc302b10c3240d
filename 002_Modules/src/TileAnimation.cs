/*
 * Reacts to named triggers raised by an animation event during a tile's spawn animation. Depending
 * on the trigger, it plays a fall sound chosen by difficulty, shakes the camera, switches on spawn
 * effect objects, or calls the end callback. SetDifficulty and SetSpawnVfx need to be called
 * before the matching triggers fire. Otherwise the difficulty keeps its default value and no
 * effects are switched on.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

public class TileAnimation : MonoBehaviour
{
    [SerializeField] private Transform tileAnchor;
    [SerializeField] private Animator animator;
    [SerializeField] private TriggerAnimationEvent animationEvent;

    
    private List<GameObject> spawnVfx;

    
    private System.Action onTileAnimationEnd;
    public System.Action OnTileAnimationEnd
    {
        get => onTileAnimationEnd;
        set => onTileAnimationEnd = value;
    }
    private Modules.Board.ETileDifficulty difficulty;
    
    public Transform TileAnchor => tileAnchor;
    public Animator Animator => animator;
    public void Awake()
    {
        // The event component is optional; without it, no trigger is ever handled.
        if (animationEvent != null)
        {
            animationEvent.AnimationStepReached += AnimationStepReached;
        }
    }
    
    private void AnimationStepReached(object sender, string trigger)
    {
        // Hard tiles get the hard fall sound and every other difficulty gets the normal one;
        // unknown triggers are ignored.
        if (trigger == "TileSfx")
        {
            GameEngine.Module<ISoundModule>().PlaySound(new SoundId(difficulty==Modules.Board.ETileDifficulty.Hard?"SFX_Tile_Fall_Hard":"SFX_Tile_Fall_Normal"), null, null);
        }
        else if (trigger == "CameraShake")
        {
            ShakeCamera();
        }
        else if (trigger == "SpawnVFX")
        {
            ActivateSpawnVFX();
        }
        else if (trigger == "TileSpawnEnd")
        {
            if (onTileAnimationEnd!=null) onTileAnimationEnd();
        }
    }
    
    private void ActivateSpawnVFX()
    {
        if (spawnVfx != null)
        {
            foreach (GameObject go in spawnVfx)
            {
                go.SetActive(true);
            }
        }
    }

    public void SetSpawnVfx(List<GameObject> spawnVfx)
    {
        this.spawnVfx = spawnVfx;
    }
    
    public void SetDifficulty(Modules.Board.ETileDifficulty difficulty)
    {
        this.difficulty = difficulty;
    }
    
    public void OnDestroy()
    {
    }

    public void ShakeCamera()
    {
        GameEngine.Module<ICameraModule>().SetShakeContext(new CameraShakeId("TileSpawnShake"));
    }
}
