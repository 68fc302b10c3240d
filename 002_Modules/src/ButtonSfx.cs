/*
 * Plays a sound through the game's sound module whenever a UI pointer clicks on, or moves onto,
 * the object this component is attached to. The sound IDs are picked in the inspector from the
 * sound database. The module is looked up once in Awake and reused for every event.
 */
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSfx : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler {
	[SerializeField]
	[IdFromDatabase(typeof(SoundId))]
	private SoundId clickSound = new SoundId("SFX_Button_Click");
	[SerializeField]
	[IdFromDatabase(typeof(SoundId))]
	private SoundId hoverSound = new SoundId("SFX_Button_Hover");
	[SerializeField]
	[IdFromDatabase(typeof(SoundId))]
	private SoundId sliderTickSound = new SoundId(string.Empty);

	private ISoundModule soundModule;

	private void Awake() {
		soundModule = GameEngine.Module<ISoundModule>();
	}

	public void OnPointerClick(PointerEventData eventData) {
		// Setting a sound to SoundId.Invalid in the inspector silences that event without removing
		// the component.
		if (clickSound != SoundId.Invalid) {
			soundModule.PlaySound(clickSound);
		}
	}

	public void OnPointerEnter(PointerEventData eventData) {
		if (hoverSound != SoundId.Invalid) {
			soundModule.PlaySound(hoverSound);
		}
	}
}
