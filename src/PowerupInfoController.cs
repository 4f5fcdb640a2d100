/*
 * Slides three panels in, then loops shuffle, bomb and time animations, each started and then
 * waited for by its clip length in real time, with a 0.33 s pause after the time clip before the
 * loop repeats. animationsEnabled is set false on disable and ends the chain at the next hand-off.
 * The hands and the wand are hidden on both enable and disable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerupInfoController : MonoBehaviour
{
	public Animation bombAnimation;
	public Animation shuffleAnimation;
	public Animation timeAnimation;
	public tk2dTextMesh timeSubTitle;
	public MeshRenderer timeHand;
	public MeshRenderer bombHand;
	public MeshRenderer shuffleHand;
	public GameObject theWand;
	
	public bool animationsEnabled = true;

	void OnEnable()
	{
		animationsEnabled = true;
		StartCoroutine(SlideInPanels());
		// The subtitle reads the extra time from a game variable, defaulting to 20, e.g. "Adds 20s
		// to the Clock".
		timeSubTitle.text = "Adds " + GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Match_TimePowerupAdditionalTime, 20) + "s to the Clock";
		timeHand.enabled = false;
		bombHand.enabled = false;
		shuffleHand.enabled = false;
		theWand.SetActive(false);
	}

	void OnDisable()
	{
		animationsEnabled = false;
		timeHand.enabled = false;
		bombHand.enabled = false;
		shuffleHand.enabled = false;
		theWand.SetActive(false);
	}


	public IEnumerator SlideInPanels()
	{	
		UITweener.Begin<TweenPosition>(bombAnimation.gameObject, 0.25f);
		UITweener.Begin<TweenPosition>(shuffleAnimation.gameObject, 0.25f);
		UITweener.Begin<TweenPosition>(timeAnimation.gameObject, 0.25f);

		// Real time is used, so the waits ignore Time.timeScale; the 0.33 s wait outlasts the 0.25
		// s slide tweens.
		float startTime = Time.realtimeSinceStartup;
		while(startTime + 0.33f > Time.realtimeSinceStartup)
		{
			yield return new WaitForEndOfFrame();
		}

		StartCoroutine(ShowShuffleAnimation());
	}

	public IEnumerator ShowShuffleAnimation () 
	{
		// The flag is checked only on entry, so clearing it stops the loop at the next step and
		// not in the middle of a wait.
		if (!animationsEnabled)
		{
			yield break;
		}

		// The completion callback does nothing; the step's timing comes from the clip length loop
		// below.
		StartCoroutine(shuffleAnimation.Play(shuffleAnimation.clip.name, false, () =>
		                                 {
					return;
				}
				));
		
		float startTime = Time.realtimeSinceStartup;
		while(startTime + shuffleAnimation.clip.length > Time.realtimeSinceStartup)
		{
			yield return new WaitForEndOfFrame();
		}

		StartCoroutine(ShowBombAnimation());
	}

	public IEnumerator ShowBombAnimation () 
	{
		if (!animationsEnabled)
		{
			yield break;
		}

		StartCoroutine(bombAnimation.Play(bombAnimation.clip.name, false, () =>
		                              {
				return;
			}
			));
		
		float startTime = Time.realtimeSinceStartup;
		while(startTime + bombAnimation.clip.length > Time.realtimeSinceStartup)
		{
			yield return new WaitForEndOfFrame();
		}
		
		StartCoroutine(ShowTimeAnimation());
	}

	public IEnumerator ShowTimeAnimation () 
	{
		if (!animationsEnabled)
		{
			yield break;
		}

		StartCoroutine(timeAnimation.Play(timeAnimation.clip.name, false, () =>
		                                  {
				return;
			}
			));
		
		float startTime = Time.realtimeSinceStartup;
		while(startTime + timeAnimation.clip.length > Time.realtimeSinceStartup)
		{
			yield return new WaitForEndOfFrame();
		}

		// Extra pause after the time clip before the loop returns to shuffle.
		startTime = Time.realtimeSinceStartup;
		while(startTime + 0.33f > Time.realtimeSinceStartup)
		{
			yield return new WaitForEndOfFrame();
		}

		StartCoroutine(ShowShuffleAnimation());
	}
}
