/*
 * Plays game audio through the AudioSource on this object and through other sources handed in, and
 * exposes itself through a static instance. Start indexes the child sources by GameObject name.
 * PlaySound and PlayOneInstance both check a shared finished flag that a final sound sets.
 * FadeOutSource runs a coroutine that steps a source's volume toward a target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof (AudioSource))]
public class AudioManager : MonoBehaviour 
{

	public static AudioManager instance;
    /// <summary>
    /// Keys are GameObject names, so two children with the same name keep only the later source.
    /// </summary>
    public static Dictionary<string, AudioSource> audioSources = new Dictionary<string, AudioSource>();
    private bool gameFinished = false;

    private bool muteNewSound = false;


	void Awake()
	{
	    instance = this;
	}
	
    private void Start()
    {
        audioSources = new Dictionary<string, AudioSource>();
        AudioSource[] sources = gameObject.GetComponentsInChildren<AudioSource>();
        for (int i = 0; i < sources.Length; i++)
        {
            audioSources[sources[i].gameObject.name] = sources[i];
        }
    }



    public void PlaySound(AudioClip clipToPlay, bool once, bool loop = false, float volume = 1f, bool final = false)
    {
        if (gameFinished)
            return;

        // The volume goes on the shared source before either branch, so one-shots and the looping
        // clip both use it.
        GetComponent<AudioSource>().volume = volume;

        if (once)
        {
            GetComponent<AudioSource>().PlayOneShot(clipToPlay);
        }
        else
        {
            GetComponent<AudioSource>().clip = clipToPlay;
            GetComponent<AudioSource>().loop = loop;
            GetComponent<AudioSource>().Play();
        }
        
        // Once a call passes final as true, every later PlaySound and PlayOneInstance call returns
        // at once.
        if (final)
            gameFinished = true;
    }

    public void PlayOneInstance(AudioClip clip, float volume, AudioSource source)
    {
        if (gameFinished)
            return;

        // A source that is already playing is stopped and restarted with the new clip, so only one
        // instance sounds at a time.
        if (source.isPlaying)
{
    if(muteNewSound)
        return;

    source.Stop();   
}



        source.clip = clip;
        source.volume = volume;
        source.Play();
    }

    public void SetVolume()
    {
        GamePreferences.musicVolume = AudioListener.volume = UIProgressBar.current.value;
        SaveDataWeb.Save();

    }

    public void FadeOutSource(AudioSource source, float targetVolume, float duration)
    {
        StartCoroutine(FadeAudioSource(source, targetVolume, duration));
    }

    private IEnumerator FadeAudioSource(AudioSource source, float targetVolume, float duration)
    {
        while (source.volume != targetVolume)
        {
            // Each frame moves the volume by at most deltaTime/duration, so a fade from 1 to 0
            // with duration 2 drops 0.5 per second and ends after 2 seconds.
            source.volume = Mathf.MoveTowards(source.volume, targetVolume, Time.deltaTime * (1 / duration));
            yield return null;
        }

        if (source.volume == 0)
        {
            source.Stop();
        }
    }

}
