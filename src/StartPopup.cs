/*
 * Runs the intro sequence before a match. Show activates the popup and starts the Drop coroutine.
 * Drop resets the tile rows and guides, plays three voice clips with timed waits, slides the
 * guides and tiles away, and plays each row's animation in turn. It then calls
 * matchController.StartClicked. The isAnimating flag stops a second run while one is in progress,
 * and Hide stops the coroutine and clears the flag so the next Show can run.
 */
using UnityEngine;
using System.Collections;

public class StartPopup : MonoBehaviour
{
    public MatchController matchController;
    public Animator animator;

    public GameObject guide1;
    public GameObject guide2;
    public GameObject guides;
    public GameObject tiles;

    public WhiteTileRow[] whiteTiles;

    private bool isAnimating;

    public void Show()
    {
        gameObject.SetActive(true);
        // The animator stays off until Drop has reset the positions and waited a frame.
        animator.gameObject.SetActive(false);
        
        // The coroutine is started by name so that Hide can stop it with StopCoroutine("Drop").
        StartCoroutine("Drop");
    }

    private IEnumerator Drop()
    {
        // Guards against a second Show restarting the sequence while one is running.
        if (isAnimating)
        {
            yield break;
        }

        isAnimating = true;

        for (int i = 0; i < whiteTiles.Length; i++)
        {
            whiteTiles[i].Reset();
        }

        guide1.SetActive(true);
        guide2.SetActive(false);

        guides.transform.localPosition = Vector3.zero;
        tiles.transform.localPosition = Vector3.zero;
        // Waits one frame so the resets take effect before the animator is activated.
        yield return null;
        
        animator.gameObject.SetActive(true);

        // Layer 0 at normalized time 0, so the animation restarts from its beginning on every
        // Show.
        animator.Play("Tile_Anim", 0, 0);

        NGUITools.PlaySound((AudioClip)Resources.Load("Sounds/Effects/Match/Vox_Ready"));
        yield return new WaitForSeconds(1);

        NGUITools.PlaySound((AudioClip)Resources.Load("Sounds/Effects/Match/Vox_Set"));
        yield return new WaitForSeconds(0.8F);

        guide1.SetActive(false);
        guide2.SetActive(true);

        NGUITools.PlaySound((AudioClip)Resources.Load("Sounds/Effects/Match/Vox_Rescue"));
        yield return new WaitForSeconds(1);

        // Both tweens last 0.2 seconds, and the 0.25-second wait that follows lets them finish
        // before the rows animate.
        TweenPosition.Begin(guides, 0.2F, new Vector3(500, 0, 0));
        TweenPosition.Begin(tiles, 0.2F, new Vector3(0, -420, 0));

        yield return new WaitForSeconds(0.25F);

        for (int i = 0; i < whiteTiles.Length; i++)
        {
            // Each row's animation is awaited, so the rows play one after another rather than all
            // together.
            yield return StartCoroutine(whiteTiles[i].Animate());
        }
        
        animator.gameObject.SetActive(false);
        
        matchController.StartClicked();

        isAnimating = false;
    }

    public void Hide()
    {
        // The flag must be cleared here because a stopped Drop never reaches its own final line.
        StopCoroutine("Drop");
        isAnimating = false;
        gameObject.SetActive(false);
    }
}
