/*
 * Plays and mixes the game's audio through five AudioSources that Init adds to this GameObject:
 * one-shot effects, guest one-shot effects, a looping effect, main music and a second music
 * channel. Clips are loaded from Resources into a dictionary keyed by SoundClip enum names, and
 * the enum and string overloads of each Play method pass their clip to the clip overload. The
 * final music volume is a user volume times a per-channel system volume. Fades, lerps and channel
 * switches drive the system volumes, while the user volumes are saved in PlayerPrefs. Coroutines
 * run a shuffled main or event playlist and count down a tick-tock timer, and a small state
 * machine picks note clips.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
using System.Collections;


/// <summary>
/// Links an enum name (id) to the Resources path the clip was loaded from and to the loaded clip.
/// </summary>
[System.Serializable]
public class SoundData {
    public string id;
    public string file;
    public AudioClip clip;
}

public sealed class SoundManager : UnitySingleton<SoundManager> {
    #region Data
    /// <summary>
    /// Keyed by SoundClip enum name; the first entry added for an id wins.
    /// </summary>
    private Dictionary<string, SoundData> soundDataPool = new Dictionary<string, SoundData>();
    #endregion

    #region AudioSource
    /// <summary>
    /// Range only limits editing in the Inspector. The public setters clamp the user values, while
    /// the system volumes are assigned unclamped.
    /// </summary>
    [Range(0, 1)]
    [SerializeField]
    private float volumeAudio = 1.0f;
    [Range(0, 1)]
    [SerializeField]
    private float userVolumeETF = 1.0f;
    [Range(0, 1)]
    [SerializeField]
    private float userGuestVolumeETF = 1.0f;
    [Range(0, 1)]
    [SerializeField]
    private float userVolumeBGM = 1.0f;
    [Range(0, 1)]
    [SerializeField]
    private float sysVolumeBGM = 1.0f;
    [Range(0, 1)]
    [SerializeField]
    private float sysVolumeETCBGM = 1.0f;
    /// <summary>
    /// All five sources are null until Init runs, so the volume setters and Play methods must not
    /// be called before it.
    /// </summary>
    private AudioSource audioSourceEFT = null;
    private AudioSource audioSourceEFTLoop = null;
    private AudioSource audioSourceEFTGuest = null;
    private AudioSource audioSourceBGM = null;
    private AudioSource audioSourceETCBGM = null;
    #endregion

    #region Properties
    public AudioSource BgmAudioSource {
        get {
            return audioSourceBGM;
        }
    }

    /// <summary>
    /// Sets Unity's global listener volume, which scales every source, not only the ones managed
    /// here.
    /// </summary>
    public float VolumeAudio {
        get {
            return volumeAudio;
        }
        set {
            volumeAudio = Mathf.Clamp(value, 0, 1);
            AudioListener.volume = volumeAudio;
        }
    }

    /// <summary>
    /// One value drives both the one-shot effect source and the looping effect source.
    /// </summary>
    public float UserVolumeETF {
        get {
            return userVolumeETF;
        }
        set {
            userVolumeETF = Mathf.Clamp(value, 0, 1);
            audioSourceEFT.volume = userVolumeETF;
            audioSourceEFTLoop.volume = userVolumeETF;
        }
    }

    public float UserGuestVolumeETF {
        get {
            return userGuestVolumeETF;
        }
        set {
            userGuestVolumeETF = Mathf.Clamp(value, 0, 1);
            audioSourceEFTGuest.volume = userGuestVolumeETF;
        }
    }    

    /// <summary>
    /// Applies the new value to the main music source through GetFinalVolumeBGM.
    /// </summary>
    public float UserVolumeBGM {
        get {
            return userVolumeBGM;
        }
        set {
            userVolumeBGM = Mathf.Clamp(value, 0, 1);
            audioSourceBGM.volume = GetFinalVolumeBGM();
        }
    }

    /// <summary>
    /// Private setter used by the tweens and playback methods. It stores the value as given,
    /// without clamping, and reapplies the product to the source on every assignment, which lets
    /// DOTween fade the music frame by frame.
    /// </summary>
    public float SysVolumeBGM {
        get {
            return sysVolumeBGM;
        }
        private set {
            sysVolumeBGM = value;
            audioSourceBGM.volume = GetFinalVolumeBGM();
        }
    }

    public float SysVolumeETCBGM {
        get {
            return sysVolumeETCBGM;
        }
        private set {
            sysVolumeETCBGM = value;
            audioSourceETCBGM.volume = GetFinalVolumeETCBGM();
        }
    }

    /// <summary>
    /// The final volume is a product, so user 0.5 and system 0.8 give 0.4. The second channel uses
    /// the same user volume with its own system volume.
    /// </summary>
    public float GetFinalVolumeBGM() {
        return UserVolumeBGM * SysVolumeBGM;
    }
    public float GetFinalVolumeETCBGM() {
        return UserVolumeBGM * SysVolumeETCBGM;
    }

    #endregion

    /// <summary>
    /// Adds a listener only when none exists on this GameObject. It then creates the sources with
    /// playOnAwake off, so nothing starts before a Play call, and fills the clip dictionary.
    /// </summary>
    protected override void Init() {
        if(this.gameObject.GetComponent<AudioListener>() == null) {
            this.gameObject.AddComponent<AudioListener>();
        }
        audioSourceEFT = this.gameObject.AddComponent<AudioSource>();
        audioSourceBGM = this.gameObject.AddComponent<AudioSource>();
        audioSourceEFTLoop = this.gameObject.AddComponent<AudioSource>();
        audioSourceETCBGM = this.gameObject.AddComponent<AudioSource>();
        audioSourceEFTGuest = this.gameObject.AddComponent<AudioSource>();
        audioSourceEFT.playOnAwake = false;
        audioSourceBGM.playOnAwake = false;
        audioSourceEFTLoop.playOnAwake = false;
        audioSourceETCBGM.playOnAwake = false;
        audioSourceEFTGuest.playOnAwake = false;

        LoadSoundData();
    }

    /// <summary>
    /// Missing keys default to 1.0. The values pass through the setters, so they are clamped and
    /// applied to the sources, which requires Init to have run.
    /// </summary>
    public void VolumeLoad() {
        VolumeAudio = PlayerPrefs.GetFloat("VolumeAudio", 1.0f);
        UserVolumeETF = PlayerPrefs.GetFloat("UserVolumeETF", 1.0f);
        UserVolumeBGM = PlayerPrefs.GetFloat("UserVolumeBGM", 1.0f);
        UserGuestVolumeETF = PlayerPrefs.GetFloat("UserGuestVolumeETF", 1.0f);
    }

    /// <summary>
    /// Writes the current values under the same keys VolumeLoad reads.
    /// </summary>
    public void VolumeSave() {
        PlayerPrefs.SetFloat("VolumeAudio", VolumeAudio);
        PlayerPrefs.SetFloat("UserVolumeETF", UserVolumeETF);
        PlayerPrefs.SetFloat("UserVolumeBGM", UserVolumeBGM);
        PlayerPrefs.SetFloat("UserGuestVolumeETF", UserGuestVolumeETF);
    }

    /// <summary>
    /// A clip is registered only when its upper-cased name equals a SoundClip enum name exactly: a
    /// clip named "button_click" becomes the id BUTTON_CLICK, and clips with no matching name are
    /// ignored. BGM is scanned before EFT, so on a name clash the BGM clip keeps the id.
    /// </summary>
    private void LoadSoundData() {
        string[] soundNames = System.Enum.GetNames(typeof(SoundClip));

        // sound bgm
        AudioClip[] Clips = Resources.LoadAll<AudioClip>("Sound/BGM");
        if(Clips != null) {
            for(int i = 0; i < Clips.Length; ++i) {
                for(int j = 0; j < soundNames.Length; ++j) {
                    string name = Clips[i].name;
                    if(name.ToUpper().Equals(soundNames[j])) {
                        SoundData data = new SoundData();
                        data.id = soundNames[j];
                        data.file = string.Format("Sound/BGM/{0}", name);
                        data.clip = Clips[i];
                        AddSoundData(data);
                        break;
                    }
                }
            }
        }
        
        // sound effect
        Clips = Resources.LoadAll<AudioClip>("Sound/EFT");
        if(Clips != null) {
            for(int i = 0; i < Clips.Length; ++i) {
                for(int j = 0; j < soundNames.Length; ++j) {
                    string name = Clips[i].name;
                    if(name.ToUpper().Equals(soundNames[j])) {
                        SoundData data = new SoundData();
                        data.id = soundNames[j];
                        data.file = string.Format("Sound/EFT/{0}", name);
                        data.clip = Clips[i];
                        AddSoundData(data);
                        break;
                    }
                }
            }
        }        
    }

    /// <summary>
    /// Returns false for null data or for an id already present. An existing entry is never
    /// replaced, so a clip can only be swapped by calling RemoveSoundData first.
    /// </summary>
    public bool AddSoundData(SoundData data) {
        if(data == null) {
            return false;
        }
        if(soundDataPool.ContainsKey(data.id) == true) {
            return false;
        }
        soundDataPool.Add(data.id, data);
        return true;
    }

    public void RemoveSoundData(string id) {
        soundDataPool.Remove(id);
    }

    public void ClearData() {
        soundDataPool.Clear();
    }  

    public SoundData GetSoundData(string _id) {
        if(soundDataPool.ContainsKey(_id) == true) {        
            return soundDataPool[_id];
        }
        return null;
    }

    /// <summary>
    /// The enum overloads rely on ToString returning the same enum name used as the dictionary key.
    /// </summary>
    public AudioSource PlayGuestEffect(SoundClip clip, float volume = 1.0f) {
        return PlayGuestEffect(clip.ToString(), volume);
    }

    /// <summary>
    /// Returns null when the id is unknown. The clip overload returns the source even for a null
    /// clip, so a null return here means only that the id is missing.
    /// </summary>
    public AudioSource PlayGuestEffect(string _id, float volume = 1.0f) {
        SoundData data = GetSoundData(_id);
        if(data != null) {
            return PlayGuestEffect(data.clip, volume);
        }
        return null;
    }

    /// <summary>
    /// PlayOneShot lets clips overlap on the same source; volume scales this shot relative to the
    /// source's own volume.
    /// </summary>
    public AudioSource PlayGuestEffect(AudioClip clip, float volume = 1.0f) {
        if(clip != null) {
            audioSourceEFTGuest.PlayOneShot(clip, volume);
        }
        return audioSourceEFTGuest;
    }

    public AudioSource PlayEFT(SoundClip clip, float volume = 1.0f) {
        return PlayEFT(clip.ToString(), volume);    
    }

    public AudioSource PlayEFT(string _id, float volume = 1.0f) {
        SoundData data = GetSoundData(_id);
        if(data != null) {
            return PlayEFT(data.clip, volume);
        }
        return null;
    }

    public AudioSource PlayEFT(AudioClip clip, float volume = 1.0f) {
        if(clip != null) {
            audioSourceEFT.PlayOneShot(clip, volume);
        }
        return audioSourceEFT;
    }    

    public AudioSource PlayEFTLoop(string _id, float delay = 0f) {
        SoundData data = GetSoundData(_id);
        if(data != null) {
            return PlayEFTLoop(data.clip, delay);
        }
        return null;        
    }

    /// <summary>
    /// Replaces whatever clip the looping source had, so only one looping effect plays at a time;
    /// delay is in seconds.
    /// </summary>
    public AudioSource PlayEFTLoop(AudioClip clip, float delay = 0f) {
        audioSourceEFTLoop.clip = clip;
        audioSourceEFTLoop.loop = true;
        audioSourceEFTLoop.PlayDelayed(delay);
        return audioSourceEFTLoop;
    }
    
    public AudioSource PlayBGM(SoundClip clip, bool loop, float volume = 1f, float delay = 0f, bool isSame = false) {
        return PlayBGM((clip.ToString()), loop, volume, delay, isSame);
    }
    
    public AudioSource PlayBGM(string _id, bool loop, float volume = 1f, float delay = 0f, bool isSame = false) {
        SoundData data = GetSoundData(_id);
        if(data != null) {
            return PlayBGM(data.clip, loop, volume, delay, isSame);
        }
        return null;
    }

    /// <summary>
    /// Restarts only when the clip differs from the current one or isSame forces it; with the
    /// current clip and isSame false, playback is left untouched and the source is returned. A
    /// restart resets the position to the first sample and sets the main system volume to volume.
    /// It also mutes the second channel by zeroing its system volume, without stopping it.
    /// </summary>
    public AudioSource PlayBGM(AudioClip clip, bool loop, float volume = 1f, float delay = 0f, bool isSame = false) {
        if(isSame || audioSourceBGM.clip != clip) {
            SysVolumeBGM = volume;
            SysVolumeETCBGM = 0;
            audioSourceBGM.clip = clip;
            audioSourceBGM.loop = loop;
            audioSourceBGM.timeSamples = 0;
            audioSourceBGM.PlayDelayed(delay);
        }
        return audioSourceBGM;
    }

    /// <summary>
    /// Works like PlayBGM, but for the second channel: when the clip differs, the main music is
    /// muted through its system volume but keeps playing, and this channel takes volume. There is
    /// no position reset here.
    /// </summary>
    public AudioSource PlayETCBGM(AudioClip clip, bool loop, float volume = 1f, float delay = 0f) {
        if(audioSourceETCBGM.clip != clip) {
            SysVolumeBGM = 0;
            SysVolumeETCBGM = volume;
            audioSourceETCBGM.clip = clip;
            audioSourceETCBGM.loop = loop;
            audioSourceETCBGM.PlayDelayed(delay);
        }
        return audioSourceETCBGM;
    }   

    /// <summary>
    /// Splits duration into a fade-out half and a fade-in half, so 1 second gives 0.5 s each. If
    /// nothing is playing, the new clip starts at system volume 0 and only fades in. Otherwise the
    /// current music fades to 0 first, and the new clip starts in the tween's completion callback.
    /// Returns at once when the clip is already assigned.
    /// </summary>
    public void PlayBGMFadeSwitch(AudioClip clip, bool loop = true, float duration = 1f) {
        if(audioSourceBGM.clip == clip) {
            return;
        }
      
        float fade_time = duration * 0.5f;
        if(audioSourceBGM.isPlaying == false) {
            PlayBGM(clip, loop, 0, 0);
            DOTween.To(() => { return SysVolumeBGM; }, x => SysVolumeBGM = x, 1.0f, fade_time);
        }
        else {
            DOTween.To(() => { return SysVolumeBGM; }, x => SysVolumeBGM = x, 0f, fade_time).OnComplete(
            () => {
                PlayBGM(clip, loop, 0, 0);
                DOTween.To(() => { return SysVolumeBGM; }, x => SysVolumeBGM = x, 1.0f, fade_time);
            });
        }
    }

    /// <summary>
    /// Fades the main music's system volume to 0 over half of duration, then starts the clip on the
    /// second channel directly and fades its system volume to 1. Unlike PlayETCBGM, there is no
    /// check for the clip already being assigned.
    /// </summary>
    public void PlayETCBgmFadeSwitch(AudioClip clip, bool loop = true, float duration = 1f) {
        float fade_time = duration * 0.5f;
        DOTween.To(() => { return SysVolumeBGM; }, x => SysVolumeBGM = x, 0f, fade_time).OnComplete(
        () => {
            audioSourceETCBGM.clip = clip;
            audioSourceETCBGM.loop = loop;
            audioSourceETCBGM.PlayDelayed(0);
            DOTween.To(() => { return SysVolumeETCBGM; }, x => SysVolumeETCBGM = x, 1.0f, fade_time);

        });
    }

    /// <summary>
    /// Undoes PlayETCBgmFadeSwitch with fixed 0.5 s steps: the second channel fades out and stops,
    /// then the main music fades back to system volume 1.
    /// </summary>
    public void StopEtcBgm() {
        DOTween.To(() => { return SysVolumeETCBGM; }, x => SysVolumeETCBGM = x, 0f, 0.5f)
               .OnComplete(
                    () => {
                        if(audioSourceETCBGM.isPlaying == true) {
                            audioSourceETCBGM.Stop();
                        }
                        DOTween.To(() => { return SysVolumeBGM; }, x => SysVolumeBGM = x, 1.0f, 0.5f);
                    });
    }

    /// <summary>
    /// Stops both one-shot sources; the looping effect has its own StopEFTLoop.
    /// </summary>
    public void StopEFT() {
        audioSourceEFT.Stop();
        audioSourceEFTGuest.Stop();
    }

    public void StopEFTLoop() {
        audioSourceEFTLoop.Stop();
    }   

    public void StopBGM() {
        audioSourceBGM.Stop();
    }
    
    public void PauseEFT() {
        audioSourceEFT.Pause();
        audioSourceEFTGuest.Pause();
    }    

    public void UnPauseETF() {
        audioSourceEFT.UnPause();
        audioSourceEFTGuest.UnPause();
    }     

    public void PauseEFTLoop() {
        audioSourceEFTLoop.Pause();
    }    

    public void UnPauseETFLoop() {
        audioSourceEFTLoop.UnPause();
    }     

    public void PauseBGM() {
        audioSourceBGM.Pause();
    }

    public void UnPauseBGM() {
        audioSourceBGM.UnPause();
    }    

    #region MaingBgm
    private IEnumerator _playMainBgm = null;
    private IEnumerator _playEventBgm = null;

    /// <summary>
    /// _playMainBgm holds whichever playlist coroutine is running. In the normal theme, an empty
    /// bgmList stops everything; if a playlist is running and its current track is still in the
    /// list, it keeps playing; otherwise a new shuffled playlist starts. Any other theme always
    /// restarts with the event playlist.
    /// </summary>
    public void MainBgmStart() {
        if(AppManager.Instance.ThemeID == (int)THEME_ID.NORMAL) {
            if(AppManager.Instance.UserOption.bgmList.Count == 0) {
                if(_playMainBgm != null)  {            
                    StopCoroutine(_playMainBgm);
                    _playMainBgm = null;
                }

                audioSourceBGM.Stop();
                return;
            }
            
            if(_playMainBgm != null) {
                if(AppManager.Instance.UserOption.bgmList.Contains(_currentBgm)) {
                    return;
                }
                StopCoroutine(_playMainBgm);
            }
            _playMainBgm = PlayMainBgm();
        }
        else {
            if(_playMainBgm != null) {
                audioSourceBGM.Stop();
                StopCoroutine(_playMainBgm);
            }
            _playMainBgm = PlayEventBgm();
        }
        StartCoroutine(_playMainBgm);        
    }

    /// <summary>
    /// In the main playlist this holds a 1-based value from bgmList, which maps to enum value
    /// _currentBgm - 1, so list entry 1 plays SoundClip value 0. The event playlist stores the raw
    /// enum value.
    /// </summary>
    int _currentBgm = 0;
    /// <summary>
    /// Re-reads bgmList after each track, so option changes apply from the next pick. It ends and
    /// clears its handle when the list becomes empty.
    /// </summary>
    private IEnumerator PlayMainBgm() {
        List<int> bgmList = AppManager.Instance.UserOption.bgmList;
        if(bgmList.Count > 0) {
            int index = UnityEngine.Random.Range(0, bgmList.Count);
            _currentBgm = bgmList[index];
            
            int preMainBgm = _currentBgm;
            float length = 0f;
            while(true) {
                audioSourceBGM.clip = GetSoundData(((SoundClip)(_currentBgm-1)).ToString()).clip;
                length = audioSourceBGM.clip.length;
                audioSourceBGM.loop = false;
                audioSourceBGM.Play();
                float fs = 0;
                // A track counts as finished only when it is not playing and its time is back at
                // 0. A paused source keeps its time, so pausing does not advance the playlist.
                while(audioSourceBGM.isPlaying || audioSourceBGM.time != 0f) {
                    yield return null;
                }

                bgmList = AppManager.Instance.UserOption.bgmList;
                if(bgmList.Count > 0) {
                    index = UnityEngine.Random.Range(0, bgmList.Count);
                    _currentBgm = bgmList[index];
                    // Re-rolls until the pick differs from the previous track, but only when the
                    // list has more than one entry, so a one-entry list repeats its track.
                    while(preMainBgm == _currentBgm && bgmList.Count > 1) {
                        index = UnityEngine.Random.Range(0, bgmList.Count);
                        _currentBgm = bgmList[index];
                    }     
                    preMainBgm = _currentBgm;
                    yield return null;
                }
                else {
                    break;
                }
            }  
        }   

        audioSourceBGM.Stop();
        _playMainBgm = null;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound. The Halloween theme therefore picks
    /// from BGM_EVENT1 up to the value before BGM_EVENT2, and other themes from BGM_EVENT2 up to
    /// the value before BGM_EVT3. The loop has no exit of its own and ends only through
    /// StopCoroutine.
    /// </summary>
    private IEnumerator PlayEventBgm() {
        int start_id = 0, end_id = 0;
        if(AppManager.Instance.ThemeID == (int)THEME_ID.HALLOWEEN) {
            start_id = (int)SoundClip.BGM_EVENT1;
            end_id = (int)SoundClip.BGM_EVENT2;
        }
        else {
            start_id = (int)SoundClip.BGM_EVENT2;
            end_id = (int)SoundClip.BGM_EVT3;
        }
        _currentBgm = UnityEngine.Random.Range(start_id, end_id);
        
        int preMainBgm = _currentBgm;
        while(true) {
            audioSourceBGM.clip = GetSoundData(((SoundClip)_currentBgm).ToString()).clip;
            audioSourceBGM.loop = false;
            audioSourceBGM.Play();
            while(audioSourceBGM.isPlaying || audioSourceBGM.time != 0f) {
                yield return null;
            }

            _currentBgm = UnityEngine.Random.Range(start_id, end_id);
            while(preMainBgm == _currentBgm) {
                _currentBgm = UnityEngine.Random.Range(start_id, end_id);
            }     
            preMainBgm = _currentBgm;
            yield return null;
        }      
    }
    
    /// <summary>
    /// Stops the music only when a playlist coroutine handle exists; music started directly through
    /// PlayBGM is left playing.
    /// </summary>
    public void StopMainBgm() {
        if(_playMainBgm != null)  {
            StopCoroutine(_playMainBgm);
            _playMainBgm = null;
            audioSourceBGM.Stop();
        }
    }
    #endregion    

    /// <summary>
    /// The caller must run the returned coroutine. If the source is null or not playing at the
    /// start, onPlayEnd runs on the first step. Otherwise the coroutine waits until playback stops
    /// with time reset to 0, so a pause does not trigger it.
    /// </summary>
    public IEnumerator OnPlayEndEvent(AudioSource audioSource, Action onPlayEnd) {
        if(audioSource != null && audioSource.isPlaying == true) {
            while(true) {
                if(audioSource.isPlaying == false) {
                    if(audioSource.time == 0) {
                        break;
                    }
                }
                yield return null;
            }
        }

        if(onPlayEnd != null) {
            onPlayEnd();
        }
    }

    public void PlayButtonClick() {
        PlayEFT(SoundClip.BUTTON_CLICK, 1.0f);
    }
    #region noteing
    float _noteTime = 0;
    int _noteIndex = 0;
    public void InitNoteClip() {
        _noteTime = 0;
    }

    /// <summary>
    /// Calls at most 2 seconds apart climb one enum value per call from NOTE_1, giving NOTE_1,
    /// NOTE_2, NOTE_3 and so on; after NOTE_8 is returned, the next call gives NOTE_1 again. A gap
    /// over 2 seconds, or a prior InitNoteClip, restarts at NOTE_1. The sequence steps by enum
    /// value, so it depends on NOTE_1 to NOTE_8 being consecutive.
    /// </summary>
    public SoundClip GetNoteClip() {
        SoundClip clip = SoundClip.NOTE_1;
        if(_noteTime == 0) {
            _noteTime = Time.time;
            clip = SoundClip.NOTE_1;
            _noteIndex = (int)SoundClip.NOTE_2;
        }
        else {
            if((Time.time - _noteTime) <= 2f) {
                clip = (SoundClip)_noteIndex;
                _noteIndex++;
                if(clip == SoundClip.NOTE_8) {
                    _noteIndex = (int)SoundClip.NOTE_1;
                }
                _noteTime = Time.time;
            }
            else {
                _noteTime = Time.time;
                clip = SoundClip.NOTE_1;
                _noteIndex = (int)SoundClip.NOTE_2;
            }
        }

        return clip;
    }
    #endregion

    #region BGM VolumeControle
    float _tickTockDelay = 0f;
    IEnumerator _tickTockProc = null;
    /// <summary>
    /// Starts the countdown coroutine once; calls made while it runs only reset the remaining time
    /// to 10 seconds instead of starting a second coroutine.
    /// </summary>
    public void TickTockPlay() {
        if(_tickTockProc == null) {
            _tickTockDelay = 10f;
            _tickTockProc = TickTockProc();
            StartCoroutine(_tickTockProc);
        }
        else {
            _tickTockDelay = 10f;
        }
    }

    /// <summary>
    /// Time counts down only on frames where CardManager._canCardClick is true. The loop continues
    /// while the value is zero or more, so it ends on the first allowed frame that takes it below
    /// zero. It then clears the handle so TickTockPlay can start a new coroutine.
    /// </summary>
    private IEnumerator TickTockProc() {
        while(_tickTockDelay >= 0f) {
            if(CardManager._canCardClick == true) {            
                _tickTockDelay -= Time.deltaTime;
            }
            yield return null;
        }        
    
        _tickTockDelay = 0f;
        _tickTockProc = null;
    }

    /// <summary>
    /// Setting 0 does not end the coroutine at once; it still needs one frame with card clicks
    /// allowed for the value to drop below zero.
    /// </summary>
    public void TickTockStop() {
        _tickTockDelay = 0f;
    }

    IEnumerator _lerpBgmVolumeProc = null;
    /// <summary>
    /// Stops any running lerp first, so only one lerp drives the system volume at a time.
    /// </summary>
    public void LerpBgmVolume(float descVolume, float duration = 0.5f) {
        if(_lerpBgmVolumeProc != null) {
            StopCoroutine(_lerpBgmVolumeProc);
        }
        _lerpBgmVolumeProc = LerpBgmVolumeProc(descVolume, duration);
        StartCoroutine(_lerpBgmVolumeProc);
    }
    
    /// <summary>
    /// Uses unscaled time, so it still runs when Time.timeScale is 0. speed is 1/duration, so fs
    /// reaches 1 after about duration seconds; 0.5 gives speed 2. The last Lerp step is taken with
    /// fs below 1, so the final assignment is what lands exactly on descVolume.
    /// </summary>
    private IEnumerator LerpBgmVolumeProc(float descVolume, float duration) {
        float fs = 0;
        float speed = 1f / duration;
        float start = SysVolumeBGM;
        while(fs < (1f)) {
            SysVolumeBGM = Mathf.Lerp(start, descVolume, fs);
            fs += Time.unscaledDeltaTime * speed;
            yield return null;
        }
        SysVolumeBGM = descVolume;
        _lerpBgmVolumeProc = null;
    }        

    #endregion    
}
