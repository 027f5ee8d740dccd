/*
 * Plays one-shot sound effects and drives the sound and music levels of an audio mixer from the
 * user's settings. Start reads the on/off flag and volume for each channel, subscribes to changes
 * of all four settings, and applies both levels once. Every path ends in a mixer parameter set
 * from the volume mapped linearly onto -80 to 20. A channel that is switched off is sent volume 0,
 * which lands at -80.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;

namespace ZenbeRix.Common.SoundSystem.SoundController
{
    public class SoundController : MonoBehaviour, ISoundController
    {
        /// <summary>
        /// Indexed by the integer value of SoundFile, so the list order in the inspector must
        /// follow that enum.
        /// </summary>
        [SerializeField]
        List<AudioClip> _soundsList = new();

        [SerializeField]
        private AbstractConvergence _convergence;

        [SerializeField]
        private AudioMixer _audioMixer;

        [SerializeField]
        private AudioSource _soundSource;

        const string _soundVolumeKey = "SoundVolume";
        private bool _isSoundOn;
        private float _maxSoundVolume;

        const string _musicVolumeKey = "MusicVolume";
        private bool _isMusicOn;
        private float _maxMusicVolume;

        void Awake()
        {
            _convergence.Register(this);
        }

        private void Start()
        {
            var settings = _convergence.Ask<ISettings>();
            _isSoundOn = settings.GetSetting(BoolSettings.Sounds);
            _maxSoundVolume = settings.GetSetting(FloatSettings.SoundsVolume);
            settings.AddSettingChangeHandler(BoolSettings.Sounds, (value) =>
            {
                _isSoundOn = value;
                // The stored maximum is kept while muted, so switching sound back on restores the
                // previous level.
                SwitchSoundVolume(_isSoundOn ? _maxSoundVolume : 0.0f);
            });
            settings.AddSettingChangeHandler(FloatSettings.SoundsVolume, (value) =>
            {
                _maxSoundVolume = value;
                SwitchSoundVolume(_isSoundOn ? _maxSoundVolume : 0.0f);
            });

            _isMusicOn = settings.GetSetting(BoolSettings.Music);
            _maxMusicVolume = settings.GetSetting(FloatSettings.MusicVolume);
            settings.AddSettingChangeHandler(BoolSettings.Music, (value) =>
            {
                _isMusicOn = value;
                SwitchMusicVolume(_isMusicOn ? _maxMusicVolume : 0.0f);
            });
            settings.AddSettingChangeHandler(FloatSettings.MusicVolume, (value) =>
            {
                _maxMusicVolume = value;
                SwitchMusicVolume(_isMusicOn ? _maxMusicVolume : 0.0f);
            });

            SwitchSoundVolume(_isSoundOn ? _maxSoundVolume : 0.0f);
            SwitchMusicVolume(_isMusicOn ? _maxMusicVolume : 0.0f);
        }

        public void PlaySound(SoundFile file)
        {
            _soundSource.PlayOneShot(_soundsList[(int)file]);
        }

        void SwitchSoundVolume(float volume)
        {
            // For example, volume 0.5 gives -80 + 100 × 0.5 = -30 on the mixer parameter named by
            // _soundVolumeKey.
            _audioMixer.SetFloat(_soundVolumeKey, Mathf.Lerp(-80f, 20f, CorrectVolume(volume)));
        }

        void SwitchMusicVolume(float volume)
        {
            _audioMixer.SetFloat(_musicVolumeKey, Mathf.Lerp(-80f, 20f, CorrectVolume(volume)));
        }

        /// <summary>
        /// Clamps to 0..1 so the mixer value never leaves the -80 to 20 range.
        /// </summary>
        float CorrectVolume(float value)
        {
            if (value < 0)
            {
                return 0;
            }
            if (value > 1)
            {
                return 1;
            }
            return value;
        }
    }
}
