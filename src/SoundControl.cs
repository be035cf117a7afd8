/*
 * Plays clips from audiolist by index through the object's audio component, skipping indices at or
 * past the list length. Other code reaches it through the static instance set in Awake.
 */
using UnityEngine;

public class SoundControl : MonoBehaviour
{

    public static SoundControl instance;
    public AudioClip[] audiolist = new AudioClip[1];

    void Awake()
    {
        instance = this;
    }

    void Start() { }

    public void Play(int index)
    {
        int length = audiolist.Length;

        if (length > index)
        {
            audio.PlayOneShot(audiolist[index]);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
