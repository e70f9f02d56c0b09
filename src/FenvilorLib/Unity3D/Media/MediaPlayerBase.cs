/*
 * Plays voice sounds from Resources under soundsPath, one AudioSource per sound on the root
 * GameObject. A sound line plays its sounds one after another: the first after delay, each next one
 * offset after the previous ends. Line and deferred sounds wait on DispatcherTimers on the root;
 * StopAllSounds cancels them all and stops every voice, StopSoundsLine only that line's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Media {
  public class MediaPlayerBase {
    /// <summary>
    /// Owns every AudioSource and DispatcherTimer component this player adds.
    /// </summary>
    protected GameObject _root;
    private readonly string _soundsPath;
    /// <summary>
    /// Holds one AudioSource per file name, created on first use and reused after that, so a sound
    /// can never overlap itself.
    /// </summary>
    private readonly Dictionary<string, AudioSource> _sounds = new Dictionary<string, AudioSource>();
    // Pending timers, each with the line it belongs to (null for a deferred sound).
    private readonly Dictionary<DispatcherTimer, List<string>> _pending = new Dictionary<DispatcherTimer, List<string>>();

    public MediaPlayerBase(GameObject root, string soundsPath) {
      _root = root;
      _soundsPath = soundsPath;
      // Default gap of 100 ms between the sounds of a line.
      OffsetTime = TimeSpan.FromMilliseconds(100);
    }

    public TimeSpan OffsetTime { get; private set; }

    public virtual AudioSource LoadSound(string soundFileName) {
      AudioSource audioSource;
      if (!_sounds.TryGetValue(soundFileName, out audioSource)) {
        audioSource = _root.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        // The path is soundsPath joined to the name with no separator, so soundsPath must end in
        // one if it names a folder.
        audioSource.clip = Resources.Load<AudioClip>(_soundsPath + soundFileName);
        _sounds.Add(soundFileName, audioSource);
      }
      return audioSource;
    }

    public void PlaySound(string soundFileName, bool isStopAllSounds = true, bool isLooped = false) {
      var audioSource = LoadSound(soundFileName);
      // Stopping comes after loading. It also cancels every pending line and deferred sound.
      if (isStopAllSounds) {
        StopAllSounds();
      }
      audioSource.loop = isLooped;
      audioSource.Play();
    }

    public TimeSpan GetSoundDuration(string soundFileName) {
      return TimeSpan.FromSeconds(LoadSound(soundFileName).clip.length);
    }

    public List<string> PlaySoundsLine(params string[] sounds) {
      return PlaySoundsLine(TimeSpan.Zero, OffsetTime, sounds);
    }

    public List<string> PlaySoundsLine(TimeSpan delay, params string[] sounds) {
      return PlaySoundsLine(delay, OffsetTime, sounds);
    }

    /// <summary>
    /// Start times add up: with delay 0, offset 100 ms and clips of 1.2 s and 0.8 s, the first
    /// plays now, the second at 1.3 s and a third at 2.2 s.
    /// </summary>
    public List<string> PlaySoundsLine(TimeSpan delay, TimeSpan offset, params string[] sounds) {
      // A new line replaces whatever was playing or pending.
      StopAllSounds();
      // The returned list is the line's identity; StopSoundsLine matches timers to it by
      // reference.
      var line = new List<string>(sounds);
      var startAt = delay;
      foreach (var sound in line) {
        var name = sound;
        // A zero start plays at once with no timer. Line sounds pass false so they do not cancel
        // the rest of their own line.
        if (startAt > TimeSpan.Zero) {
          Defer(startAt, line, () => PlaySound(name, false));
        } else {
          PlaySound(name, false);
        }
        startAt += GetSoundDuration(name) + offset;
      }
      return line;
    }

    public void StopSoundsLine(List<string> line) {
      // Copied with ToList because Cancel removes entries from _pending during the loop.
      foreach (var timer in _pending.Where(pair => pair.Value == line).Select(pair => pair.Key).ToList()) {
        Cancel(timer);
      }
      // Sources are shared per file name, so this also stops the same sound if another line
      // started it.
      foreach (var sound in line) {
        AudioSource audioSource;
        if (_sounds.TryGetValue(sound, out audioSource)) {
          audioSource.Stop();
        }
      }
    }

    /// <summary>
    /// Registered with a null line, so only StopAllSounds or PlaySoundsLine can cancel it.
    /// </summary>
    public void DeferredSoundPlay(string soundFileName, int milliseconds, bool isStopAllSounds = true) {
      Defer(TimeSpan.FromMilliseconds(milliseconds), null, () => PlaySound(soundFileName, isStopAllSounds));
    }

    public void StopAllSounds() {
      foreach (var timer in _pending.Keys.ToList()) {
        Cancel(timer);
      }
      foreach (var audioSource in _sounds.Values) {
        audioSource.Stop();
      }
    }

    /// <summary>
    /// Destroys the cached sources and empties the cache, so a later LoadSound adds fresh
    /// components.
    /// </summary>
    public void Finalize() {
      StopAllSounds();
      foreach (var audioSource in _sounds.Values) {
        UnityEngine.Object.Destroy(audioSource);
      }
      _sounds.Clear();
    }

    /// <summary>
    /// Each call adds its own timer. Tick cancels the timer before running the action, so it fires
    /// once and is already gone if the action stops all sounds.
    /// </summary>
    private void Defer(TimeSpan interval, List<string> line, Action action) {
      var timer = _root.AddComponent<DispatcherTimer>();
      timer.Interval = interval;
      timer.Tick += (sender, args) => {
        Cancel(timer);
        action();
      };
      _pending.Add(timer, line);
      timer.Begin();
    }

    /// <summary>
    /// Removes the timer from the pending set, stops it and destroys its component.
    /// </summary>
    private void Cancel(DispatcherTimer timer) {
      _pending.Remove(timer);
      timer.Stop();
      UnityEngine.Object.Destroy(timer);
    }
  }
}
