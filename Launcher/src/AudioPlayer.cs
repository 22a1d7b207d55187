/*
 * Loads groups of audio clips from Resources into child objects of the scene's "AudioPlayer"
 * object, then plays, stops or queries them by group and clip name. Load makes one GameObject per
 * group, named after it, with one AudioSource per clip. The other methods find a source by looking
 * up that child and matching the clip name. Volume is applied when a sound starts: fEffectVolume
 * for effects and fBGMVolume for the "BGM" group. The last BGM source is kept so its volume can be
 * changed while it plays.
 */
using System.Text;
using UnityEngine;

public class AudioPlayer : SingletonA<AudioPlayer>
{
    GameObject m_goAudioPlayer = null;
    StringBuilder m_strBuilder = null;

    internal float fEffectVolume = 0.0f;
    internal float fBGMVolume = 0.0f;
    AudioSource audioSourceBGM = null;
    AudioPlayer()
    {
        m_goAudioPlayer = GameObject.Find("AudioPlayer");
        m_strBuilder = new StringBuilder();
    }
    public void Release()
    {
        m_strBuilder = null;
    }

    public void Load(string groupName)
    {
        // Builds the path "Audio/<groupName>" and loads every asset under it. An empty folder
        // creates nothing. Loading the same group twice adds a second child with the same name,
        // and lookups use whichever one Transform.Find returns first.
        m_strBuilder.Length = 0;
        m_strBuilder.Append("Audio/");
        m_strBuilder.Append(groupName);

        Object[] audioClips = Resources.LoadAll(m_strBuilder.ToString());

        if (audioClips.Length == 0)
            return;

        GameObject gobject = new GameObject();

        gobject.name = groupName;

        for (int i = 0; i < audioClips.Length; i++)
        {
            AudioSource audioSource = gobject.AddComponent<AudioSource>();
            {
                audioSource.playOnAwake = false;
                audioSource.clip = audioClips[i] as AudioClip;
            }
        }

        MHGameObjectManager.AddChild(m_goAudioPlayer, gobject);
    }

    public AudioSource FindAudioSource(string groupName, string soundName)
    {
        // Returns the first source in the group whose clip name equals soundName, or null when the
        // group or the clip is missing.
        Transform trans = m_goAudioPlayer.transform.Find(groupName);
        if (null != trans)
        {
            AudioSource[] audioSources = trans.gameObject.GetComponents<AudioSource>();
            foreach (AudioSource audioSouce in audioSources)
            {
                if (audioSouce.clip.name == soundName)
                    return audioSouce;
            }
        }
        return null;
    }

    public void Play(AudioSource audioSource, bool loop)
    {
        audioSource.loop = loop;
        audioSource.Play();
    }

    public void Play(string groupName, string soundName, bool loop = false)
    {
        AudioSource audioSource = FindAudioSource(groupName, soundName);
        if (null == audioSource)
            return;

        if(!groupName.Equals("BGM"))
        {
            // The effect volume is only read here, so changing fEffectVolume affects a sound on
            // its next Play, not while it is already playing.
            audioSource.volume = fEffectVolume;
        }
        else
        {
            if( audioSourceBGM != null)
            {
                audioSourceBGM = null;
            }
            // Only the most recently played BGM source is kept, so SetBGMVolume cannot reach an
            // earlier BGM source that is still playing.
            audioSourceBGM = audioSource;
            audioSourceBGM.volume = fBGMVolume;
        }
        
        Play(audioSource, loop);
    }
    

    public void Stop(AudioSource audioSource)
    {
        audioSource.Stop();
    }

    public void Stop(string groupName, string soundName)
    {
        AudioSource audioSource = FindAudioSource(groupName, soundName);
        if (null == audioSource)
            return;
        Stop(audioSource);
    }

    public bool IsPlaying(string groupName, string soundName)
    {
        AudioSource audioSource = FindAudioSource(groupName, soundName);
        if (null == audioSource)
            return false;

        return audioSource.isPlaying;
    }
    
    // BGM 볼륨 조절.
    public void SetBGMVolume(float vol)
    {
        // Stores the level for later BGM plays and applies it right away to the BGM source last
        // started through Play, if there is one.
        fBGMVolume = vol;
        if (audioSourceBGM != null)
        {
            audioSourceBGM.volume = vol;
        }
    }
}
