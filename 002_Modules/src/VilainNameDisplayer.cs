/*
 * Activates this object to show a localized name, and hides it through the attached animator
 * before deactivating.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class VilainNameDisplayer : MonoBehaviour
{
	[SerializeField] TextMeshProUGUI vilainName;
	Animator animator;

	void Awake()
	{
		animator = GetComponent<Animator>();
	}
	public void DisplayVilainName(string nameLocId)
	{
		gameObject.SetActive(true);
		vilainName.text = ScriptLocalization.Get (nameLocId);
	}
	public void Hide()
	{		
		// The object stays active after this trigger; only OnAnimDone deactivates it.
		animator.SetTrigger ("out");		
	}
	void OnAnimDone()
	{
		gameObject.SetActive (false);
	}
}
