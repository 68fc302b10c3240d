/*
 * Exposes a serialized, inspector-assigned list of effect objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileVisual : MonoBehaviour
{
	
	[SerializeField]
	List<GameObject> vfx = null;
	
	public List<GameObject> VFX => vfx;
}
