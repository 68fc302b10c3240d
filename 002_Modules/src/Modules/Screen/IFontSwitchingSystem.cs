/*
 * Contract for switching TextMesh Pro fonts for a language as a coroutine, and for looking up an
 * override font by the hash of the current font and of its material.
 */
using System.Collections;
using TMPro;

namespace Modules.Screen
{
	public interface IFontSwitchingSystem
	{
		IEnumerator SwitchLanguageFonts(string language);
		FontSwitchingSystem.FontOverride GetOverrideFont(int currentFontHash, int currentMaterialHash);
	}
}
