/*
 * Steps a scene sequence mostly on outside calls: the two trigger methods fire named triggers on
 * the camera and canvas animators, and Go and Die switch their listed objects on and off. Update
 * watches the CartyController and fires the god animator's die trigger the first time it sees
 * Dead; the dead flag stops it firing again.
 */
using UnityEngine;

public class SacredGarbage : MonoBehaviour
{
    public Animator godAnimator;
    public Animator cameraAnimator;
    public Animator canvasAnimator;
    public CartyController carty;
    public GameObject[] activateOnGo;
    public GameObject[] deactivateOnGo;
    public GameObject[] activateOnDie;
    public GameObject[] deactivateOnDie;
    private bool dead = false;

    public void ActivateCamera(string trigger)
    {
        cameraAnimator.SetTrigger(trigger);
    }

    public void ActivateCanvas(string trigger)
    {
        canvasAnimator.SetTrigger(trigger);
    }

    public void Go()
    {
        foreach (var trash in activateOnGo)
            trash.SetActive(true);
        foreach (var trash in deactivateOnGo)
            trash.SetActive(false);
    }

    public void Update()
    {
        if (carty.state == CartyState.Dead && !dead)
        {
            godAnimator.SetTrigger("die");
            dead = true;
        }
    }

    public void Die()
    {
        foreach (var trash in activateOnDie)
            trash.SetActive(true);
        foreach (var trash in deactivateOnDie)
            trash.SetActive(false);
    }
}
