/*
 * A clickable bush with a price sign. It picks its cost from configured ranges by size and shows
 * normal, gold or free art to match. SetCostByBushType draws a random price and passes it to
 * SetCost, which stores it and toggles the sign and animator objects. ShowSign and HideSign switch
 * the signs and colliders. A click hands the bush and its cost to the bushClicked subscriber and,
 * if the player can afford it, adds a size-based amount to two stored counters.
 */
using System;
using UnityEngine;

public class Bush : MonoBehaviour
{

	/// <summary>
	/// Subscribers receive the clicked bush and its current price; with no subscriber, clicks do
	/// nothing.
	/// </summary>
	public delegate void BushClicked(Bush bush, int cost);

	public BushClicked bushClicked;

	public string animationName;

	public Animator animator;

	public GameObject goldSign;
	public Collider goldCollider;
	public string goldAnimationName;
	public Animator goldAnimator;

	public GameObject sign;
	public tk2dBaseSprite signSprite;
	public tk2dTextMesh costText;
	public GameObject free;
	public GameObject freeSign;
	public string freeAnimationName;
	public Animator freeAnimator;

	public enum BushType
	{
		None,
		Small,
		Medium,
		Large,		
	}

	public BushType bushType;

	public AudioClip audioClip;

	/*
	 * Using separate visibilty scripts allows us to reuse the class by making use of bush type. Animations then pull from the correct script.
	 * */
	public Visibility visibility;
	public Visibility goldBushVisibility;
	public Visibility freeBushVisibility;

	private int cost;

	void OnClick()
	{
		if (bushClicked != null)
		{
			// Because of the && short circuit, the sale check runs only for a bush with a price of
			// zero or less.
			if (cost <= 0 && SaleManager.FreeBushClicked())
				cost = 0;

			// The handler runs before the affordability test, so that test reads the coin total
			// after anything the handler changed.
			bushClicked(this, cost);

			if (cost <= CoinManager.GetTotal())
			{
				int bucketAmount = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_SmallBushBucketAmount, 1);
				// The default bucket amounts are 1, 2 and 3 for small, medium and large; None and
				// any other type count as small.
				switch (bushType)
				{
					case Bush.BushType.Large:
						bucketAmount = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_LargeBushBucketAmount, 3);
						break;
					case Bush.BushType.Medium:
						bucketAmount = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_MediumBushBucketAmount, 2);
						break;
					case Bush.BushType.None:
					case Bush.BushType.Small:
					default:
						bucketAmount = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_SmallBushBucketAmount, 1);
						break;
				}
				// Each counter starts from its configured initial value when nothing is stored.
				// With defaults, a first small-bush click stores 125 + 1 = 126 and 20 + 1 = 21.
				ValPlayerPrefs.SetInt("BushClickScoreSinceLastMystery", ValPlayerPrefs.GetInt("BushClickScoreSinceLastMystery", GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Rarity_MysteryInitialBucketAmount, 125)) + bucketAmount);
				ValPlayerPrefs.SetInt("BushClickScoreSinceLastMoney", ValPlayerPrefs.GetInt("BushClickScoreSinceLastMoney", GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Rarity_MoneyInitialBucketAmount, 20)) + bucketAmount);
			}
		}
	}

	public void SetCostByBushType(bool showSigns = true)
	{
		
		// a nice value for cost to set
		float c;
		const int coinModifer = 1;
		const int costModifier = 1;
		// the final valid float for cost value.
		float cost;
		// the max range for the cost
		float max = float.MaxValue;
			
		// Base price, default 15; every case below overwrites it.
		c = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Bush_BasePrice, 15f);

		switch (bushType)
		{
			case Bush.BushType.Large:
				if (GoldenBushPurchased())
				{
					max = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Bush_GoldLargePriceFloor, 50);
					c = UnityEngine.Random.Range((float) GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_GoldLargePriceFloor, 50), max);
				}
				else
				{
					max = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Bush_LargePriceCeiling, 150);
					c = UnityEngine.Random.Range((float) GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_LargePriceFloor, 150), max);
				}
				break;
			case Bush.BushType.Medium:
				max = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_MediumPriceCeiling, 50);
				c = UnityEngine.Random.Range((float) GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_MediumPriceFloor, 50), max); 

				break;
			case Bush.BushType.None:
			case Bush.BushType.Small:
			default:
				max = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_SmallPriceCeiling, 15);
				// A small bush is priced between the base price and its ceiling. The clamp's upper
				// bound drops to 0 unless the player already holds at least the ceiling, so a
				// ceiling of 15 with 10 coins makes the bush free.
				c = Mathf.Clamp(UnityEngine.Random.Range((float) GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Bush_BasePrice, 15), max), 0f, CoinManager.GetTotal() >= max ? max : 0f);
				break;
		}
			
			// clamp the value to stay within tolerance.
		c = Mathf.Clamp(c, 0, max);
		cost = c;
		
		Debug.Log("Bush: " + bushType + " Cost: " +  cost + " base: " + (cost / coinModifer / costModifier) + " coinMod: " + coinModifer + " costMod: " + costModifier);
		
		SetCost(Mathf.CeilToInt(cost));
	}
	

	public void SetCost(int c)
	{
		// Negative input becomes 0, which the label shows as "Free".
		cost = Mathf.Clamp(c, 0, int.MaxValue);

		string str = cost.ToString();
		if (cost == 0)
			str = "Free";
		
		costText.text = str;
		costText.Commit();

		signSprite.gameObject.SetActive(true);
		costText.gameObject.SetActive(true);

		// A golden purchase always swaps in the gold animator for a large bush. Otherwise, for
		// every size, the normal animator shows only for a paid bush.
		if (bushType == Bush.BushType.Large)
		{
			if (GoldenBushPurchased())
			{
				animator.gameObject.SetActive(false);
				goldAnimator.gameObject.SetActive(true);
			}
			else
			{
				animator.gameObject.SetActive(cost > 0);
				goldAnimator.gameObject.SetActive(false);
			}
		}
		else
		{
			animator.gameObject.SetActive(cost > 0);
		}
		
		// free and freeAnimator are toggled together, so freeAnimator must be assigned whenever
		// free is.
		if (free != null)
		{
			free.SetActive(cost <= 0);
			freeAnimator.gameObject.SetActive(cost <= 0);			
		}
	}

	public int GetCost()
	{
		return cost;
	}

	/**
	 * Convenience method to read golden bush purchase.
	 */
	private bool GoldenBushPurchased()
	{
		return ValPlayerPrefs.GetInt("GoldBushPurchased") >= 1;
	}

	public void ShowSign()
	{
		// The price sign shows only for a paid bush and the free sign only for a free one. The
		// gold sign and both colliders are switched on in every case.
		sign.SetActive(cost > 0);

		if (freeSign != null)
			freeSign.SetActive(cost <= 0);
		if (goldSign != null)
			goldSign.SetActive(true);
		if (goldCollider != null)
			goldCollider.enabled = true;

		GetComponent<Collider>().enabled = true;
	}

	public void HideSign()
	{
		sign.SetActive(false);
		if (freeSign != null)
			freeSign.SetActive(false);
		if (goldSign != null)
			goldSign.SetActive(false);
		if (goldCollider != null)
			goldCollider.enabled = false;
		// Disabling the colliders stops clicks until ShowSign runs again.
		GetComponent<Collider>().enabled = false;

	}

	public bool IsSignHidden()
	{
		// Reads only the price sign, which ShowSign leaves off for a free bush.
		return !sign.activeSelf;
	}

	public bool IsAnimationPlaying(Animator animator, string animationName)
	{
		// An animator counts as playing only when layer 0 is in the named state with
		// normalizedTime below 1, so a finished non-looping state counts as stopped.
		if (!animator.GetCurrentAnimatorStateInfo(0).IsName(animationName))
		{
			return false;
		}

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			return false;
		}

		return true;
	}

	public void PlayAnimation()
	{
		// Each assigned animator restarts from time 0 only when it is not mid-clip, so repeated
		// taps don't cut an animation short. The sound plays on every call at half volume.
		if (!IsAnimationPlaying(animator, animationName))
		{
			animator.Play(animationName, 0, 0f);
		}

		if (goldAnimator != null && !IsAnimationPlaying(goldAnimator, goldAnimationName))
		{
			goldAnimator.Play(goldAnimationName, 0, 0f);
		}

		if (freeAnimator != null && !IsAnimationPlaying(freeAnimator, freeAnimationName))
		{
			freeAnimator.Play(freeAnimationName, 0, 0f);
		}

		NGUITools.PlaySound(audioClip, 0.5f);
	}

	public bool IsVisible()
	{
		// Returns true when any assigned visibility component reports visible; unassigned ones are
		// skipped.
		if (visibility != null && visibility.IsVisible())
		{
			return true;
		}
		if (goldBushVisibility != null && goldBushVisibility.IsVisible())
		{
			return true;
		}
		if (freeBushVisibility != null && freeBushVisibility.IsVisible())
		{
			return true;
		}

		return false;
	}

}
