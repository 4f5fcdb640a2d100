/*
 * Coroutine helper that plays an Animation clip. With useTimeScale false it drives the clip by
 * real time, so it advances even when the time scale is zero. Otherwise it just plays the clip.
 */
using UnityEngine;
using System.Collections;

public static class AnimationExtensions {
	public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale, System.Action onComplete) {
		if(useTimeScale == false) {			
			AnimationState _currState = animation[clipName];		
			bool isPlaying = true;
			float _progressTime = 0.0F;
			float _timeAtLastFrame = 0.0F;
			float _timeAtCurrentFrame = 0.0F;
			float deltaTime = 0.0F;
			
			animation.Play (clipName);        
			_timeAtLastFrame = Time.realtimeSinceStartup;
			
			while (isPlaying) {        
				_timeAtCurrentFrame = Time.realtimeSinceStartup;
				deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
				_timeAtLastFrame = _timeAtCurrentFrame;
				
				// Progress adds up unscaled seconds and is written as normalizedTime, then
				// sampled. A looping clip resets to zero at its end, and any other clip ends the
				// loop.
				_progressTime += deltaTime;
				_currState.normalizedTime = _progressTime / _currState.length;
				animation.Sample ();
				
		        if (_progressTime >= _currState.length) {
		            if (_currState.wrapMode != WrapMode.Loop) {
		                isPlaying = false;
		            } else {
		                _progressTime = 0.0F;
		            }
		        }
				yield return new WaitForEndOfFrame();
		    }
			
			// The callback runs one frame after the clip ends. The time-scaled branch only starts
			// the clip and never calls onComplete.
			yield return null;
			
			if (onComplete != null) {
				onComplete.Invoke();
			}
		} else {
		    animation.Play(clipName);
		}
	}
}
