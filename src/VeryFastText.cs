/*
 * Each frame sets the animator float named by param to up while Jump is held, and to 1 otherwise.
 */
using UnityEngine;

public class VeryFastText : MonoBehaviour
{
    public Animator animator;
    public string param;
    public float up;

    void Update()
    {
        animator.SetFloat(param, Input.GetButton("Jump") ? up : 1.0f);
    }
}
