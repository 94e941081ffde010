/*
 * goNext plays the click, waits in a coroutine until the audio source has stopped, then loads the
 * opening cutscene by scene name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// used to transition from the game to the cutscene
public class ToCutScene : MonoBehaviour
{
    public AudioSource source;
    public AudioClip buttonClick;
    public GameObject playButton;

    // SOUND
    IEnumerator PlaySound()
    {
        source.PlayOneShot(buttonClick);
        yield return new WaitUntil(()=> source.isPlaying == false);
        SceneManager.LoadScene("Opening Cutscene");
    }

    public void goNext()
    {
        StartCoroutine(PlaySound());
    }
}
