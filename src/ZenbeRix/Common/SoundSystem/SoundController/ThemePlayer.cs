/*
 * Plays the tracks of one music theme on a single audio source, with three-second volume fades
 * between clips. SetNewTheme starts downloads for uncached track URLs and tries to play. Each
 * finished download adds its clip to a URL-keyed cache and tries again, and Update tries again
 * when a clip ends. Themes with order "sort" play their sources in list order and wrap around; any
 * other order picks a random loaded clip.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;
using static ZenbeRix.Common.SoundSystem.SoundController.ThemesXmlStructures;
using System.Collections;
using Prividex.Code.Common.Interfaces;
using com.rensavik.Unity.Convergence.Abstractions;

namespace ZenbeRix.Common.SoundSystem.SoundController
{
    public class ThemePlayer : MonoBehaviour
    {
        [SerializeField]
        private AbstractConvergence _convergence;
        [SerializeField]
        private AudioSource _musicSource;
        [SerializeField]
        private bool _isDebug;

        private IMainHostNameProvider _mainProvider;

        private IStaticsHostUrlProvider _staticsHostUrlProvider;

        private LocationThemeDataRoot _currentTheme;

        /// <summary>
        /// Clips keyed by source URL and kept across themes, so a track shared by two themes
        /// downloads once.
        /// </summary>
        private Dictionary<string, AudioClip> _tracksCache = new();

        /// <summary>
        /// Completion action of the fade in progress, shared with StopPlay and StopFade so they can
        /// run it early. StartFade clears it when a fade ends normally, so it is non-null only
        /// while a fade with a callback is running.
        /// </summary>
        private Action _coroutineCallback;

        private Coroutine _fadeCoroutine;

        /// <summary>
        /// True from the moment a clip is started until Update sees it end or the fade-out in
        /// StopPlay finishes.
        /// </summary>
        private bool _isPlayingNow;

        private int _currentTrackNumber;

        void Start()
        {
            _mainProvider = _convergence.Ask<IMainHostNameProvider>();
            _staticsHostUrlProvider = _convergence.Ask<IStaticsHostUrlProvider>();
        }

        public void SetNewTheme(LocationThemeDataRoot theme)
        {
            if (_isDebug)
            {
                Debug.LogError($"SetNewTheme id = {theme.Id}, will be update = {_currentTheme != theme}");
            }
            // Compares references, so the same cached object is ignored, while a different object
            // with the same id restarts from track 0.
            if (_currentTheme == theme)
            {
                return;
            }

            _currentTheme = theme;
            foreach (var source in _currentTheme.Music.Source)
            {
                if (!_tracksCache.ContainsKey(source.Url))
                {
                    LoadAudioClip(source.Url, source.Ts, OnTrackLoaded);
                }
            }
            _currentTrackNumber = 0;
            TryPlayThemeMusic();
        }

        public void StopPlay()
        {
            // Runs a pending fade callback before StopAllCoroutines, so an interrupted fade still
            // completes its clip change. Track downloads in flight are cancelled here too.
            _coroutineCallback?.Invoke();
            StopAllCoroutines();
            _currentTheme = null;

            if(_musicSource.isPlaying)
            {
                // Fades out from whatever volume the source has now, then stops and clears the
                // clip.
                _fadeCoroutine = StartCoroutine(StartFade(_musicSource, 3.0f, _musicSource.volume, 0.0f, () =>
                {
                    _isPlayingNow = false;
                    _musicSource.Stop();
                    _musicSource.clip = null;
                }));
            }
        }

        private void TryPlayThemeMusic()
        {
            if (_isDebug)
            {
                Debug.LogError($"TryPlayThemeMusic id = {_currentTheme?.Id}, count = {_currentTheme?.Music?.Source?.Count}, {_currentTheme?.Music?.Order}");
            }

            if (_currentTheme == null)
            {
                return;
            }

            if (_currentTheme.Music.Source.Count == 0)
            {
                return;
            }

            if (_currentTheme.Music.Order == "sort")
            {
                // If the track at the current position is not downloaded yet nothing plays;
                // OnTrackLoaded retries when it arrives.
                if (!_tracksCache.ContainsKey(_currentTheme.Music.Source[_currentTrackNumber].Url))
                {
                    return;
                }
                var track = _tracksCache[_currentTheme.Music.Source[_currentTrackNumber].Url];
                if (track != _musicSource.clip)
                {
                    StopFade();
                    SetNewTrack(track);
                }
            }
            else
            {
                // Collects loaded clips in source order. It stops early if the clip already on the
                // source belongs to this theme, so that clip keeps playing.
                var clipsList = new List<AudioClip>();
                AudioClip curTrack = null;
                foreach (var source in _currentTheme.Music.Source)
                {
                    if (_tracksCache.ContainsKey(source.Url))
                    {
                        if(_tracksCache[source.Url] == _musicSource.clip)
                        {
                            curTrack = _tracksCache[source.Url];
                            break;
                        }
                        else
                        {
                            clipsList.Add(_tracksCache[source.Url]);
                        }
                    }
                }
                if (curTrack == null)
                {
                    if(clipsList.Count == 0) return;
                    // Random.Range with ints excludes the upper bound; with two loaded clips it
                    // picks index 0 or 1.
                    curTrack = clipsList[UnityEngine.Random.Range(0, clipsList.Count)];
                }
                if (curTrack != _musicSource.clip)
                {
                    StopFade();
                    SetNewTrack(curTrack);
                }
            }
        }

        private void StopFade()
        {
            // The callback may start a new fade and overwrite _fadeCoroutine, so the old handle is
            // saved first and both are stopped.
            var fade = _fadeCoroutine;
            _coroutineCallback?.Invoke();
            if (fade != null) StopCoroutine(fade);
            if (_fadeCoroutine != null) StopCoroutine(_fadeCoroutine);
        }

        private void SetNewTrack(AudioClip newTrack)
        {
            // Fades the old clip out over 3 seconds and then fades the new one in over 3 seconds;
            // the new clip is started with Play once the fade-out finishes.
            if(_isPlayingNow)
            {
                _fadeCoroutine = StartCoroutine(StartFade(_musicSource, 3.0f, 1.0f, 0.0f, () =>
                {
                    if (_isDebug)
                    {
                        Debug.LogError("Change clip");
                    }
                    _musicSource.volume = 0.0f;
                    _musicSource.clip = newTrack;
                    _musicSource.Play();
                    _fadeCoroutine = StartCoroutine(StartFade(_musicSource, 3.0f, 0.0f, 1.0f));
                }));
            }
            else
            {
                if (_isDebug)
                {
                    Debug.LogError("Set new clip and run");
                }
                // With nothing playing, the clip starts at once from silence and fades in.
                _musicSource.volume = 0.0f;
                _musicSource.clip = newTrack;
                _musicSource.Play();
                _fadeCoroutine = StartCoroutine(StartFade(_musicSource, 3.0f, 0.0f, 1.0f));
                _isPlayingNow = true;
            }
        }

        private void Update()
        {
            if (_currentTheme == null)
            {
                return;
            }

            // A clip that was started but is no longer playing has ended.
            if (_isPlayingNow && !_musicSource.isPlaying)
            {
                _isPlayingNow = false;
                // With the clip cleared, the random branch of TryPlayThemeMusic sees no current
                // clip and picks among all loaded ones.
                _musicSource.clip = null;

                if (_currentTheme.Music.Order == "sort")
                {
                    // For example, with three sources, position 2 advances to 3 and wraps to 0.
                    _currentTrackNumber++;
                    if(_currentTrackNumber >= _currentTheme.Music.Source.Count)
                    {
                        _currentTrackNumber = 0;
                    }
                }
                if (_isDebug)
                {
                    Debug.LogError($"Set new music _currentTrackNumber = {_currentTrackNumber}");
                }
                TryPlayThemeMusic();
            }
        }

        public IEnumerator StartFade(AudioSource audioSource, float duration, float startVolume, float targetVolume, Action callback = null)
        {
            // Stored before the first frame so StopPlay or StopFade can run it if this coroutine
            // is stopped midway.
            _coroutineCallback = callback;
            audioSource.volume = startVolume;
            float currentTime = 0;
            float start = startVolume;

            while (currentTime < duration)
            {
                currentTime += Time.deltaTime;
                // Linear in elapsed time: for a 3 second fade from 0 to 1 the volume is 0.5 after
                // 1.5 seconds.
                audioSource.volume = Mathf.Lerp(start, targetVolume, currentTime / duration);
                yield return null;
            }
            audioSource.volume = targetVolume;
            // Cleared before invoking, so the callback can start another fade that stores its own
            // callback.
            _coroutineCallback = null;
            callback?.Invoke();
            yield break;
        }

        private void LoadAudioClip(string url, string ts, Action<string, AudioClip> callback)
        {
            // Runs as a coroutine on this component, so StopPlay's StopAllCoroutines also ends it.
            StartCoroutine(Fetch(url, ts, callback));
        }

        private void OnTrackLoaded(string url, AudioClip clip)
        {
            _tracksCache[url] = clip;
            TryPlayThemeMusic();
        }

        private IEnumerator Fetch(string url, string ts, Action<string,AudioClip> callback)
        {
            string baseUrl = _staticsHostUrlProvider.GetStaticsHostUrl();

            UnityWebRequest request;
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.WebGLPlayer:
                    // iOS and WebGL load AAC, while desktop players and Android load Ogg Vorbis.
                    // Every "mp3" in the path is replaced with the matching extension, and ts is
                    // sent as the query string.
                    request = UnityWebRequestMultimedia.GetAudioClip($"{baseUrl}files/sound/{url.Replace("mp3", "m4a")}?{ts}", AudioType.ACC);
                    break;
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.Android:
                case RuntimePlatform.LinuxPlayer:
                    request = UnityWebRequestMultimedia.GetAudioClip($"{baseUrl}files/sound/{url.Replace("mp3", "ogg")}?{ts}", AudioType.OGGVORBIS);
                    break;
                case RuntimePlatform.WindowsEditor:
                    // In the Windows editor tracks come from the main host instead of the statics
                    // host.
                    baseUrl = _mainProvider.GetMainHostUrl();
                    request = UnityWebRequestMultimedia.GetAudioClip($"{baseUrl}files/sound/{url.Replace("mp3", "ogg")}?{ts}", AudioType.OGGVORBIS);
                    break;
                default:
                    // Other platforms, including the macOS and Linux editors, request the original
                    // path as MPEG.
                    request = UnityWebRequestMultimedia.GetAudioClip($"{baseUrl}files/sound/{url}?{ts}", AudioType.MPEG);
                    break;
            }

            if (_isDebug)
            {
                Debug.LogError($"Load track url = {request.uri}");
            }

            yield return request.SendWebRequest();

            // On a failed request the callback is not called, so that URL never enters the cache.
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                if (_isDebug)
                {
                    Debug.LogError($"Load track error = {request.error}");
                }
                yield break;
            }

            if (_isDebug)
            {
                Debug.LogError($"Load track {url} succes");
            }
            DownloadHandlerAudioClip handler = (DownloadHandlerAudioClip)request.downloadHandler;
            handler.streamAudio = true;
            callback.Invoke(url, DownloadHandlerAudioClip.GetContent(request));
        }
    }
}
