/*
 * Concrete item with no logic of its own, acknowledged at challenge select.
 */
using UnityEngine;

public class ItemDummy : ItemBase {

	// Use this for initialization
	void Start () {
	
	}

	public void Init() {
		InitItem();
	}

	public override UnlockAcknowledgementPoint AcknowlegePoint{
		get {
			return UnlockAcknowledgementPoint.CHALLENGE_SELECT;
		}
	}
}
