/*
 * Shows a monster's queue icon and an optional count, loading the sprite through the icon module.
 * Each UpdateIcon first releases the previous request and stops its coroutine, so only the latest
 * load can set the image. Destroying the icon does the same cleanup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Core.Interface;
using Modules.Character;
using System.Collections;
using Torrotor.Framework.AssetBundle;

public class MonsterIcon : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI textQuantity;
    [SerializeField] private Image monsterImage;
    IAssetRequest<Sprite> spriteRequest;
    private Coroutine routine;

    private void Awake() {
        // If the sprite finished loading before Awake, it is applied here.
        if (spriteRequest != null && spriteRequest.Complete) {
            monsterImage.sprite = spriteRequest.Asset;
        }
        if (textQuantity != null) {
            textQuantity.text = string.Empty;
        }
    }

    public void UpdateIcon(BaseMonster monster, int enemyCount) {
        Dispose();
        var monsterConfig = GameEngine.Module<IEntityModule>().GetMonsterConfig(monster.Id);
        spriteRequest = GameEngine.Module<IIconModule>().GetIcon(monsterConfig.QueueIconActive);
        routine = GameEngine.CoroutineRunner.Invoke(LoadIcon());

        // The count shows only above one; for example, 3 displays as "3x", and otherwise the text
        // keeps its previous value.
        if (textQuantity != null && enemyCount > 1) {
            textQuantity.text = enemyCount + "x";
        }
    }

    IEnumerator LoadIcon() {
        yield return spriteRequest;
        if (monsterImage != null) {
            monsterImage.sprite = spriteRequest.Asset;
        }
        // Cleared so a later Dispose does not try to stop a coroutine that has already finished.
        routine = null;
    }

    public void Dispose() {
        if (routine != null) {
            GameEngine.CoroutineStopper.Invoke(routine);
        }
        if (spriteRequest != null) {
            spriteRequest.Unload();
            spriteRequest = null;
        }
    }

    private void OnDestroy() {
        Dispose();
    }
}
