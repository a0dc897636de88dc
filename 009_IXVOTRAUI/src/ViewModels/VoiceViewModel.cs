/*
 * Holds the sound settings, a volume and four tone switches, mirrored from PersonalizationAPI. The
 * constructor loads the current values. Each command sends the new value to the API first and
 * updates the property only when the call returns true, so the view follows what the API accepted.
 * The touch and prompt tone setters also write to UserConfig and SoundHelper and save UserConfig.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using Xmas12.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class VoiceViewModel : WindowViewModelBase
    {
        private int _VolumeValue;

        private bool _TouchToneEnable;

        private bool _PromptToneEnable;

        private bool _OverrangeToneEnable;

        private bool _SwitchToneEnable;

        public VoiceViewModel()
        {
            TouchToneCommand = new RelayCommand(SetTouchTone);
            PromptToneCommand = new RelayCommand(SetPromptTone);
            OverrangeToneCommand = new RelayCommand(SetOverrangeTone);
            IncreaseVolumeCommand = new RelayCommand(IncreaseVolume);
            ReduceVolumeCommand = new RelayCommand(ReduceVolume);
            SwitchToneCommand = new RelayCommand(SwitchTone);

            var voiceInfo = PersonalizationAPI.GetVolumeInfo();
            // On a null reply it logs a warning and returns, leaving the volume at 0 and every
            // switch false. The commands are already created, so they still work.
            if (voiceInfo == null) { LogHelper.Warn("PersonalizationAPI.GetVolumeInfo Error"); return; }
            // These assignments go through the setters. A non-zero volume is sent back through
            // SetNngVolume, and a true touch or prompt value is written to UserConfig and saved.
            VolumeValue = voiceInfo.Volume;
            TouchToneEnable = voiceInfo.TouchToneEnable;
            PromptToneEnable = voiceInfo.PromptToneEnable;
            OverrangeToneEnable = voiceInfo.OverrangeToneEnable;
            SwitchToneEnable = voiceInfo.PressureSwitchToneEnable;
        }

        public int VolumeValue
        {
            get => _VolumeValue;
            set
            {
                // An unchanged value returns early without calling the API.
                if (_VolumeValue == value)
                    return;
                // The value is stored only when the API accepts it. A rejected value keeps the old
                // volume.
                if (SetNngVolume(value))
                    SetProperty(ref _VolumeValue, value);
            }
        }

        public bool TouchToneEnable
        {
            get => _TouchToneEnable;
            set
            {
                // Only an actual change updates UserConfig and SoundHelper and saves.
                if (SetProperty(ref _TouchToneEnable, value))
                {
                    UserConfig.Instance.IsEnableButtonTone = value;
                    SoundHelper.IsEnableKeyTone = value;
                    UserConfig.Instance.Save();
                }
            }
        }

        public bool PromptToneEnable
        {
            get => _PromptToneEnable;
            set
            {
                if (SetProperty(ref _PromptToneEnable, value))
                {
                    UserConfig.Instance.IsEnablePromptTone = value;
                    SoundHelper.IsEnablePromptTone = value;
                    UserConfig.Instance.Save();
                }
            }
        }

        public bool OverrangeToneEnable
        {
            get => _OverrangeToneEnable;
            set => SetProperty(ref _OverrangeToneEnable, value);
        }

        public bool SwitchToneEnable
        {
            get => _SwitchToneEnable;
            set => SetProperty(ref _SwitchToneEnable, value);
        }

        public IRelayCommand TouchToneCommand { get; private set; }
        public IRelayCommand PromptToneCommand { get; private set; }
        public IRelayCommand OverrangeToneCommand { get; private set; }
        public IRelayCommand IncreaseVolumeCommand { get; private set; }
        public IRelayCommand ReduceVolumeCommand { get; private set; }
        public IRelayCommand SwitchToneCommand { get; private set; }

        public void SetTouchTone()
        {
            // Sends the inverted state first, then flips the local value only if the call
            // succeeds.
            if (PersonalizationAPI.SetTouchToneEnable(!TouchToneEnable))
            {
                TouchToneEnable = !TouchToneEnable;
            }
        }

        public void SetPromptTone()
        {
            if (PersonalizationAPI.SetPromptToneEnable(!PromptToneEnable))
            {
                PromptToneEnable = !PromptToneEnable;
            }
        }

        public void SetOverrangeTone()
        {
            if (PersonalizationAPI.SetOverrangeToneEnable(!OverrangeToneEnable))
            {
                OverrangeToneEnable = !OverrangeToneEnable;
            }
        }

        public void IncreaseVolume()
        {
            // Volume rises in steps of 5, clamped to 100: 97 becomes 100. When the result differs
            // from the current value, the setter sends it once more before storing it.
            int value = VolumeValue + 5;
            if (value > 100)
            {
                value = 100;
            }
            if (SetNngVolume(value))
            {
                VolumeValue = value;
            }
        }

        public void ReduceVolume()
        {
            // Volume falls in steps of 5, clamped to 0: 3 becomes 0.
            int value = VolumeValue - 5;
            if (value < 0)
            {
                value = 0;
            }
            if (SetNngVolume(value))
            {
                VolumeValue = value;
            }
        }

        public bool SetNngVolume(int volumeValue)
        {
            return PersonalizationAPI.SetVolumeValue(volumeValue);
        }

        public override void GoBack()
        {
            // Passes true to RaiseCloseRequest and does nothing else.
            RaiseCloseRequest(true);
        }

        private void SwitchTone()
        {
            if (PersonalizationAPI.SetPressureSwitchToneEnable(!SwitchToneEnable))
            {
                SwitchToneEnable = !SwitchToneEnable;
            }
        }
    }
}
