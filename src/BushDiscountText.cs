/*
 * Puts the large-bush discount, as a whole percent, into every assigned label once at startup.
 */
using UnityEngine;
using System.Collections.Generic;

public class BushDiscountText : MonoBehaviour {

	[SerializeField]
	private List<tk2dTextMesh> labels;

	private void Awake() {
		// Defaults 50 and 60 give 100 - 83.33 = 16.67, floored to 16. The divisor is clamped to at
		// least 1.
		int discount = Mathf.FloorToInt( ( 100f - ( GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Bush_GoldLargePriceFloor, 50f) / Mathf.Clamp(GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Bush_LargePriceFloor, 60f), 1.0f, float.MaxValue) ) * 100f ));
		foreach( tk2dTextMesh label in labels ) {
			label.text = discount.ToString( "00" ) + "% Off Every\nBush Tap!";
		}
	}
}
