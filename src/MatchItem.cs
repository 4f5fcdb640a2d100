/*
 * Wraps one pooled board piece and keeps it linked both ways to the Square it occupies, since
 * `SetStaySquare`, `DropIn` and `MoveIn` all set `square.item` and `staySquare` together. As a
 * plain class rather than a MonoBehaviour, it runs its timed movement by starting coroutines on
 * `GamePlay.Instance`. `Swap` checks the board bounds and the neighbouring square, then `OnSwap`
 * exchanges the two items' squares. `Destroy` shows a floating score, reports the match to
 * `GamePlay`, clears adjacent blocks, unlinks the square and hands the object back to the `Map`
 * pool.
 */
using UnityEngine;
using System.Collections;

public class MatchItem  {
	public MatchItemObject itemObject;
	public int score = 1;
	public Square staySquare;
	public Square targetSquare;
	private UIImageButtonTk2d imageButton;
	public MatchItemType type;
	/// <summary>
	/// A z of -2 puts the item in front of its square, and every resting position built from
	/// `square.Position` adds this same offset.
	/// </summary>
	Vector3 staySquareOffset = new Vector3 (0f, 0f, -2f);

	/// <summary>
	/// `LoadGameObject` must run first because it assigns `itemObject`, which the next two lines
	/// use; `itemScript` gives the scene object a way back to this wrapper.
	/// </summary>
	public MatchItem(MatchItemType itemType){
		this.type = itemType;
		this.LoadGameObject (itemType);
		this.itemObject.itemScript = this;
		this.imageButton = this.itemObject.gameObject.GetComponent<UIImageButtonTk2d> ();
	}

	/// <summary>
	/// Takes an object of the matching type from the `Map` pool and parents it under
	/// `Map.Instance.itemParent`.
	/// </summary>
	public virtual void LoadGameObject(MatchItemType itemType){
		GameObject go = Map.Instance.GetObjectFromPool (itemType);
		if(go == null){
			Debug.Log("<color=green>Error... " + itemType + "</color>");
		}
		go.transform.parent = Map.Instance.itemParent;
		this.itemObject = go.GetComponent<MatchItemObject> ();
	}

	public void SetPosition(Vector3 localPos){
		this.itemObject.gameObject.transform.localPosition = localPos;
	}

	/// <summary>
	/// Passing false leaves the transform where it is, which is how `OnSwap` re-links the square
	/// without snapping the piece.
	/// </summary>
	public void SetStaySquare(Square square, bool updatePosition = true){
		this.staySquare = square;
		square.item = this;
		if(updatePosition)
			this.itemObject.gameObject.transform.localPosition = square.Position + staySquareOffset;
	}

	public void CheckMove(Square toSquare){
		
	}

	/// <summary>
	/// Both wrappers read the delay from game variables, falling back to 0.25 seconds.
	/// </summary>
	public void MoveIn(Square square){
		GamePlay.Instance.StartCoroutine (this.MoveIn (square, GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_DropInDelay, 0.25f)));
	}	

	public void DropIn(Square square){
		GamePlay.Instance.StartCoroutine (this.DropIn (square, GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_DropInDelay, 0.25f)));
	}

	/// <summary>
	/// The square is claimed before the tween ends. `ItemDrop` starts at half the time, and idle
	/// returns after a further full time, so a 0.25 s drop finishes animating at 0.375 s.
	/// </summary>
	public IEnumerator DropIn(Square square, float time){
		TweenPosition tween = TweenPosition.Begin (this.itemObject.gameObject, time, square.Position + staySquareOffset);
		tween.ignoreTimeScale = false;

		square.item = this;
		staySquare = square;
		yield return new WaitForSeconds (time/2f);
		if (itemObject.anim != null) {
			itemObject.anim.enabled = true;
			itemObject.anim.Play ("ItemDrop");
		}

		yield return new WaitForSeconds (time);
		if (itemObject.anim != null) {
			itemObject.anim.Play ("ItemIdle");
			itemObject.anim.enabled = false;
		}
	}

	/// <summary>
	/// Like `DropIn`, but with no animation. The square is claimed in the part that runs
	/// synchronously, before the first yield.
	/// </summary>
	public IEnumerator MoveIn(Square square, float time){
		TweenPosition tween = TweenPosition.Begin (this.itemObject.gameObject, time, square.Position + staySquareOffset);
		tween.ignoreTimeScale = false;
		
		square.item = this;
		staySquare = square;
		yield return new WaitForSeconds(time);
	}	

	/// <summary>
	/// Slides 1000 units down and then destroys the object instead of pooling it, about 1.5 × time
	/// after starting.
	/// </summary>
	public IEnumerator DropOut(float time){
		TweenPosition tween = TweenPosition.Begin (this.itemObject.gameObject, time, this.itemObject.gameObject.transform.localPosition + new Vector3 (0f, -1000f, -2f));
		tween.ignoreTimeScale = false;
		yield return new WaitForSeconds (time/2f);
		if (itemObject.anim != null) {
			itemObject.anim.enabled = true;
			itemObject.anim.Play ("ItemDrop");
		}

		yield return new WaitForSeconds (time);
		if (itemObject.anim != null) {
			itemObject.anim.enabled = false;
		}
		if (itemObject.spriteCopy != null) {
			Object.Destroy (itemObject.spriteCopy);
		}
		Object.Destroy (itemObject.gameObject);
	}

	/// <summary>
	/// The direction's y is added to the row and its x to the column. For example, (1,0) from row
	/// 3, column 7 targets row 3, column 8. Returns true once a swap has started.
	/// </summary>
	public bool Swap(Vector2 direction){
		if (direction.sqrMagnitude == 0) {
			return false;
		}

		int newRow = staySquare.row + (int) direction.y;
		int newCol = staySquare.col + (int) direction.x;

		if (newRow < 0 || newRow >= Map.maxRow) {
			return false;
		}

		if (newCol < 0 || newCol >= Map.maxCol) {
			return false;
		}

        Square neighbor = Map.Instance.GetSquare(newRow, newCol);
        if (neighbor.CanMoveItemOut() == false) {
            return false;
        }

		this.OnSwap (neighbor.item);
		return true;
	}

	/// <summary>
	/// `targetSquare` must be read before `neighbor.MoveIn`, because that call reassigns the
	/// neighbour's `staySquare` at once. One of two move sounds is picked with even odds.
	/// </summary>
	private void OnSwap(MatchItem neighbor){
		GamePlay.Instance.BlockInput (true);
		this.targetSquare = neighbor.staySquare;
		neighbor.MoveIn (staySquare);
		SetStaySquare (targetSquare, false);

		if (UnityEngine.Random.value > 0.5f)
			SoundManager.Play ((AudioClip)Resources.Load ("Sounds/Effects/Match/SFX_TileMove1", typeof(AudioClip)));
		else
			SoundManager.Play ((AudioClip)Resources.Load ("Sounds/Effects/Match/SFX_TileMove2", typeof(AudioClip)));
	}

	/// <summary>
	/// `Hint` plays the drop animation as a highlight, and `UnHint` returns the piece to idle with
	/// the animator off.
	/// </summary>
	public void Hint(){
		if (imageButton != null) {
			itemObject.anim.enabled = true;
			itemObject.anim.Play ("ItemDrop");
		}
	}

	public void UnHint(){
		if (imageButton != null) {
			itemObject.anim.enabled = true;
			itemObject.anim.Play ("ItemIdle");
			itemObject.anim.enabled = false;
		}
	}

	/// <summary>
	/// Clears the selection first. Returning early when there is no square means an unplaced item
	/// shows no score.
	/// </summary>
	public virtual void Destroy(){
		if (GamePlay.Instance.selectedItem == this) {
			GamePlay.Instance.selectedItem = null;
		}
		if(this.staySquare == null) {
			return;
		}

		GameObject scoreObject = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/Score"));
		scoreObject.transform.parent = this.itemObject.transform.parent;
		scoreObject.transform.localPosition = this.itemObject.transform.localPosition + new Vector3(0f, 0f, -1f);

		tk2dTextMesh[] textMesh = scoreObject.GetComponentsInChildren<tk2dTextMesh> ();
		// Tiers: a score of 1 or less is white at scale 1, 2 is yellow at 1.5, 3–4 is orange at 2,
		// and 5–8 is red-pink at 2.25. Above 8, the prefab's own colour and scale stay.
		if (score <= 1) {
			if (textMesh != null && textMesh.Length > 0) {
				textMesh [0].color = new Color (1, 1, 1);
			}
			scoreObject.transform.localScale = new Vector3 (1, 1, 1);
		} else if (score <= 2) {
			if (textMesh != null && textMesh.Length > 0) {
				textMesh [0].color = new Color (1, 0.95f, 0.36f);
			}
			scoreObject.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
		} else if (score <= 4) {
			if (textMesh != null && textMesh.Length > 0) {
				textMesh [0].color = new Color (1, 0.45f, 0.21f);
			}
			scoreObject.transform.localScale = new Vector3 (2, 2, 2);
		} else if (score <= 8) {
			if (textMesh != null && textMesh.Length > 0) {
				textMesh [0].color = new Color (1, 0.17f, 0.33f);
			}
			scoreObject.transform.localScale = new Vector3 (2.25f, 2.25f, 2.25f);
		}

		foreach (tk2dTextMesh t in textMesh) {
			t.text = "+" + score.ToString ();
			t.Commit ();
		}

		// The label rises 60 units over 0.5 s, then shrinks to zero over 0.25 s, and is destroyed
		// when the shrink finishes.
		TweenPosition tween = TweenPosition.Begin (scoreObject, 0.5f, scoreObject.transform.localPosition + new Vector3 (0f, 60f, -100f));
		tween.ignoreTimeScale = false;
		tween.onFinished.Add(new EventDelegate(delegate() {
			TweenScale tweenScale = TweenScale.Begin(scoreObject, 0.25f, Vector3.zero);
			tweenScale.ignoreTimeScale = false;
			tweenScale.onFinished.Add(new EventDelegate(delegate() {
				UnityEngine.Object.Destroy(scoreObject);
			}));
		}));

		GamePlay.Instance.ItemMatched(this);

		foreach (Square block in this.staySquare.GetNeighbors()) {
			// Relies on enum order, so every `SquareType` from `Mu` upward counts as a removable
			// block.
			if (block.type >= SquareType.Mu) {
				block.RemoveBlock ();
			}
		}
		staySquare.RemoveItem ();
		this.staySquare = null;

		this.DestroyGameObject ();
	}

	public void DestroyGameObject(){
		// A Unity object tests false once destroyed, so a destroyed object is not pooled.
		if (this.itemObject.gameObject) {
			// Return to pool
			Map.Instance.ReturnObjectToPool (this.type, this.itemObject.gameObject.transform);
		}
	}

	public IEnumerator DisableGameObjectAfter(float waitTime){
		yield return new WaitForSeconds (waitTime);
		if (this.itemObject.gameObject) {
			this.itemObject.gameObject.SetActive (false);
		}
	}

	public IEnumerator ReturnToPoolAfter(MatchItem item, float waitTime){
		yield return new WaitForSeconds (waitTime);
		Map.Instance.ReturnObjectToPool (item.type, item.itemObject.gameObject.transform);
	}

	/// <summary>
	/// The new item takes over the old item's square and grows to 0.9 scale. The old item shrinks
	/// over 1.5 s and is pooled at 1.6 s, after its tween has ended.
	/// </summary>
	public virtual void Replace(MatchItem item){
		Debug.Log ("Replace Item");
		if (item != null && item.itemObject != null) {
			TweenScale.Begin (item.itemObject.gameObject, 1.5f, Vector3.zero);
			TTCommon.StartSGFCoroutine (ReturnToPoolAfter(item, 1.6f));
			this.SetStaySquare (item.staySquare, true);
		}

		itemObject.gameObject.transform.localScale = Vector3.zero;
		TweenScale.Begin (itemObject.gameObject, 1.5f, new Vector3(0.9f, 0.9f, 0.9f));

		item = null;
	}
}
