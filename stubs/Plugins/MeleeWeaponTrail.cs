// Stand-in for the MeleeWeaponTrail script (a weapon's swing trail renderer): keeps whether the trail emits;
// nothing is drawn headless.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	bool _emit = true;

	public bool Emit
	{
		get { return _emit; }
		set { _emit = value; }
	}
}
