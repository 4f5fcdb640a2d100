/*
 * Relays click, press and drag events from this object to the target object. The target does not
 * have to handle them.
 */
using UnityEngine;

public class ButtonProxy : MonoBehaviour {

	public GameObject target;

	private void OnClick() {
		target.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
	}

	private void OnPress(bool press){
		target.SendMessage ("OnPress", press, SendMessageOptions.DontRequireReceiver);
	}

	private void OnDrag(Vector2 delta){
		target.SendMessage ("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}
}
