using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace TrustYourDoctor.Core.Settings
{
    /// <summary>
    /// Fills a TMP dropdown with the screen resolutions that match the current aspect ratio and
    /// refresh rate, sorted largest first. SetResolution applies a dropdown index and raises
    /// OnResolutionChanged with the width and height. SetSavedResolution selects the matching entry
    /// and applies it without raising the event. Initialize must run before either, because both
    /// read _filteredResolutions.
    /// </summary>
    public class SettingsResolution : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown resolutionDropdown;

        private Resolution[] _resolutions;
        private List<Resolution> _filteredResolutions;
    
        private float _currentRefreshRate;
        private int _currentResolutionIndex;

        public event Action<int, int> OnResolutionChanged;

        /// <summary>
        /// Float division: 1920x1080 gives about 1.778.
        /// </summary>
        private float Aspect(in Resolution res) => (float)res.width / res.height;

        public void Initialize()
        {
            var ratio = Aspect(Screen.currentResolution);
            // Keeps modes with the same width-to-height ratio as the current screen, for example
            // 2560x1440 alongside 1920x1080.
            _resolutions = Screen.resolutions.Where(r => Aspect(r) == ratio).ToArray();
            _filteredResolutions = new List<Resolution>();

            resolutionDropdown.ClearOptions();

            // Cast to float so both sides of the later comparison have the same precision.
            _currentRefreshRate = (float)Screen.currentResolution.refreshRateRatio.value;

            foreach (var resolution in _resolutions)
            {
                if ((float)resolution.refreshRateRatio.value == _currentRefreshRate)
                {
                    _filteredResolutions.Add(resolution);
                }
            }

            // Sorts by width descending, then height descending on ties: 1920x1200 comes before
            // 1920x1080.
            _filteredResolutions.Sort((Resolution a, Resolution b) =>
            {
                if (a.width == b.width)
                {
                    return b.height.CompareTo(a.height);
                }
                return b.width.CompareTo(a.width);
            });

            var options = new List<string>();
            for (var i = 0; i < _filteredResolutions.Count; i++)
            {
                var option = $"{_filteredResolutions[i].width.ToString()}x{_filteredResolutions[i].height.ToString()}";
                options.Add(option);

                if (_filteredResolutions[i].width == Screen.width &&
                    _filteredResolutions[i].height == Screen.height &&
                    (float)_filteredResolutions[i].refreshRateRatio.value == _currentRefreshRate)
                {
                    _currentResolutionIndex = i;
                }
            }

            resolutionDropdown.AddOptions(options);
            // The index is set to 0 here, so the first and largest entry is selected and applied.
            resolutionDropdown.value = _currentResolutionIndex = 0;
            resolutionDropdown.RefreshShownValue();
            SetResolution(_currentResolutionIndex);
        }

        public void SetResolution(int resolutionIndex)
        {
            var resolution = _filteredResolutions[resolutionIndex];
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode);
            OnResolutionChanged?.Invoke(resolution.width, resolution.height);
        }

        public void SetSavedResolution(int width, int height)
        {
            // Matches width and height only; the refresh rate was already filtered in Initialize.
            var ind = _filteredResolutions.FindIndex(r => r.width == width && r.height == height);

            resolutionDropdown.value = _currentResolutionIndex = ind;
            resolutionDropdown.RefreshShownValue();

            // Applies the saved size directly and does not raise OnResolutionChanged.
            Screen.SetResolution(width, height, Screen.fullScreenMode);
        }
    }
}
