/*
 * Every LateUpdate, in edit mode too, sets the sprite's color to white and back, leaving it
 * unchanged but assigned twice.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ForceColorUpdate : MonoBehaviour {

	void LateUpdate() {
		tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
		Color oldColor = sprite.color;
		sprite.color = Color.white;
		sprite.color = oldColor;
	}
}
