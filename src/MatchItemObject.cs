/*
 * Lets the player drag a match-board item with the pointer, and swaps it with a neighbouring
 * square once the drag goes far enough. A press selects the item through
 * GamePlay.Instance.selectedItem, which only one item holds at a time. It also leaves a faded copy
 * at the item's square, adds a highlight and starts a countdown coroutine. OnDrag turns
 * screen-pixel deltas into world units and moves the item. A release, ForceDrop or the countdown
 * ending returns the item to its square, removes the copy and highlight, and calls
 * Map.Instance.CheckCombine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Raldebex.Common.Utility;

public class MatchItemObject : MonoBehaviour 
{
    public MatchItem itemScript;

    /// <summary>
    /// Found in children at Start, so any value set in the inspector is replaced.
    /// </summary>
    public Animation anim;    
    /// <summary>
    /// World position the drag offset is measured from; it moves to each square the item is swapped
    /// into.
    /// </summary>
    public Vector3 dragOrigin;
    /// <summary>
    /// Running drag offset in world units from dragOrigin, added to on every OnDrag call.
    /// </summary>
    private Vector3 dragDelta;
    private Vector3 dragDestination;
    private Vector3 dragOverDelta;
    private Vector3 moveDirection;

    public GameObject spriteCopy;
    public GameObject itemHighlight;

    public tk2dUIProgressBar progress;

    private tk2dBaseSprite itemSprite;

    private SGFCoroutine dragTimer;

    private float orthoFactor;

    private Vector2 sanitizedDelta;

    private Camera mainOrthoCamera;
    private CameraOrthographicSize cameraOrthoComponent;
    private Transform _transform;
    
    /// <summary>
    /// Alpha the sprite goes back to when not dimmed; FadeItem sets it to 0.25 so dimming cannot
    /// undo a fade.
    /// </summary>
    private float normalAlpha = 1.0f;

	void Start () 
    {
        anim = GetComponentInChildren<Animation>();
        progress.gameObject.SetActive(false);
        mainOrthoCamera = Camera.main;

        //Assert that the main camera exists.
        if (mainOrthoCamera == null)
        {
            Debug.LogError("Main Camera Not Found");
        }
        // If Camera.main was missing, this line throws after the error is logged.
        cameraOrthoComponent = mainOrthoCamera.GetComponent<CameraOrthographicSize>();

        //Assert that the camera has the orthographic size component.
        if (cameraOrthoComponent == null)
        {
            Debug.LogError("Main Camera Orthographic Size Script Not Found");
        }


        //Get this sprite component
        if (itemSprite == null)
        {
            itemSprite = this.gameObject.GetComponentInChildren<tk2dBaseSprite>();
        }

        _transform = this.transform;
	}

    /// <summary>
    /// Removes any drag copy or highlight left from before the object was last disabled.
    /// </summary>
    void OnEnable()
    {
        if (spriteCopy != null)
        {
            Destroy(spriteCopy);
        }

        if (itemHighlight != null)
        {
            Destroy(itemHighlight);
        }
    }

    void OnDestroy()
    {
        if (spriteCopy != null)
        {
            Destroy(spriteCopy);
        }

        if (itemHighlight != null)
        {
            Destroy(itemHighlight);
        }
    }

    /// <summary>
    /// Countdown for a held drag. With MAX_DRAG_TIME = 3, it waits about 1 s, then the bar falls
    /// from 1 to 0 over about 2 s. After that it drops the item if it is still selected.
    /// </summary>
    private IEnumerator DragTimer()
    {
        yield return new WaitForSeconds(Map.MAX_DRAG_TIME * 0.33f);
        progress.gameObject.SetActive(true);

        var elapsedTime = 0.0f;

        while (elapsedTime <= Map.MAX_DRAG_TIME * 0.66f)
        {
            elapsedTime += Time.deltaTime;
            progress.Value = 1.0f - (elapsedTime / (Map.MAX_DRAG_TIME * 0.66f));

            yield return null;
        }

        if (GamePlay.Instance.selectedItem == itemScript)
        {
            OnPress(false);
        }
    }

    /// <summary>
    /// Ends the drag at once, but only when this item is the selected one.
    /// </summary>
    public void ForceDrop()
    {
        if (GamePlay.Instance.selectedItem == itemScript)
        {
            OnPress(false);
        }
    }

    private void DimSprite(bool dim)
    {
        if (itemSprite != null)
        {
            Color color = itemSprite.color;
            color.a = dim ? 0.8f : normalAlpha;
            itemSprite.color = color;
        }

    }

    /// <summary>
    /// Called from OnDrag once the drag passes a threshold. It takes the gap between the target
    /// square and the current square out of dragDelta, so the pointer's lead is measured again from
    /// the new square. Then it swaps, resets the origin and moves the faded copy to staySquare as
    /// it stands after the swap.
    /// </summary>
    private void ResetOrigin(Square s)
    {
        //Adjust position
        if (s != null && s.CanMoveItemOut() )
        {
            if (Mathf.Abs(moveDirection.x) > Mathf.Abs(moveDirection.y))
            {
                dragDelta.y -= s.PositionY - itemScript.staySquare.PositionY;
                dragDelta.x -= s.PositionX - itemScript.staySquare.PositionX;

                GamePlay.Instance.selectedItem.Swap(moveDirection);
            }
            else
            {
                dragDelta.y -= s.PositionY - itemScript.staySquare.PositionY;
                dragDelta.x -= s.PositionX - itemScript.staySquare.PositionX;

                GamePlay.Instance.selectedItem.Swap(moveDirection);
            }
            dragOrigin = s.Position;
            spriteCopy.transform.localPosition = itemScript.staySquare.Position;
            // Pushes the copy one unit back in z so the dragged item draws in front of it.
            spriteCopy.transform.localPosition += new Vector3(0.0f, 0.0f, 1.0f);
        }
    }

    /// <summary>
    /// Also called with false by DragTimer and ForceDrop to end a drag.
    /// </summary>
    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            // A new drag starts only when no item is selected, the square allows moving out, input
            // is not blocked and the game is in the Playing state; any other press only dims the
            // sprite.
            if (GamePlay.Instance.selectedItem == null && itemScript.staySquare.CanMoveItemOut() && GamePlay.Instance.isBlockedInput == false && GamePlay.Instance.currentState == GameState.Playing)
            {
                GamePlay.Instance.UnHint(30.0f);
                dragDelta = Vector3.zero;

                // Set proper origin for drag
                dragOrigin = itemScript.staySquare.Position;
                

                GamePlay.Instance.selectedItem = itemScript;

                // Clones this object under the same parent as a see-through marker left on the
                // item's square.
                spriteCopy = NGUITools.AddChild(gameObject.transform.parent.gameObject, this.gameObject);
                spriteCopy.name = "Faded Drag Piece";

                var copyTileSprite = spriteCopy.GetComponentInChildren<tk2dBaseSprite>();
                var copyTileColor = copyTileSprite.color;
                copyTileColor.a = 0.33f;
                copyTileSprite.color = copyTileColor;

                spriteCopy.transform.localPosition = itemScript.staySquare.Position;
                spriteCopy.transform.localPosition += new Vector3(0.0f, 0.0f, 1.0f);

                dragTimer = TTCommon.StartSGFCoroutine(DragTimer());

                DimSprite(false);
                HighlightItem();
            }
            else
            {
                DimSprite(true);
            }
        }
        else
        {
            // Only the selected item cleans up, so a release on a dimmed, unselected item just
            // restores its alpha.
            if (GamePlay.Instance.selectedItem == itemScript)
            {
                progress.gameObject.SetActive(false);

                GamePlay.Instance.selectedItem = null;

                itemScript.MoveIn(itemScript.staySquare);
                if ( spriteCopy != null )
                    Destroy(spriteCopy);

				if ( itemHighlight != null )
					Destroy(itemHighlight);

                // Checks for combines only after the item is back on its square.
                Map.Instance.CheckCombine();

                // The countdown is cancelled here if it has not already ended.
                if (dragTimer != null && !dragTimer.Cancelled)
                {
                    dragTimer.Cancel();
                }

                // Each ended drag uses one from the level's limit, whether the player let go or
                // the countdown ran out.
                LevelData.limitAmount--;
            }
            DimSprite(false);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        var gameObjectDisplayOffset = new Vector3(2721.7f, -357.0f, 0.0f);
        // Debug lines between the object and its square, with and without dragDelta, as drawn from
        // the fixed offset above.
        Debug.DrawLine(gameObject.transform.position, gameObjectDisplayOffset + itemScript.staySquare.Position, Color.red, 0.1f);
        Debug.DrawLine(gameObject.transform.position, gameObjectDisplayOffset + itemScript.staySquare.Position + dragDelta, Color.blue, 0.1f);
        Debug.DrawLine(gameObjectDisplayOffset + itemScript.staySquare.Position, gameObjectDisplayOffset + itemScript.staySquare.Position + dragDelta, Color.green, 0.1f);

        //Convert from Screen Space to World Space
        orthoFactor = (mainOrthoCamera.aspect > 1) ? (cameraOrthoComponent.landscapeSize * 2.0f) : (cameraOrthoComponent.portraitSize * 2.0f);
        // Converts pixels to world units. With landscapeSize 5, orthoFactor is 10. With aspect 1.5
        // on a 1500×1000 screen, 150 px in x gives 150/1500×15 = 1.5, and 100 px in y gives 1.0.
        sanitizedDelta = new Vector3((delta.x / (float)Screen.width) * (orthoFactor * mainOrthoCamera.aspect), (delta.y / (float)Screen.height) * orthoFactor);

        // The offset builds up even when this item is not selected, and is only cleared on the
        // next press.
        dragDelta.x += sanitizedDelta.x;
        dragDelta.y += sanitizedDelta.y;

        if (GamePlay.Instance.selectedItem == itemScript)
        {
            //Calculate Destinations
            dragDestination.x = dragOrigin.x + dragDelta.x;
            dragDestination.y = dragOrigin.y + dragDelta.y;
            dragDestination.z = 0.0f;

            // With SQUARE_WIDTH 1 and dragDelta (0.7, 0.1), the magnitude 0.71 passes 0.66 and
            // only x passes 0.4, so the direction is (1, 0), the next column. With (0.5, 0.5),
            // both axes give ±1, so the square chosen is diagonal.
            if (Mathf.Abs(dragDelta.magnitude) > (Map.SQUARE_WIDTH * 0.66f))
            {
                moveDirection = Vector3.zero;
                moveDirection.x = (Mathf.Abs(dragDelta.x) > Map.SQUARE_WIDTH * 0.4f) ? // Checks if magnitude makes a change of row/col
                    (int)(dragDelta.x / Mathf.Abs(dragDelta.x)) : 
                    0;
                moveDirection.y = (Mathf.Abs(dragDelta.y) > Map.SQUARE_WIDTH * 0.4f) ? // Checks if magnitude makes a change of row/col
                    (int)(dragDelta.y / Mathf.Abs(dragDelta.y)) :
                    0;

                var s = Map.Instance.GetSquare(itemScript.staySquare.row + Mathf.CeilToInt(moveDirection.y),
                    itemScript.staySquare.col + Mathf.CeilToInt(moveDirection.x));

                ResetOrigin(s);
            }

            // Lifts the dragged item 5 units toward the camera so it draws above the board.
            dragDestination.z += -5.0f;
            itemScript.SetPosition(dragDestination);
        }
    }

    private void HighlightItem()
    {
        // Loads the prefab and tints each of its particle systems with the colour of this item's
        // type.
        GameObject diamondHighLight = (GameObject)Resources.Load("Prefabs/Items/ItemHighlight", typeof(GameObject));
        itemHighlight = NGUITools.AddChild(this.gameObject, diamondHighLight);
        itemHighlight.transform.localPosition = Vector3.zero;

        var particleSysArray = itemHighlight.GetComponentsInChildren<ParticleSystem>();
        foreach (var particleSys in particleSysArray)
        {
            particleSys.startColor = Map.Instance.ColorForItemType(itemScript.type);
        }
    }

    /// <summary>
    /// Fades the item to 0.25 alpha and turns off its BoxCollider, when it has one, so it stops
    /// getting input.
    /// </summary>
    public void FadeItem()
    {
        if (itemSprite != null)
        {
            itemSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
        }

        var collider = this.gameObject.GetComponent<BoxCollider>();
        if (collider != null)
        {
            collider.enabled = false;
        }

        normalAlpha = 0.25f;
    }

    public void UnFadeItem()
    {
        if (itemSprite != null)
        {
            itemSprite.color = Color.white;
        }

        var collider = this.gameObject.GetComponent<BoxCollider>();
        if (collider != null)
        {
            collider.enabled = true;
        }

        normalAlpha = 1.0f;
    }

    private void OnDragOut()
    {
    }


    private void OnDragOver()
    {
    }

    /// <summary>
    /// Caches the transform if Start has not run yet, then returns the local x; PositionY does the
    /// same for y.
    /// </summary>
    public float PositionX()
    {
        if (_transform == null)
        {
            _transform = this.transform;
            return _transform.localPosition.x;
        }
        else
        {
            return _transform.localPosition.x;
        }
    }

    public float PositionY()
    {
        if (_transform == null)
        {
            _transform = this.transform;
            return _transform.localPosition.y;
        }
        else
        {
            return _transform.localPosition.y;
        }
    }
}
