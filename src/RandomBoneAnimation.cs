/*
 * After each random delay between min and max seconds, cross-fades to a randomly chosen name from
 * animations; Play reschedules itself, so the cycle keeps running, and the bone animation lookup
 * is cached on first use.
 */
using UnityEngine;

public class RandomBoneAnimation : MonoBehaviour
{
	public string[] animations;
	public float min;
	public float max;

	private SmoothMoves.BoneAnimation boneAnimation;

	void Awake()
	{
		Invoke("Play", Random.Range(min, max));
	}

	void Play()
	{
		if (boneAnimation == null)
		{
			boneAnimation = gameObject.GetComponent<SmoothMoves.BoneAnimation>();
		}

		if (boneAnimation != null && animations != null && animations.Length > 0)
		{
			string animation = animations[Random.Range(0, animations.Length)];
			boneAnimation.CrossFade(animation);
		}

		Invoke("Play", Random.Range(min, max));
	}
}
