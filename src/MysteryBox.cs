/*
 * Gift box on the rescue overlay. Setup freezes its animation on the first frame, the first drag
 * plays it, and 1.5 seconds later Finish shows the overlay's text and effects and turns off
 * further input. IsFinished lets other code wait for that point.
 */
using UnityEngine;

public class MysteryBox : MonoBehaviour
{
    public Animator animator;
    public Transform itemParent; 
    private GameObject item; 

    private bool dragged = false;
    private bool isFinished = false;

    void OnDrag(Vector2 delta)
    {
        if (!dragged)
        {
            dragged = true;
            ItemRescuedOverlay.instance.banner.SetActive(false);
            animator.speed = 1;
            animator.Play("GiftAnimation", 0, 0);
            // Invoke looks up Finish by name, so renaming that method silently stops the reveal.
            Invoke("Finish", 1.5f);
        }  
    }
    
    public void Setup()
    {
        this.gameObject.GetComponent<Collider>().enabled = true;
        animator.speed = 1;
        animator.Play("GiftAnimation", 0, 0);
        // Playing at speed 1 and then setting speed 0 holds the animation on its first frame until
        // a drag restarts it.
        animator.speed = 0;
        isFinished = false;
        dragged = false;
    }

    public void SetItem(GameObject copy)
    {
        if(item != null)
        {
            Destroy(item);
        }
        // A copy is placed under itemParent at its origin, so the caller's object is never moved;
        // an earlier copy is destroyed first.
        item = Instantiate(copy);
        item.transform.parent = itemParent;
        item.transform.localPosition = Vector3.zero;
    }

    private void Finish()
    {     
        TweenScale.Begin(ItemRescuedOverlay.instance.youRescuedText, 0.3f, new Vector3(1,1,1)); 
        ItemRescuedOverlay.instance.fireworksParent.gameObject.SetActive(true);
        ItemRescuedOverlay.instance.glowRootObj.SetActive(true);
        ItemRescuedOverlay.instance.spiralRootObj.SetActive(true);
        // With the collider off, drags stop reaching the box until Setup turns it on again.
        this.gameObject.GetComponent<Collider>().enabled = false;
        isFinished = true;
    }

    public bool IsFinished()
    {
        return isFinished;
    }
}
