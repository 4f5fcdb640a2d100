/*
 * Photo tile in a collection: pressing darkens the background and photo to half grey, and
 * releasing restores white and tells the enclosing CollectionCell of a click unless a drag came in
 * between. Each piece is shown by fading its alpha to zero and hidden by setting it opaque.
 */
using UnityEngine;

public class Puzzle : MonoBehaviour
{
	public tk2dBaseSprite background;
	public tk2dSprite photo;
	public tk2dBaseSprite[] pieces;

	private bool dragged = false;

	void OnPress (bool press)
	{
		if (press)
		{
			TweenColorTk2d.Begin (background.gameObject, 0.2f, new Color(0.5f, 0.5f, 0.5f, 1f));
			TweenColorTk2d.Begin (photo.gameObject, 0.2f, new Color(0.5f, 0.5f, 0.5f, 1f));
		}
		else
		{
			TweenColorTk2d.Begin (background.gameObject, 0.2f, Color.white);
			TweenColorTk2d.Begin (photo.gameObject, 0.2f, Color.white);

			if (!dragged)
			{
				CollectionCell collectionCell = NGUITools.FindInParents<CollectionCell>(gameObject);
				if (collectionCell != null)
				{
					collectionCell.PhotoClicked();
				}
			}

		}

		// Reset after both press and release, so a drag suppresses the click only within the
		// current gesture.
		dragged = false;
	}

	void OnDrag(Vector2 delta)
	{
		dragged = true;
		TweenColorTk2d.Begin (background.gameObject, 0.2f, Color.white);
		TweenColorTk2d.Begin (photo.gameObject, 0.2f, Color.white);
	}

	public void Enable()
	{
		gameObject.GetComponent<Collider> ().enabled = true;
	}

	public void Disable()
	{
		gameObject.GetComponent<Collider> ().enabled = false;
	}

	public void SetPhoto(string sprite)
	{
		photo.SetSprite (sprite);
	}

	/// <summary>
	/// Showing sets the piece fully transparent, fading over 0.5 s when animated; HidePiece makes
	/// it opaque again.
	/// </summary>
	public void ShowPiece (int i, bool animated)
	{
		if (animated)
		{
			TweenAlphaTk2d.Begin(pieces[i].gameObject, 0.5f, 0f);
		}
		else
		{
			pieces[i].color = new Color(1f, 1f, 1f, 0f);
		}
	}

	public void HidePiece (int i)
	{
		pieces[i].color = new Color(1f, 1f, 1f, 1f);
	}

}
