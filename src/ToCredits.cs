/*
 * Destroys the persistent music manager as the scene wakes if it reports music playing, hides the
 * next button on Start, and on goNext plays a click, waits for the audio source to fall silent and
 * loads the credits scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ToCredits : MonoBehaviour
{
    public AudioSource source;
    public AudioClip buttonClick;
    public DialogueManagementInk instance;
    public GameObject nextButton;

    // Start is called before the first frame update
    void Start()
    {
        nextButton.SetActive(false);
    }

    void Awake()
    {
        // Returns early when no music manager was ever registered or its object no longer exists.
        if(MusicManager.GetInstance() == null || MusicManager.GetInstance().gameObject == null)
        {
            Debug.Log("no music manager");
            return;

        }

        if (MusicManager.GetInstance().isPlayingMusic)
        {
            Destroy(MusicManager.GetInstance().gameObject);
            Debug.Log("Music manager destroyed");

        }
    }

    // SOUND
    IEnumerator PlaySound()
    {
        source.PlayOneShot(buttonClick);
        yield return new WaitUntil(()=> source.isPlaying == false);

        SceneManager.LoadScene("Credits");
    }

    public void goNext()
    {
        StartCoroutine(PlaySound());
    }
}
