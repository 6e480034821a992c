using System.Linq;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TMPro;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.Runtime.UI.CodexPageWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    public class MinigameTests
    {
        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // a prefab: kept under an inactive root, out of the running scene
        private static GameObject Template(string name, params System.Type[] components)
        {
            var root = new GameObject("Prefabs");
            root.SetActive(false);
            return Child(root, name, components);
        }

        private static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform);
            return go;
        }

        private class Page : CodexPageInfo.PageContext { }

        [Fact]
        public void HumorsWheelMakesItsDoseButtonsTurnsToTheScrolledDoseWrappingAndStaysPutWhenLocked()
        {
            Fixture.Reset();
            new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            var events = Game.AddModule<EventGameModule>();
            Game.Start();
            Game.AddModule<VisitorModule>();
            Game.AddModule<IllnessCodexGameModule>();
            var updated = 0;
            var scrolled = 0;
            events.CodexBookEventBus.OnPageUpdated += _ => updated++;
            events.CodexBookEventBus.OnHumorCircleScroll += () => scrolled++;

            // the codex's humors page: the wheel, its dose buttons made from a template, two humors of nine doses
            var page = new GameObject("HumorsPage", typeof(RectTransform)).AddComponent<CodexPageWidget>();
            Set(page, "_pageContext", new Page { Page = 3 });
            var wheel = Child(page.gameObject, "Wheel", typeof(RectTransform), typeof(Image));
            wheel.SetActive(false);
            var humors = Child(wheel, "Humors", typeof(RectTransform)).GetComponent<RectTransform>();
            var block = Child(wheel, "Block", typeof(RectTransform));
            block.SetActive(false);
            var template = Template("Dose", typeof(RectTransform), typeof(Image)).AddComponent<HumorsCircleDoseButton>();
            Set(template, "doseText", Child(template.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            Set(template, "highlight", Child(template.gameObject, "Highlight", typeof(RectTransform)).AddComponent<Image>());
            var categories = new[] { "Sanguine", "Choleric" }.Select(n => Resources.Load<IllnessCategory>("Illnesses/" + n)).ToArray();
            var creator = With(Child(wheel, "Buttons", typeof(RectTransform)).AddComponent<HumorsButtonCreator>(),
                ("buttonTemplate", template), ("parent", humors), ("count", 18), ("step", 20f), ("IllnessCategories", categories));
            var circle = With(wheel.AddComponent<HumorsCircle>(), ("buttonsContainer", creator), ("humors", humors),
                ("fullPaperRaycastBlock", block.GetComponent<RectTransform>()), ("startOffset", 10f), ("step", 20f));
            wheel.SetActive(true);
            EngineHost.RunFrames(10);
            var doses = humors.GetComponentsInChildren<HumorsCircleDoseButton>();
            Assert.Equal(new[] { "Sanguine_1", "Sanguine_9", "Choleric_1", "Choleric_9" }, new[] { 0, 8, 9, 17 }.Select(i => doses[i].name));
            Assert.Equal("9", Field<TextMeshProUGUI>(doses[17], "doseText").text);
            Assert.Equal(350f, humors.localEulerAngles.z, 2);
            Assert.True(updated > 0);

            void Scroll(float delta)
            {
                circle.OnScroll(new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, delta) });
                EngineHost.RunFrames(10);
            }
            // one notch down from the first dose wraps round to the last
            Scroll(-1);
            Assert.Equal((17, 1), (circle.CurrentValue, scrolled));
            Assert.Equal(17 * 20f - 10f, humors.localEulerAngles.z, 2);
            Scroll(1);
            Assert.Equal((0, 2), (circle.CurrentValue, scrolled));
            // a locked wheel (the story locks it) ignores the scroll
            circle.LockCircle(true);
            Assert.False(circle.CanInteract());
            Scroll(1);
            Assert.Equal((0, 2), (circle.CurrentValue, scrolled));
        }
    }
}
