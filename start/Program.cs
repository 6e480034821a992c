// The host's part: what the engine does with the boot scene, then its frames until the game quits.
using MiteZa.TrustYourDoctor.Boostrap;
using UnityEngine;

var boot = new GameObject("Boostrap");
boot.AddComponent<SteamManager>();
boot.AddComponent<BoostrapComponent>();
EngineHost.RealTime = true;
EngineHost.Run();
