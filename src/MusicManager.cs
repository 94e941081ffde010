/*
 * Keeps one music object alive across scene loads: the first instance registers itself statically,
 * a later duplicate destroys its own game object, and GetInstance returns the registered one.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    private static MusicManager musicManagerInstance;
    private AudioSource source;
    private AudioClip audioClip;
    public bool isPlayingMusic;

    void Awake()
    {
        source = GetComponent<AudioSource>();
        if (musicManagerInstance != null && musicManagerInstance != this)
        {
            Destroy(this.gameObject);
            
        }
        
        else
        {
            musicManagerInstance = this;
            
        }

        DontDestroyOnLoad(this);
        isPlayingMusic = true;
    }

    public static MusicManager GetInstance()
    {
        return musicManagerInstance;
    }
}
