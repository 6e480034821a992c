// The host's part: what the engine does with the boot scene, then its frames until the game quits.
using MiteZa.TrustYourDoctor.Boostrap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;

// scenes are not written: each scene loaded alone gets the event system, with its input module, that every such scene of
// the game holds (the minigame scenes loaded beside it hold none)
SceneManager.sceneLoaded += (_, mode) => { if (mode == LoadSceneMode.Single) new GameObject("EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule)); };
var boot = new GameObject("Boostrap");
boot.AddComponent<SteamManager>();
boot.AddComponent<BoostrapComponent>();
EngineHost.RealTime = true;
EngineHost.Run();
