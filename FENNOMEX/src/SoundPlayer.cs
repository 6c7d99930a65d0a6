/*
 * Plays sound effects and music through XNA, caps tracked effect instances at 200, records when
 * each effect and each name category last played, and goes silent once audio hardware is reported
 * missing. Every play path checks AudioAvailable and the saved MusicOn setting, then adds the new
 * instance to activeInstances and plays it. CleanupFinishedInstances must run regularly to dispose
 * stopped instances; otherwise the list fills and further effects are silently skipped. The
 * cooldown checks compare MainGame.TotalSeconds with times stored by PlaySfxTracked, so only
 * effects played through it or its wrappers count toward them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RendaTro.GameModel;
using static RendaTro.GameUtilities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

public static class SoundPlayer {
    /// <summary>
    /// Holds every instance created here until cleanup; its count is what each play compares with
    /// 200.
    /// </summary>
    private static List<SoundEffectInstance> activeInstances = new List<SoundEffectInstance>(200);
    /// <summary>
    /// Scratch list that each cleanup pass refills and then clears.
    /// </summary>
    private static List<SoundEffectInstance> finishedInstances = new List<SoundEffectInstance>(100);
    /// <summary>
    /// Indexed by the SfxType value, so every SfxType played through PlaySfxTracked must be below
    /// 150; entries start at 0.
    /// </summary>
    public static Double[] LastPlayedTimes = new Double[150];
    public static Double LastAnySfxTime = 0;
    public static Double LastCategoryOneTime = 0;
    public static Double LastCategoryTwoTime = 0;
    public static Double LastCategoryThreeTime = 0;
    public static Double LastCategoryFourTime = 0;
    /// <summary>
    /// Set to false when the static constructor or any play call hits NoAudioHardwareException. No
    /// code here sets it back to true, so audio stays off for the rest of the run.
    /// </summary>
    public static Boolean AudioAvailable = true;
    public static SoundEffectInstance CategoryThreeInstance = null;
    public static SoundEffectInstance CategoryFourInstance = null;

    /// <summary>
    /// The name each SfxType value was declared under first: the name of its sound in the content
    /// and the text its cooldown group is found by. ToString may print a later alias of the value.
    /// </summary>
    public static readonly Dictionary<SfxType, String> SfxNames = typeof(SfxType).GetFields(BindingFlags.Public | BindingFlags.Static)
        .GroupBy(field => (SfxType)field.GetValue(null)).ToDictionary(group => group.Key, group => group.First().Name);

    /// <summary>
    /// Runs before the class is first used; setting the master volume probes for audio hardware.
    /// </summary>
    static SoundPlayer() {
        try {
            SoundEffect.MasterVolume = 0.5f;
        }
        catch (NoAudioHardwareException) {
            AudioAvailable = false;
        }
    }

    public static void PlaySfxAttenuated(SfxType sfx, Vector3 position, Player listener, Single range, Single
    volume) {
        // Volume falls off linearly to zero at range: volume 0.8 at distance 25 with range 100
        // gives 0.8 × (1 − 0.25) = 0.6. Beyond range the result is negative and nothing plays, and
        // results above 1 are capped.
        Single attenuated = volume * (1.0f - (Single)(Math.Abs(Vector3.Distance(listener.DrawPosition, position))) / range);
        if (attenuated < 0) return;
        if (attenuated > 1.0f) attenuated = 1.0f;
        PlaySfxTracked(sfx, SaveStorage.Data.MusicOn, MainGame.TotalSeconds, attenuated);
    }

    public static void PlaySfx(SfxType sfx) {
        PlaySfxTracked(sfx, SaveStorage.Data.MusicOn, MainGame.TotalSeconds, 0.5f);
    }

    public static void PlaySfx(SfxType sfx, Double time) {
        PlaySfxTracked(sfx, SaveStorage.Data.MusicOn, time, 0.5f);
    }

    public static void PlaySfx(SfxType sfx, Single volume) {
        PlaySfxTracked(sfx, SaveStorage.Data.MusicOn, MainGame.TotalSeconds, volume);
    }

    public static void PlaySfx(SfxType sfx, Double time, Single volume) {
        PlaySfxTracked(sfx, SaveStorage.Data.MusicOn, time, volume);
    }

    public static SoundEffectInstance PlaySfxTracked(SfxType sfx, Boolean enabled, Double time,
    Single volume) {
        if (AudioAvailable) {
            // MusicOn gates sound effects as well as music.
            if (enabled && activeInstances.Count < 200) {
                try {
                    // A missing effect or instance returns null and records no time; hitting the
                    // cap of 200 also ends in null below.
                    SoundEffect effect = GameAssets.GetSoundEffect(sfx); if (effect == null) return null;
                    SoundEffectInstance instance = effect.CreateInstance();
                    if (instance == null) return null;
                    activeInstances.Add(instance);
                    instance.Volume = volume;
                    instance.Play();
                    // Times are stored only after Play, so skipped calls never reset a cooldown.
                    LastPlayedTimes[(Int32)sfx] = time;
                    LastAnySfxTime = time;
                    String name = SfxNames[sfx];
                    // Each category time updates when the declared name contains the text
                    // LocalizedText.byx returns for that key; one name can match several
                    // categories.
                    if (name.Contains(LocalizedText.byx(184348294))) LastCategoryOneTime = time;
                    if (name.Contains(LocalizedText.byx(184344936))) LastCategoryTwoTime = time;

                    if (name.Contains(LocalizedText.byx(184344956))) {
                        LastCategoryThreeTime = time;
                        // The latest category-three and category-four instances are kept for later
                        // control and are replaced on each new match.
                        CategoryThreeInstance = instance;
                    }

                    if (name.Contains(LocalizedText.byx(184344899))) {
                        LastCategoryFourTime = time;
                        CategoryFourInstance = instance;
                    }

                    return instance;
                }
                catch (NoAudioHardwareException) {
                    AudioAvailable = false;
                }
            }
        }
        return null;
    }

    public static SoundEffectInstance PlaySfxInstance(SfxType sfx) {
        if (AudioAvailable && SaveStorage.Data.MusicOn) {
            if (activeInstances.Count < 200) {
                try {
                    // Records no play time, so sounds started here never affect any cooldown
                    // check; the caller keeps the returned instance to control it.
                    SoundEffectInstance instance = GameAssets.GetSoundEffect(sfx).CreateInstance();
                    activeInstances.Add(instance);
                    instance.Play();
                    return instance;
                }
                catch (NoAudioHardwareException) {
                    AudioAvailable = false;
                }
            }
        }

        return null;
    }

    public static SoundEffectInstance PlaySfxInstanceAtVolume(SfxType sfx, Single volume) {
        if (AudioAvailable && SaveStorage.Data.MusicOn) {
            if (activeInstances.Count < 200) {
                try {
                    SoundEffectInstance instance = GameAssets.GetSoundEffect(sfx).CreateInstance();
                    activeInstances.Add(instance);
                    instance.Volume = volume;
                    instance.Play();
                    return instance;
                }
                catch (NoAudioHardwareException) {
                    AudioAvailable = false;
                }
            }
        }

        return null;
    }

    public static void StopMusic() {
        MediaPlayer.Stop();
    }

    public static void PlayMusic(Song song) {
        if (song != null) {
            if (AudioAvailable) {
                if (SaveStorage.Data.MusicOn) {
                    try {
                        // Volume is reapplied from the saved setting before each song starts.
                        MediaPlayer.Volume = SaveStorage.Data.MaxMusicLevel;
                        MediaPlayer.Play(song);
                    }
                    catch (NoAudioHardwareException) {
                        AudioAvailable = false;
                    }
                }
            }
        }
    }

    public static void PlayMusicRepeating(Song song, Boolean repeat) {
        if (song != null) {
            if (AudioAvailable) {
                if (SaveStorage.Data.MusicOn) {
                    try {
                        MediaPlayer.Volume = SaveStorage.Data.MaxMusicLevel;
                        MediaPlayer.Play(song);
                        // IsRepeating is set after Play and then stays as set. PlayMusic does not
                        // touch it, so a later PlayMusic call repeats or not as the last call here
                        // chose.
                        MediaPlayer.IsRepeating = repeat;
                    }
                    catch (NoAudioHardwareException) {
                        AudioAvailable = false;
                    }
                }
            }
        }
    }

    public static void PlayEffect(SoundEffect effect) {
        if (effect != null && AudioAvailable && SaveStorage.Data.MusicOn && activeInstances.Count < 200) {
            try {
                SoundEffectInstance instance = effect.CreateInstance();
                activeInstances.Add(instance);
                instance.Play();
            }
            catch (NoAudioHardwareException) {
                AudioAvailable = false;
            }
        }
    }

    public static void CleanupFinishedInstances() {
        // Instances are gathered first and removed afterward, because removing from
        // activeInstances inside this index loop would skip the next element. Paused instances are
        // neither stopped nor disposed, so they stay in the list.
        for (Int32 i = 0; i < activeInstances.Count; i++) {
            if (!activeInstances[i].IsDisposed && activeInstances[i].State == SoundState.Stopped) {
                finishedInstances.Add(activeInstances[i]);
            }
            else if (activeInstances[i].IsDisposed) {
                finishedInstances.Add(activeInstances[i]);
            }
        }

        foreach (SoundEffectInstance instance in finishedInstances) {
            activeInstances.Remove(instance);
            // Instances already disposed elsewhere are only removed from the list.
            if (!instance.IsDisposed) instance.Dispose();
        }

        finishedInstances.Clear();
    }

    public static Boolean HasSfxCooldownPassed(SfxType sfx, Single cooldown) {
        // The comparison is strict: an effect last played at 10.0 with cooldown 0.5 passes at 10.6
        // but not at 10.4. An effect never played has time 0, so it passes once the clock exceeds
        // the cooldown.
        if (MainGame.TotalSeconds - LastPlayedTimes[(Int32)sfx] > cooldown) return true;
        return false;
    }

    public static Boolean HasAnyCooldownPassed(Single cooldown) {
        if (MainGame.TotalSeconds - LastAnySfxTime > cooldown) return true;
        return false;
    }

    public static Boolean HasCategoryCooldownPassed(Boolean categoryThree, Single cooldown) {
        if (categoryThree) {
            // The clock is floored before comparing: a category-three check at 5 seconds counts as
            // 18. With nothing played yet, a cooldown of 10 passes and one of 20 does not.
            Double now = MainGame.TotalSeconds; if (now < 18) now = 18; if (now - LastCategoryThreeTime > cooldown) return true;
            return false;
        }
        else {
            // For category four, any clock below 95 is treated as 96, so with nothing played a
            // cooldown below 96 passes from the start.
            Double current = MainGame.TotalSeconds; if (current < 95) current = 96; if (current - LastCategoryFourTime > cooldown) return true;
            return false;
        }
    }

    public static Boolean HasCategoryOneCooldownPassed(Single cooldown) {
        if (MainGame.TotalSeconds - LastCategoryOneTime > cooldown) return true;
        return false;
    }

    public static Boolean HasCategoryTwoCooldownPassed(Single cooldown) {
        if (MainGame.TotalSeconds - LastCategoryTwoTime > cooldown) return true;
        return false;
    }

    public static void PlayRandomSfx() {
        // Cases 0 to 4 pick one of five splat effects; any other value from Rand falls to
        // SplatSoft2.
        switch (Rand.Next(0, 5)) {
            case 0:
                PlaySfx(SfxType.SplatWiggle1);
                break;
            case 1:
                PlaySfx(SfxType.SplatSoft1);
                break;
            case 2:
                PlaySfx(SfxType.SplatSoft2);
                break;
            case 3:
                PlaySfx(SfxType.SplatMeat1);
                break;
            case 4:
                PlaySfx(SfxType.SplatMeat2);
                break;
            default:
                PlaySfx(SfxType.SplatSoft2);
                break;
        }
    }

    /// <summary>
    /// Stops every tracked sound effect; CleanupFinishedInstances then frees their slots.
    /// </summary>
    public static void StopAllSfx() {
        foreach (SoundEffectInstance instance in activeInstances) {
            if (!instance.IsDisposed) instance.Stop();
        }
    }

    // Other names the scenes use for the members above.
    public static Boolean IsAvailable => AudioAvailable;
    public static void Refresh() => CleanupFinishedInstances();
    public static void play_soundfx(SfxType sfx) => PlaySfx(sfx);
    public static void play_soundfx(SfxType sfx, Single volume) => PlaySfx(sfx, volume);
    public static void Play(SfxType sfx) => PlaySfx(sfx);
    public static void Play(SfxType sfx, Single volume) => PlaySfx(sfx, volume);
    public static void Play(Song song) => PlayMusic(song);
    public static void Play2DSfx(SfxType sfx) => PlaySfx(sfx);
    public static void Play2DSfx(SfxType sfx, Single volume) => PlaySfx(sfx, volume);
    public static void Play2DSfx(SoundEffect effect) => PlayEffect(effect);
    public static void PlaySound(SfxType sfx) => PlaySfx(sfx);
    public static void PlaySound(SfxType sfx, Single volume) => PlaySfx(sfx, volume);
    public static void TriggerSfx(SfxType sfx) => PlaySfx(sfx);
    public static void TriggerSfx(SfxType sfx, Single volume) => PlaySfx(sfx, volume);
    public static void PlayCrossFading(SfxType sfx, Single volume) => PlaySfx(sfx, volume);
    public static void StartSfx(SfxType sfx) => PlaySfx(sfx);
    public static void PlayCue(SfxType sfx) => PlaySfx(sfx);
    public static void PlaySoundEffect_NonLooping(SfxType sfx) => PlaySfx(sfx);
    public static void PlaySFXOnce(SfxType sfx) => PlaySfx(sfx);
    public static void PlaySFXOnce(SfxType sfx, Single volume) => PlaySfx(sfx, volume);
    public static SoundEffectInstance PlayInstance(SfxType sfx, Single volume) => PlaySfxInstanceAtVolume(sfx, volume);
    public static SoundEffectInstance PlayLoop(SfxType sfx) => PlaySfxInstance(sfx);
    public static void PauseAllSfx() => StopAllSfx();
    public static void stop_all_soundfx() => StopAllSfx();
    public static void StopWoosh() => StopAllSfx();
    public static Boolean InGameSfxRequestsAllowed(SfxType sfx, Single cooldown) => HasSfxCooldownPassed(sfx, cooldown);
    /// <summary>
    /// Only answers the cooldown check; it plays and changes nothing.
    /// </summary>
    public static Boolean UpdateDynamicTrack(Boolean categoryThree, Single cooldown) => HasCategoryCooldownPassed(categoryThree, cooldown);
    public static Boolean MakeShuffle(Single cooldown) => HasCategoryOneCooldownPassed(cooldown);
    public static Boolean MakeNightShuffle(Single cooldown) => HasCategoryTwoCooldownPassed(cooldown);

    /// <summary>
    /// The two tracked dynamic tracks: category three plays by day, category four by night.
    /// </summary>
    public static SoundEffectInstance sfx_GameLoop => CategoryThreeInstance;
    /// <summary>
    /// Null until a category-four sound plays. Cleanup may dispose that instance while this still
    /// refers to it, so check IsDisposed before use; the same holds for CategoryThreeInstance.
    /// </summary>
    public static SoundEffectInstance CurrentMusic => CategoryFourInstance;
    /// <summary>
    /// Reading or writing this moves the category-four cooldown, since it is LastCategoryFourTime
    /// itself.
    /// </summary>
    public static Double MusicFade { get { return LastCategoryFourTime; } set { LastCategoryFourTime = value; } }
}
