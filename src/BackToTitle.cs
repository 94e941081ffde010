/*
 * Plays a button click and, once the audio source has gone silent, loads the title scene; goNext
 * is the entry point a UI button calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackToTitle : MonoBehaviour
{
    public AudioSource source;
    public AudioClip buttonClick;

    // SOUND
    IEnumerator PlaySound()
    {
        source.PlayOneShot(buttonClick);
        // WaitUntil is checked every frame, so the scene change waits for every sound on this
        // source to finish, not only the click.
        yield return new WaitUntil(()=> source.isPlaying == false);
        SceneManager.LoadScene("TitleScreen");
    }

    public void goNext()
    {
        StartCoroutine(PlaySound());
    }
}
