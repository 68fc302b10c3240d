/*
 * Two spawn modes for an effect; Static is value 0 and the default.
 */
using UnityEngine;


namespace MagicalFX {
    public enum SpawnMode {
		Static,
		OnDirection
	}
}
