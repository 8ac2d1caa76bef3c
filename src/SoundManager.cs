/*
 * Loads a fixed set of audio clips from the Resources folder "Sounds/" into a clip map and a
 * default-volume map, both keyed by name, and creates six AudioSources on its own GameObject. Each
 * source has its own fade state (start volume, target volume, start time, length), and Update
 * moves every source's volume along that fade each frame. The SetVolume overloads write that fade
 * state, either at once or as a timed fade. Play picks a source by index, checking the "bgmSound"
 * preference for index 0 and "effectSound" for the rest, while PlayShot fires one-shots on source
 * 4. Any name passed to Play, PlayShot, Stop or SetVolume must be a loaded key, or the dictionary
 * indexer throws KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake and returned by Instance, so the last SoundManager to wake is the one callers
    /// reach.
    /// </summary>
    private static SoundManager m_Instance = null;

    private int 				musicChan;
    private int 				musicChoice;


    #region SoundResourceDictionary

    /// <summary>
    /// Clip per name; a name whose asset failed to load still has an entry, holding null.
    /// </summary>
    private Dictionary <string, AudioClip> m_kResMap;
    /// <summary>
    /// Default volume per name, used by Play, PlayAudioSource and PlayShot, and changed by
    /// SetShotVolume.
    /// </summary>
    private Dictionary <string, float> m_kResVol;

    #endregion

    /// <summary>
    /// Every name goes through Dictionary.Add, so a repeated name here, or a second call on the
    /// same maps, throws ArgumentException; Awake calls this once, right after creating empty maps.
    /// </summary>
    void LoadSoundResource()
    {
        LoadSound("uw_ingame", 1.0f);
        LoadSound("uw_main", 1.0f);
        LoadSound("uw_button", 1.0f);
        LoadSound("uw_damage",1.0f);
        LoadSound("uw_die",1.0f);
        LoadSound("uw_farping_prog",1.0f);
        LoadSound("uw_getitem",1.0f);
        LoadSound("uw_footstep",1.0f);
        LoadSound("uw_snd_coin",1.0f);
        LoadSound("uw_snd_rebirth",1.0f);
        LoadSound("uw_snd_char",1.0f);
        LoadSound("uw_alarm",0.5f);
        LoadSound("uw_snd_heal",1.0f);
        LoadSound("uw_snd_levelup",1.0f);
        LoadSound("uw_snd_change",1.0f);
        LoadSound("uw_snd_logo",1.0f);
        LoadSound("uw_snd_heartbeat",1.0f);
        LoadSound("uw_snd_roomup",1.0f);

        LoadSound("a1",0.5f);
        LoadSound("a2",0.5f);
        LoadSound("a3",0.5f);
        LoadSound("att-sound2-11",1.0f);
        LoadSound("boxopen",1.0f);
        LoadSound("death",1.0f);
        LoadSound("etc-sound0005",1.0f);
        LoadSound("etc-sound0016",1.0f);
        LoadSound("etc-sound0017",1.0f);
        LoadSound("etc-sound0032",1.0f);
        LoadSound("etc-sound0037",1.0f);
        LoadSound("fire",0.5f);
        LoadSound("lose",1.0f);
        LoadSound("win",1.0f);
        LoadSound("openroom",1.0f);
        LoadSound("p1",0.5f);
        LoadSound("slot",1.0f);
        LoadSound("weapon-sound3",1.0f);

        // BGM
        LoadSound("battle",0.6f);
        LoadSound("explore",0.6f);

        // 침공전
        LoadSound("warning", 1.0f);
        LoadSound("alert", 1.0f);
        LoadSound("invasion_start", 1.0f);
        LoadSound("invasion_battle_start", 1.0f);
        LoadSound("invasion_battle", 1.0f);

        LoadSound("invasion_buff_fail", 1.0f); 
        LoadSound("invasion_buff_success", 1.0f); 
        LoadSound("invasion_buff_underworld", 1.0f); 
        LoadSound("invasion_buff_active",1.0f);
    }

    void LoadSound( string strName, float fVolume )
    {
        // Resources.Load returns null when nothing exists at the path, and the cast keeps that
        // null.
        AudioClip clip = Resources.Load("Sounds/" + strName) as AudioClip;
        m_kResMap.Add(strName, clip);
        m_kResVol.Add(strName, fVolume);
    }

    //Audio System
    AudioSource[] sources;
    /// <summary>
    /// These four arrays line up by index with sources and hold each source's fade.
    /// </summary>
    float[] oldVolume;
    float[] newVolume;
    float[] transitionStart;
    float[] transitionTime;

    void Awake( )
    {
        // Keeps the manager and its six sources alive across scene loads.
        DontDestroyOnLoad(this);
        m_Instance = this;

        m_kResMap = new Dictionary<string, AudioClip>();
        m_kResVol = new Dictionary<string, float>();

        musicChan = -1;
        // Starts at a random non-negative int below int.MaxValue.
        musicChoice = (int)(Random.value * 2147483647.0f);

        LoadSoundResource();

        // Index 0 is the one Play checks against "bgmSound" and SetBGMPitch changes; index 4 plays
        // PlayShot's one-shots.
        sources = new AudioSource[6];

        for(int i = 0; i < sources.Length; i++)
        {
            sources[i] = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
        }

        oldVolume = new float[sources.Length];
        newVolume = new float[sources.Length];
        transitionStart = new float[sources.Length];
        transitionTime = new float[sources.Length];

        for(int i = 0; i < sources.Length; i++)
        {
            oldVolume[i] = 1.0f;
            newVolume[i] = 1.0f;
            transitionStart[i] = 0.0f;
            // A tiny non-zero length keeps Update's division finite; with start time 0 the ratio
            // clamps to 1 at once, so volume equals newVolume.
            transitionTime[i] = 0.00001f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        for(int i = 0; i < sources.Length; i++)
        {
            // Fade progress is elapsed time over length, capped at 1. Example: old 1, new 0, start
            // 10, length 2; at time 11 the volume is 0.5, and from time 12 on it is 0.
            sources[i].volume = Mathf.Lerp(oldVolume[i], newVolume[i], Mathf.Min( 1.0f, (Time.time - transitionStart[i]) / transitionTime[i] ));

            // A source stops only once both its target and its actual volume reach zero, so a fade
            // to 0 plays out before the stop.
            if(newVolume[i] <= 0.0f && sources[i].volume <= 0.0f)
            {
                if(sources[i].isPlaying)
                {
                    sources[i].Stop();
                }
            }
        }	
    }

    public void DestroyObject( )
    {
        // Also destroys the six AudioSources; Unity then treats m_Instance as null, so the next
        // Instance access builds a new manager.
        DestroyImmediate( gameObject );
    }

    public static SoundManager Instance
    {
        get
        {
            if( m_Instance == null )
            {
            // AddComponent runs Awake at once, which loads the clips and sets m_Instance.
            m_Instance = new GameObject( "SoundManager" ).AddComponent<SoundManager>( );
            }
            return m_Instance;
        }
    }

    //INTERNAL FUNCTIONS
    public void SetVolume(int i, float newVol)
    {
        // Setting old and new to the same value freezes Update's lerp at this volume.
        oldVolume[i] = newVol;
        newVolume[i] = newVol;
        sources[i].volume = newVol;
    }

    public void SetVolume(int i, float newVol, float time)
    {
        // Starts the fade from the current actual volume, so a fade that gets cut off goes on from
        // where it is.
        oldVolume[i] = sources[i].volume;
        newVolume[i] = newVol;
        transitionStart[i] = Time.time;
        transitionTime[i] = time;
    }

    public void SetVolume(AudioClip c, float newVol)
    {
        // Affects every source whose clip is c, whatever its index.
        for(int i = 0; i < sources.Length; i++)
        {
            AudioSource source = sources[i];
            if(source.clip == c)
            {
                oldVolume[i] = newVol;
                newVolume[i] = newVol;
                    source.volume = newVol;
            }
        }
    }

    public void SetVolume(AudioClip c, float newVol, float time)
    {
        for(int i = 0; i < sources.Length; i++)
        {
            AudioSource source = sources[i];
            if(source.clip == c)
            {
                oldVolume[i] = source.volume;
                newVolume[i] = newVol;
                transitionStart[i] = Time.time;
                transitionTime[i] = time;
            }
        }
    }

    public void PlayClip( AudioClip c, int sourcesIndex, bool loop, float fVol )
    {

    }
    //EXTERNAL FUNCTIONS

    public void Play(string strName, int sourcesIndex, bool isLoop)
    {
        // Returns at once if this clip is playing on any source, at any index, so a running track
        // is never restarted.
        foreach( AudioSource source in sources )
        {
            if ( source.clip == m_kResMap[strName] && source.isPlaying )
            {
                return;
            }
        }

        // Both preferences default to 1 (on) when unset.
        if( sourcesIndex == 0 )
        {
            if( PlayerPrefs.GetInt("bgmSound", 1) != 1 )
            {
                return;
            }
        }
        else
        {
            if( PlayerPrefs.GetInt("effectSound", 1) != 1 )
            {
                return;
            }
        }

        sources[sourcesIndex].clip = m_kResMap[strName];
        sources[sourcesIndex].loop = isLoop;
        sources[sourcesIndex].Play();

        // Applies the table volume at once and cancels any fade running on this source.
        SetVolume(sourcesIndex, m_kResVol[strName]);
    }

    public void PlayAudioSource( AudioSource s, string name, bool isLoop )
    {
        if ( PlayerPrefs.GetInt("effectSound", 1) == 1 )
        {
            if ( s.clip == m_kResMap[name] && s.isPlaying  )
            {
                return;
            }

            s.clip = m_kResMap[name];
            s.loop = isLoop;
            s.Play();
            // Sets the volume only on the manager's own sources that hold this clip; the volume of
            // s itself is left unchanged here.
            SetVolume( m_kResMap[name], m_kResVol[name] );
        }
    }

    public void StopAudioSource( AudioSource s )
    {
        if ( s.isPlaying )
            s.Stop();
    }

    public void SetBGMPitch( float fValue )
    {
        sources[0].pitch = fValue;
    }

    public void PlayShot(string strName)
    {
        if(PlayerPrefs.GetInt("effectSound", 1) == 1)
        {
            // The table volume is passed as PlayOneShot's volume scale; the source's clip stays
            // the same, so Play's playing-check and Stop don't see these shots.
            sources[4].PlayOneShot(m_kResMap[strName], m_kResVol[strName]);
        }
    }

    public void SetShotVolume(string strName, float fVol)
    {
        // Affects later plays only. The indexer setter adds the key if it's missing.
        m_kResVol[ strName ] = fVol;
    }

    public void Stop(string strName)
    {
        foreach( AudioSource source in sources )
        {
            // Stops every source playing this clip, not only the first one found.
            if( source.clip == m_kResMap[strName] && source.isPlaying )
            {
                source.Stop();
            }
        }
    }

    public void SetVolume(string strName, float vol)
    {
        // Sets the volume at once on every source that holds the clip.
        SetVolume(m_kResMap[strName], vol);
    }

    public AudioClip GetAudioClip(string name)
    {
        // Unlike the other members, returns null for an unknown name instead of throwing.
        if( m_kResMap.ContainsKey(name) )
        {
            return m_kResMap[name];
        }

        return null;
    }

}
