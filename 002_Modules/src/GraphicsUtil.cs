/*
 * Switches Unity's active quality level, then raises a static event so subscribers can refresh.
 */
using Modules.Quest;
using UnityEngine;

public class GraphicsUtil {

	public delegate void OnQualityLevelChangeEvent();
	public static event OnQualityLevelChangeEvent OnQualityLevelChange;

	public static void SetQualityLevel(int index) {
		QualitySettings.SetQualityLevel(index);
		OnQualityLevelChange?.Invoke();
	}

}
