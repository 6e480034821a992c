/*
 * WeatherInfo is an asset describing one weather: key, icon, localized title and optional lighting
 * and environment prefabs. WeatherModule loads every WeatherInfo from the Resources folder
 * "Weather" on Start and listens to day state changes. At night it destroys the objects it
 * spawned. In the morning it takes the current day's calendar weather, or a random loaded one if
 * the calendar has none, and instantiates that weather's prefabs. End removes the listener.
 */
using UnityEngine;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameVariables;
using DayTime = TrustYourDoctor.Core.DayTime;

namespace TrustYourDoctor.Runtime.Weather
{
    [CreateAssetMenu(fileName = "New WeatherInfo", menuName = "Game/WeatherInfo")]
    public class WeatherInfo : ScriptableObject
    {
        public string weatherKey;
        public Sprite weatherIcon;
        public LocalizedField weatherTitle;
        public GameObject lightingPrefab;
        public GameObject environmentPrefab;
    }
}

namespace TrustYourDoctor.Runtime.Weather
{
    public class WeatherModule : GameModule
    {
        private WeatherInfo[] _weatherInfos;
        private GameObject _currentWeatherLighting;
        private GameObject _currentWeatherEnvironment;

        private WeatherInfo _currentWeatherInfo;

        /// <summary>
        /// Null until the first morning, then the weather picked most recently.
        /// </summary>
        public WeatherInfo CurrentWeatherInfo => _currentWeatherInfo;

        public override void Start()
        {
            // These assets supply the random fallback when the calendar names no weather for the
            // day.
            _weatherInfos = Resources.LoadAll<WeatherInfo>("Weather");
            var eventBus = GameModulesHandler.GameModules.GetModule<EventsBus.EventGameModule>();
            eventBus.DayFlowEventsBus.OnDayStateChanged += OnDayStateChanged;

        }

        public override void End()
        {
            var eventBus = GameModulesHandler.GameModules.GetModule<EventsBus.EventGameModule>();
            eventBus.DayFlowEventsBus.OnDayStateChanged -= OnDayStateChanged;
        }

        private void OnDayStateChanged(DayTime.DayState argDayState)
        {
            // At night the spawned objects are destroyed. The fields keep their references, but
            // Unity's null check treats destroyed objects as false.
            if (argDayState is DayTime.NightState)
            {
                if (_currentWeatherLighting)
                    Object.Destroy(_currentWeatherLighting);
                if (_currentWeatherEnvironment)
                    Object.Destroy(_currentWeatherEnvironment);
            }
            
            if (argDayState is DayTime.MorningState)
            {
                var globalGameVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
                var storyModule = GameModulesHandler.GameModules.GetModule<StorySystem.GameStoryModule>();

                var dayEvents = storyModule.dayCalendar.GetDayNodes(globalGameVariablesModule.GetCurrentDay());
                // Weather assigned in the calendar takes priority over a random pick.
                _currentWeatherInfo = dayEvents.weather ? dayEvents.weather : _weatherInfos.GetRandom();
                
                // Either prefab may be left empty, and only the assigned ones are spawned.
                if(_currentWeatherInfo.lightingPrefab)
                    _currentWeatherLighting = Object.Instantiate(_currentWeatherInfo.lightingPrefab);
                if (_currentWeatherInfo.environmentPrefab)
                    _currentWeatherEnvironment = Object.Instantiate(_currentWeatherInfo.environmentPrefab);
            }
        }
    }
}
