/*
 * Extends the base player with layered volume scaling, and with two looping sources for background
 * music and park ambience that are created on the root object. It also adds rotation through
 * shuffled praise and error clips, throttling for repeated letter and item sounds, and
 * timer-driven completion callbacks. A per-name cache of sound-effect sources and one-at-a-time
 * fades of the music volume complete it. Timers it creates are tracked in _dispatcherTimers so
 * Finalize can destroy them together with the cached effect sources. The constructor sets up the
 * music and ambience sources first. LoadSound and LoadSoundEffect compare against their clips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Media;
using Assets.FenvilorLib.Unity3D.StandardClassesExtended;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts
{
    public class MediaPlayer : MediaPlayerBase
    {
        /// <summary>
        /// Effective levels are these constants times the user factors below. Example:
        /// VoiceOversVolume 0.5 gives voices 0.8 × 0.5 = 0.4, and SoundEffectsVolume 0.5 gives
        /// effects 0.6 × 0.5 = 0.3.
        /// </summary>
        private const float VoicesVolume = 0.8f;
        private const float EffectsVolume = 0.6f;
        private const string BackroundMusicFullFileName = "Sounds/Sound effects/main_menu_+_all/main_menu_music";
        private const float BackgroundMusicVolume = 0.35f;
        private const string ParkAmbienceFileName = "Sounds/Sound effects/main_menu_+_all/park_ambience";
        private const float ParkAmbienceVolume = 0.075f;

        /// <summary>
        /// Earliest moments at which SoundLetter and SoundItem accept another call. The two gates
        /// are separate, so a letter can still sound while an item is blocked.
        /// </summary>
        private DateTime _letterFinishedSoundTime;
        private DateTime _soundLineFinishedAt;
        private int _correctSoundIndex;
        private int _incorrectSoundIndex;
        private string _soundEffectsPath;
        private AudioSource _backgroundMusic;
        private AudioSource _parkAmbience;
        private Storyboard _backgroundVolumeTuner;
        private DispatcherTimer _soundLineTimer;

        public float VoiceOversVolume = 1f;
        public float SoundEffectsVolume = 1f;

        private readonly List<string> _correctSounds = new List<string>();
        private readonly List<string> _incorrectSounds = new List<string>();
        /// <summary>
        /// Only timers registered here are destroyed by Finalize. Each self-destroying timer also
        /// removes itself on tick.
        /// </summary>
        private List<DispatcherTimer> _dispatcherTimers = new List<DispatcherTimer>();

        protected Dictionary<string, AudioSource> NameSoundEffectMap = new Dictionary<string, AudioSource>();

        public MediaPlayer(GameObject root, string soundsPath, string soundEffectsPath) : base(root, soundsPath)
        {
            _letterFinishedSoundTime = DateTime.Now;
            _soundLineFinishedAt = DateTime.Now;
            _soundEffectsPath = soundEffectsPath;

            // Builds twelve praise names, correct1 to correct12, and five error names. Each list
            // is shuffled once here, so the playing order differs per construction but then
            // repeats.
            for (int i = 1; i <= 12; i++)
            {
                _correctSounds.Add("complements/correct" + i);
            }
            for (int i = 1; i <= 5; i++)
            {
                _incorrectSounds.Add("incorrect/incorrect" + i);
            }

            _correctSounds.Shuffle();
            _incorrectSounds.Shuffle();

            // These must run before any LoadSound or LoadSoundEffect call, which read both
            // sources' clips.
            SetBackgroundMusic(BackroundMusicFullFileName);
            SetParkAmbience(ParkAmbienceFileName);
        }

        public void SetAmbienceVolume(float volume)
        {
            // The input scales the base level. Example: 0.5 gives 0.075 × 0.5 = 0.0375, and 1
            // restores 0.075.
            _parkAmbience.volume = ParkAmbienceVolume * volume;
        }

        public void SetVoiceOversVolume(float volume)
        {
            VoiceOversVolume = volume;
        }

        public void SetSoundEffectsVolume(float volume)
        {
            SoundEffectsVolume = volume;
        }

        public override AudioSource LoadSound(string soundFileName)
        {
            AudioSource audioSource = base.LoadSound(soundFileName);

            // Sources holding the music or ambience clip keep their own levels. Every other source
            // gets the voice level fixed at load time, so later SetVoiceOversVolume calls do not
            // touch sources already returned.
            if (audioSource.clip != _parkAmbience.clip && audioSource.clip != _backgroundMusic.clip)
            {
                audioSource.volume = VoicesVolume * VoiceOversVolume;
            }

            return audioSource;
        }

        public void SoundLetter(string letter)
        {
            // Calls that arrive while the previous letter is still sounding are dropped, not
            // queued. Example: an 800 ms letter played at time t blocks further letters until t +
            // 1.0 s, since 200 ms of padding is added.
            if (DateTime.Now < _letterFinishedSoundTime)
            {
                return;
            }
            PlaySound(letter);
            _letterFinishedSoundTime = DateTime.Now + GetSoundDuration(letter) + TimeSpan.FromMilliseconds(200);
        }

        public void SoundItem(string soundName)
        {
            if (DateTime.Now < _soundLineFinishedAt)
            {
                return;
            }
            PlaySound(soundName);
            _soundLineFinishedAt = DateTime.Now + GetSoundDuration(soundName) + TimeSpan.FromMilliseconds(200);
        }

        public void PlaySoundsLine(Action callback, params string[] sounds)
        {
            var soundList = PlaySoundsLine(sounds);
            // The callback delay sums every sound's duration plus OffsetTime each. Example: clips
            // of 1 s and 2 s with an OffsetTime of 0.1 s give 3.2 s.
            var interval = soundList.Aggregate(TimeSpan.Zero,
                (span, s) => span + GetSoundDuration(s) + OffsetTime);
            // Starting a new line discards the previous line's timer, so only the latest callback
            // fires.
            if (_soundLineTimer != null)
            {
                UnityEngine.Object.Destroy(_soundLineTimer);
                _dispatcherTimers.Remove(_soundLineTimer);
            }
            _soundLineTimer = _root.AddComponent<DispatcherTimer>();
            _dispatcherTimers.Add(_soundLineTimer);
            _soundLineTimer.Interval = interval;
            _soundLineTimer.Tick += (sender, args) =>
            {
                if (callback != null)
                {
                    callback();
                }
            };
            _soundLineTimer.Begin();
        }

        public void DeferredSoundPlay(string soundFileName, int milliseconds, bool isStopAllSounds, Action callback)
        {
            var dt = _root.AddComponent<DispatcherTimer>();
            _dispatcherTimers.Add(dt);
            // The callback fires after the clip's duration plus the extra delay. Example: a 1500
            // ms clip with milliseconds = 500 fires at 2000 ms. The sound itself is scheduled by
            // the base overload called below.
            dt.Interval = GetSoundDuration(soundFileName) + TimeSpan.FromMilliseconds(milliseconds);
            dt.DestroyOnDisable = true;
            dt.Tick += (sender, args) =>
            {
                UnityEngine.Object.Destroy(dt);
                _dispatcherTimers.Remove(dt);
                if (callback != null)
                {
                    callback();
                }
            };
            dt.Begin();
            DeferredSoundPlay(soundFileName, milliseconds, isStopAllSounds);
        }

        public void PlaySound(string soundFileName, Action onComplete, bool isStopAllSounds = true, bool isLooped = false)
        {
            PlaySound(soundFileName, isStopAllSounds, isLooped);

            var dt = _root.AddComponent<DispatcherTimer>();
            _dispatcherTimers.Add(dt);
            // The completion timer is set to the clip length, so onComplete runs roughly when the
            // sound ends.
            dt.Interval = GetSoundDuration(soundFileName);
            Debug.Log("int = " + dt.Interval.TotalMilliseconds);
            dt.Tick += (sender, args) =>
            {
                UnityEngine.Object.Destroy(dt);
                _dispatcherTimers.Remove(dt);
                if (onComplete != null)
                {
                    onComplete();
                }
            };
            dt.Begin();
        }

        public void PlayCorrectSound()
        {
            // The index wraps with modulo. After the twelfth praise clip the same shuffled order
            // starts again; error clips repeat every five.
            PlaySound(_correctSounds[_correctSoundIndex % _correctSounds.Count]);
            _correctSoundIndex++;
        }

        public void PlayIncorrectSound()
        {
            PlaySound(_incorrectSounds[_incorrectSoundIndex % _incorrectSounds.Count]);
            _incorrectSoundIndex++;
        }

        private void SetParkAmbience(string fileName)
        {
            if (_parkAmbience == null)
            {
                _parkAmbience = _root.AddComponent<AudioSource>();
            }
            _parkAmbience.clip = Resources.Load<AudioClip>(fileName);
            _parkAmbience.loop = true;
            _parkAmbience.volume = ParkAmbienceVolume;
        }

        public void PlayParkAmbience()
        {
            if (_parkAmbience.isPlaying)
            {
                return;
            }
            _parkAmbience.Play();
        }

        public void StopParkAmbience()
        {
            _parkAmbience.Stop();
        }

        private void SetBackgroundMusic(string backgroundMusic)
        {
            if (_backgroundMusic == null)
            {
                _backgroundMusic = _root.AddComponent<AudioSource>();
            }
            _backgroundMusic.clip = Resources.Load<AudioClip>(backgroundMusic);
            _backgroundMusic.loop = true;
            _backgroundMusic.volume = BackgroundMusicVolume;
        }

        public void PlayBackgroundMusic()
        {
            if (_backgroundMusic.isPlaying)
            {
                return;
            }
            _backgroundMusic.Play();
        }

        public void StopBackgroundMusic()
        {
            _backgroundMusic.Stop();
        }

        public void BackgroundMusicMakeLoud()
        {
            TuneBackroundVolumeTo(BackgroundMusicVolume);
        }

        public void BackgroundMusicMakeQuietAndStop()
        {
            TuneBackroundVolumeTo(0f, StopBackgroundMusic);
        }

        private void TuneBackroundVolumeTo(float targetValue)
        {
            TuneBackroundVolumeTo(targetValue, TimeSpan.FromSeconds(1.2), null);
        }

        private void TuneBackroundVolumeTo(float targetValue, Action onComplete)
        {
            TuneBackroundVolumeTo(targetValue, TimeSpan.FromSeconds(1.2), onComplete);
        }

        private void TuneBackroundVolumeTo(float targetValue, TimeSpan duration, Action onComplete)
        {
            // With background sound turned off in the options, no fade runs but onComplete still
            // fires at once. This means BackgroundMusicMakeQuietAndStop still stops the music.
            if (!Application.AppOptions.PlayBackgroundSound)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }

            // A difference under 0.01 counts as already there, and the callback runs without
            // animating.
            if (Mathf.Abs(_backgroundMusic.volume - targetValue) < 0.01f)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }

            var animation = new DoubleAnimation
            {
                Duration = duration,
                From = _backgroundMusic.volume,
                To = targetValue
            };
            animation.Tick += value => { _backgroundMusic.volume = (float) value; };

            // Any fade still running is removed before a new one starts, so two fades never write
            // the volume at the same time. The new fade starts from whatever level the old one
            // reached.
            if (_backgroundVolumeTuner != null)
            {
                UnityEngine.Object.Destroy(_backgroundVolumeTuner);
            }

            _backgroundVolumeTuner = _root.AddComponent<Storyboard>();
            _backgroundVolumeTuner.Children.Add(animation);
            _backgroundVolumeTuner.Completed += (sender, args) =>
            {
                UnityEngine.Object.Destroy(_backgroundVolumeTuner);
                if (onComplete != null)
                {
                    onComplete();
                }
            };
            _backgroundVolumeTuner.Begin();
        }

        public AudioSource LoadSoundEffect(string soundFileName)
        {
            // Each name gets exactly one AudioSource, reused for every later load and play.
            if (NameSoundEffectMap.ContainsKey(soundFileName))
            {
                return NameSoundEffectMap[soundFileName];
            }

            AudioSource audioSource = _root.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            string fileName = _soundEffectsPath + soundFileName;
            audioSource.clip = Resources.Load(fileName) as AudioClip;
            NameSoundEffectMap.Add(soundFileName, audioSource);
            // A panLevel of 0 removes 3D positioning, so effects sound the same wherever the root
            // object is.
            audioSource.panLevel = 0f;

            // This initial level applies only until the next play, because PlaySoundEffect sets
            // the volume again each time.
            if (audioSource.clip != _parkAmbience.clip && audioSource.clip != _backgroundMusic.clip)
            {
                audioSource.volume = EffectsVolume;
            }

            return audioSource;
        }

        public void StopSoundEffect(string soundFileName)
        {
            if (NameSoundEffectMap.ContainsKey(soundFileName))
            {
                NameSoundEffectMap[soundFileName].Stop();
            }
        }

        public void PlaySoundEffect(string soundFileName)
        {
            PlaySoundEffect(soundFileName, true);
        }

        public void PlaySoundEffect(string soundFileName, bool isStopAllSounds)
        {
            PlaySoundEffect(soundFileName, isStopAllSounds, false);
        }

        public void PlaySoundEffect(string soundFileName, bool isStopAllSounds, bool isLooped)
        {
            if (!NameSoundEffectMap.ContainsKey(soundFileName))
            {
                LoadSoundEffect(soundFileName);
            }

            if (NameSoundEffectMap.ContainsKey(soundFileName))
            {
                // Other sounds are stopped first unless the caller opts out. Volume and looping
                // are reapplied on every play, so a changed SoundEffectsVolume takes effect at the
                // next play.
                if (isStopAllSounds)
                {
                    StopAllSounds();
                }

                var audioSource = NameSoundEffectMap[soundFileName];
                audioSource.loop = isLooped;
                audioSource.volume = EffectsVolume * SoundEffectsVolume;
                audioSource.Play();
            }
        }

        public void StopAllSoundEffects()
        {
            foreach (var audioSource in NameSoundEffectMap)
            {
                audioSource.Value.Stop();
            }
        }

        public void Finalize()
        {
            // Timers and effect sources are destroyed and their collections emptied before
            // base.Finalize runs. The music and ambience sources are not part of this cleanup.
            foreach (var dispatcherTimer in _dispatcherTimers)
            {
                NGUITools.Destroy(dispatcherTimer);
            }

            _dispatcherTimers.Clear();

            foreach (var source in NameSoundEffectMap)
            {
                NGUITools.Destroy(source.Value);
            }

            NameSoundEffectMap.Clear();

            base.Finalize();
        }
    }
}
