/*
 * Copies the inspector-set death value into the Animator's Death integer each time the object is
 * enabled.
 */
using UnityEngine;

public class DeathController : MonoBehaviour
{
    protected Animator animator;
    public int death;

    void OnEnable()
    {
        animator = GetComponent<Animator>();
        animator.SetInteger("Death", death);
    }
}
