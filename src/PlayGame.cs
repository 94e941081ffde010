/*
 * Hides the dialogue next button when the scene starts, and on goNext plays a click, waits until
 * the audio source is silent, then loads the main game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayGame : MonoBehaviour
{
    public MusicManager musicManager;

    public AudioSource source;
    public AudioClip buttonClick;
    public DialogueManagementInk instance;
    public GameObject nextButton;

    // Start is called before the first frame update
    void Start()
    {
        nextButton.SetActive(false);
    }

    // SOUND
    IEnumerator PlaySound()
    {
        source.PlayOneShot(buttonClick);
        // The load waits for every sound on this source to end, not only the click.
        yield return new WaitUntil(()=> source.isPlaying == false);
        SceneManager.LoadScene("main");
    }

    public void goNext()
    {
        StartCoroutine(PlaySound());
    }
}
