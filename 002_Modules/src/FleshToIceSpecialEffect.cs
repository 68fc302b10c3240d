/*
 * Turns a target's character materials to an ice look over time: it swaps matching materials to
 * the ice shader, then ramps the "_Ice" float on every child renderer from 0 to 1 across duration
 * seconds, one step per frame, and finally sets it to 1 on each renderer.
 */
using Core.Enum;
using Core.Interface;
using Modules.Effect;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Replace the target's shader
/// </summary>
/// <seealso cref="Modules.Effect.BaseEffect" />
public class FleshToIceSpecialEffect : BaseEffect
{
    /// <summary>
    /// Materials whose shader name equals this, or the no-seethrough variant checked in
    /// SwitchShader, are moved to newShader; all others keep their shader.
    /// </summary>
    private const string shaderToReplace = "AlbeTia/Characters";
    private const string newShader = "AlbeTia/FleshToIce";

    [SerializeField]
    private float duration = 2f;

    public override IEnumerator PerformEffect(BaseEffectArgs args = null)
    {
        var target = args.Target;
        SwitchShader(target.Visual);
        float value = 0f;
        float timeElapsed = 0f;
        MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
        Renderer[] renders = target.Visual.GetComponentsInChildren<Renderer>();

        // A zero or negative duration is replaced by 1 second, which also keeps the timeElapsed /
        // duration division finite.
        if (this.duration <= 0)
        {
            duration = 1f;
        }

        while (value < 1f)
        {
            // value is computed before timeElapsed grows, so the first frame writes 0; Lerp clamps
            // it to 1, and with duration 2 at 60 frames per second it reaches 1 after about 121
            // frames, ending the loop.
            value = Mathf.Lerp(0f, 1f, timeElapsed / duration);
            timeElapsed += Time.deltaTime;
            foreach(Renderer render in renders)
            {
                // Reading the renderer's current block first keeps any other per-renderer
                // overrides already on it; only _Ice is changed.
                render.GetPropertyBlock(propBlock);
                propBlock.SetFloat("_Ice", value);
                render.SetPropertyBlock(propBlock);
            }
            yield return null;
        }

        foreach (Renderer render in renders)
        {
            render.GetPropertyBlock(propBlock);
            propBlock.SetFloat("_Ice", 1f);
            render.SetPropertyBlock(propBlock);
        }
    }

    private List<Material> SwitchShader(GameObject visual)
    {
        var mats = new List<Material>();
        Renderer[] renders = visual.GetComponentsInChildren<Renderer>();

        foreach (var render in renders)
        {
            foreach (var mat in render.materials)
            {
                if (mat.shader.name == shaderToReplace || mat.shader.name == "AlbeTia/CharacterNoSeethrough")
                {
                    mats.Add(mat);
                    mat.shader = Shader.Find(newShader);
                }
            }
        }

        return mats;
    }
}
