/*
 * Plays audioSound on the animator object's AudioSource while this state is active, optionally
 * looping, and on exit stops it and clears looping.
 */
using UnityEngine;

public class PlaySoundBehaviour : StateMachineBehaviour
{
    AudioSource audioSource;
    public AudioClip audioSound;
    public bool loop;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        audioSource = animator.transform.GetComponent<AudioSource>();
        audioSource.clip = audioSound;
        audioSource.loop = loop;
        audioSource.Play();
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        audioSource.Stop();
        audioSource.loop = false;
    }
}
