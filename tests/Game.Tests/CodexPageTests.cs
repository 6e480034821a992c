/*
 * Exercises the codex book's widgets, first one at a time and then inside a running classic game.
 * StartCodex resets the fixture and brings up the globals, English localization, the event module
 * and the codex module. Before they start, it seeds the save with one unlocked page. Each widget
 * test builds its prefab hierarchy by hand with Ui, Tmp and Localized and fills serialized fields
 * through Fixture.With and Fixture.Set. It then gives the widget a context or data and checks its
 * texts, its pooled children and the events it raises on the codex book bus. The last test boots a
 * classic game whose office scene also gets a book view, built by OfficeWithBook.
 */
using System.Collections.Generic;
using System.Linq;
using com.MiteZa.Misc;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TMPro;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SanitySystem;
using TrustYourDoctor.Runtime.Symptoms;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.Runtime.UI.CodexPageWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CodexPageTests
    {
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        /// <summary>
        /// Looked up on every use, so it only works after StartCodex has added the event module.
        /// </summary>
        private static CodexBookEventBus Book => Game.GetModule<EventGameModule>().CodexBookEventBus;

        // the bootstrap's globals, localization in English, the event bus and the codex as a game mode starts them; the save
        // holds one unlocked page (7)
        private static IllnessCodexGameModule StartCodex()
        {
            Fixture.Reset();
            Fixture.StartGlobals();
            GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().SetLanguage(0);   // as the settings apply it
            // The page is seeded before Game.Start, so the codex already holds it. The contents
            // test finds it as the fifth line, shown as page 8.
            SaveUtils.SaveData.AddModule<CodexSaveModule>(false).dynamicallyAddedPages =
                new SerializableDictionary<string, int> { { "StethoscopeSymptomsPage", 7 } };
            Game.AddModule<EventGameModule>();
            var codex = Game.AddModule<IllnessCodexGameModule>();
            Game.Start();
            return codex;
        }

        /// <summary>
        /// Makes a RectTransform object. Its active state is set before it is parented, and without
        /// a parent it stays at the scene root.
        /// </summary>
        private static GameObject Ui(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(active);
            if (parent) go.transform.SetParent(parent);
            return go;
        }

        private static TextMeshProUGUI Tmp(string name, Transform parent = null, bool active = true) =>
            Ui(name, parent, active).AddComponent<TextMeshProUGUI>();

        // a localized text with its font key, as its prefab holds it
        private static LocalizedText Localized(string name, Transform parent, bool active = true)
        {
            var text = Tmp(name, parent, active).gameObject.AddComponent<LocalizedText>();
            Fixture.Set(text, "localizedFont", new LocalizedFont { key = "Text" });
            return text;
        }

        /// <summary>
        /// Sends a left-button pointer click straight to the button, which raises its onClick the
        /// way a real click would.
        /// </summary>
        private static void Click(Button button) =>
            button.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });

        [Fact]
        public void ContentsPageListsThePagesAfterItShowsBookmarksAndALineClickedTurnsToItsPage()
        {
            var codex = StartCodex();
            // the line prefab: its button, title, page number and bookmark icon
            var lineObject = Ui("Line", null, false);
            // The line is made inactive because it serves as the pool's template, so its
            // components do not wake until copies of it are activated.
            var line = lineObject.AddComponent<ContentPageButton>();
            Fixture.With(line, ("button", lineObject.AddComponent<Button>()),
                ("title", Localized("Title", line.transform)),
                ("pageNumberText", Tmp("Number", line.transform)), ("bookmarkIconText", Tmp("Icon", line.transform)));
            var pool = new Pool<ContentPageButton>();
            // The pool takes the inactive line as its template and places copies under a "Lines"
            // object.
            Fixture.Set(pool, "poolInfo", new Pool<ContentPageButton>.PoolInfo(line, Ui("Lines").transform));
            var page = Scenes.Make<ContentPageWidget>("ContentsPage", ("pageIndexText", Tmp("Index")),
                ("paperImage", Ui("Paper").AddComponent<Image>()), ("contentButtonsPool", pool));
            var updated = new List<int>();
            // Records every page index for which the book asks a redraw.
            Book.OnPageUpdated += updated.Add;

            // the page camera hands the page its context
            page.ContextObject = codex.GetPage(2).pageContext;
            // The page with index 2 shows "3", so the number shown is the index plus one.
            Assert.Equal("3", page.pageIndexText.text);
            // The lines cover the pages after the contents page, indices 3 to 7. The fifth line is
            // the seeded page 7, shown as "8" with its localized title.
            Assert.Equal(new[] { 3, 4, 5, 6, 7 }, pool.used.Select(b => b.Page));
            Assert.Equal("8", Fixture.Field<TMP_Text>(pool.used[4], "pageNumberText").text);
            Assert.Equal("Stethoscope symptoms", Fixture.Field<LocalizedText>(pool.used[4], "title").TextComponent.text);

            // a page unlocked while playing gets its line; the lines are rebuilt, not added again
            Assert.True(codex.AddPageDynamic("MagnifierSymptomsPage_1"));
            // The dynamically added page becomes index 8 and gets its own line at the end.
            Assert.Equal(new[] { 3, 4, 5, 6, 7, 8 }, pool.used.Select(b => b.Page));
            // Only active objects are found, so the inactive template is not counted. Six lines
            // mean the rebuild reused its buttons rather than adding a second set.
            Assert.Equal(6, Object.FindObjectsOfType<ContentPageButton>().Length);

            // a bookmark's icon shows on its page's line only while bookmarks are highlighted
            GameObject Icon(int p) => Fixture.Field<TMP_Text>(pool.used.Single(b => b.Page == p), "bookmarkIconText").gameObject;
            // A bookmark added while bookmarks are not highlighted leaves its page's icon hidden.
            Book.InvokeBookmarkAdded(5, "leaf");
            Assert.False(Icon(5).activeSelf);
            updated.Clear();
            // Turning highlighting on shows the icon of page 5 as a sprite tag named after the
            // bookmark. Page 6 has no bookmark, so its icon stays hidden.
            Game.GetModule<EventGameModule>().InputsEventBus.InvokeHighlightBookmarks(true);
            Assert.True(Icon(5).activeSelf);
            Assert.Equal("<sprite name=\"leaf\">", Icon(5).GetComponent<TMP_Text>().text);
            Assert.False(Icon(6).activeSelf);
            // The redraw request for the contents page (index 2) is only seen after a frame has
            // passed.
            EngineHost.Step();
            Assert.Contains(2, updated);
            // Removing the bookmark hides its icon even though highlighting is still on.
            Book.InvokeBookmarkRemoved(5);
            Assert.False(Icon(5).activeSelf);

            var clicked = new List<int>();
            Book.OnBookmarkClicked += clicked.Add;
            // Clicking the line for page 6 raises OnBookmarkClicked with 6; this is the event the
            // line uses to turn the book.
            Click(Fixture.Field<Button>(pool.used.Single(b => b.Page == 6), "button"));
            Assert.Equal(new[] { 6 }, clicked);
        }

        [Fact]
        public void CategoryPageListsTheSymptomsOfEachCategoryOfItsHealthType()
        {
            var codex = StartCodex();
            Scenes.ClassicTreatment();   // the classic mode's shipped symptoms, loaded as the mode starts its treatment

            // the page with its block template: icon, name, tutorial note and the symptom line template
            var blocks = Ui("Blocks");
            // The block template sits inactive inside the container, which is why it is filtered
            // out of the shown blocks below.
            var template = Ui("Block", blocks.transform, false).AddComponent<CategorySymptomsBlock>();
            Fixture.With(template, ("icon", Ui("Icon", template.transform).AddComponent<Image>()), ("categoryNameText", Tmp("Name", template.transform)),
                ("tutorialText", Tmp("Note", template.transform)), ("titleTemplate", Tmp("Symptom", template.transform, false)));
            var page = Scenes.Make<CategorySymptomsPage>("CategorySymptoms", ("paperImage", Ui("Paper").AddComponent<Image>()),
                ("pageIndexText", Tmp("Index")), ("title", Tmp("Title")), ("tutorialText", Tmp("Note", blocks.transform)),
                ("categorySymptomBlocksContainer", blocks.GetComponent<RectTransform>()), ("categorySymptomsBlockTemplate", template));
            // Page 4 with the Vital health type, set directly rather than taken from the codex.
            page.ContextObject = new CategorySymptomsPageInfo.CategorySymptomsPageContext { Page = 4, healthType = IllnessHealthType.Vital };

            Assert.Equal("Vital", Fixture.Field<TMP_Text>(page, "title").text);
            // For page 4 the paper image is mirrored, with an x scale of -1.
            Assert.Equal(-1, Fixture.Field<Image>(page, "paperImage").rectTransform.localScale.x);
            var shown = blocks.GetComponentsInChildren<CategorySymptomsBlock>().Where(b => b != template).ToArray();
            // The Vital type shows two category blocks, Sanguine and Phlegmatic, and each lists
            // one symptom line.
            Assert.Equal(new[] { "Sanguine", "Phlegmatic" }, shown.Select(b => Fixture.Field<TMP_Text>(b, "categoryNameText").text));
            string[] Lines(Component block) => block.GetComponentsInChildren<TMP_Text>().Where(t => t.name.StartsWith("Symptom")).Select(t => t.text).ToArray();
            Assert.Equal(new[] { "Red cheeks", "Pale skin" }, shown.Select(b => Lines(b).Single()));
            // no tutorial notes shipped: the notes stay hidden, the page's note after the blocks
            Assert.False(Fixture.Field<TMP_Text>(page, "tutorialText").gameObject.activeSelf);
            // The page's tutorial note is moved to be the last child of the blocks container,
            // after every block.
            Assert.Equal(blocks.transform.childCount - 1, Fixture.Field<TMP_Text>(page, "tutorialText").transform.GetSiblingIndex());

            // a list view on a codex page lists one category's symptoms and asks its page to be redrawn
            var codexPage = Scenes.Make<CodexPageWidget>("Page", ("pageIndexText", Tmp("Index")), ("paperImage", Ui("Paper").AddComponent<Image>()));
            codexPage.ContextObject = codex.GetPage(5).pageContext;
            // The list object stays inactive until its fields are filled, so its components only
            // wake once they have everything they need.
            var listObject = Ui("List", codexPage.transform, false);
            var list = listObject.AddComponent<CategorySymptomsListView>();
            var lineTemplate = Localized("Line", listObject.transform, false);
            Fixture.With(list, ("illnessCategory", Resources.Load<IllnessCategory>("Illnesses/Sanguine")), ("container", listObject.GetComponent<RectTransform>()), ("textTemplate", lineTemplate));
            listObject.SetActive(true);
            var updated = new List<int>();
            Book.OnPageUpdated += updated.Add;
            // One frame fills the list with Sanguine's only symptom.
            EngineHost.Step();
            var listed = listObject.GetComponentsInChildren<TMP_Text>().Where(t => t.gameObject != lineTemplate.gameObject).Select(t => t.text).ToArray();
            Assert.Equal(new[] { "Red cheeks" }, listed);
            // A further frame passes before the redraw request for page 5 has been seen.
            EngineHost.Step();
            Assert.Contains(5, updated);
        }

        [Fact]
        public void ASymptomFilterButtonTogglesItsSymptomAndShowsItBoldWhileFiltered()
        {
            var codex = StartCodex();
            var (fever, chills) = (Resources.Load<Symptom>("Illnesses/Symptoms/Fever"), Resources.Load<Symptom>("Illnesses/Symptoms/Chills"));
            SymptomCodexFilterButton Filter(Symptom symptom)
            {
                // Each call makes a fresh button, which is how the test later stands in for a new
                // page's button.
                var filter = Scenes.Make<SymptomCodexFilterButton>("Filter", ("button", Ui("Button").AddComponent<Button>()), ("symptomNameText", Tmp("Name")));
                filter.SetData(symptom);
                return filter;
            }
            TMP_Text Name(SymptomCodexFilterButton filter) => Fixture.Field<TMP_Text>(filter, "symptomNameText");
            var (feverFilter, chillsFilter) = (Filter(fever), Filter(chills));
            // A frame passes before the symptom name is checked.
            EngineHost.Step();
            Assert.Equal("Fever", Name(feverFilter).text);

            Click(Fixture.Field<Button>(feverFilter, "button"));
            // The click adds fever to the model's filter. Only the filtered symptom's button turns
            // bold, and chills stays normal.
            Assert.Equal(new[] { fever }, codex.IllnessCodexModel.filteredSymptoms);
            Assert.Equal((FontStyles.Bold, FontStyles.Normal), (Name(feverFilter).fontStyle, Name(chillsFilter).fontStyle));

            // after a page turn a new button for a filtered symptom shows it bold at once
            Assert.Equal(FontStyles.Bold, Name(Filter(fever)).fontStyle);

            // A second click removes fever from the filter and sets its button back to normal.
            Click(Fixture.Field<Button>(feverFilter, "button"));
            Assert.Empty(codex.IllnessCodexModel.filteredSymptoms);
            Assert.Equal(FontStyles.Normal, Name(feverFilter).fontStyle);
        }

        [Fact]
        public void ACodexPageAnomalyShowsTheAnomalyImagesOfItsPageAndHidesThemWhenItEnds()
        {
            var codex = StartCodex();
            var fixedCamera = new GameObject("GameCamera").AddComponent<FixedCamera>();
            fixedCamera.unityCamera = fixedCamera.gameObject.AddComponent<Camera>();
            // A camera module with this fixed camera is added to the running modules after
            // Game.Start.
            Fixture.Set(Game.AddModule<CameraModule>(), "gameCamera", fixedCamera);

            // the allergies page's prefab (kept among the inactive prefabs): an anomaly page with one image
            var prefab = Ui("AllergiesPage", Ui("Prefabs", null, false).transform, false);
            // The prefab hangs under an inactive "Prefabs" object, so even once it is set active
            // its components do not wake; only the copies made from it do.
            var widget = prefab.AddComponent<AnomalyCodexPageWidget>();
            var image = Ui("Image", prefab.transform).AddComponent<CodexAnomalyImage>();
            // Two separate sprites let Assert.Same tell the normal image from the anomaly image.
            var (normal, anomaly) = (Sprite.Create(null, default, default), Sprite.Create(null, default, default));
            Fixture.With(image, ("image", image.gameObject.AddComponent<Image>()), ("normalSprite", normal), ("anomalySprite", anomaly));
            Fixture.With(widget, ("pageIndexText", Tmp("Index", prefab.transform)), ("paperImage", Ui("Paper", prefab.transform).AddComponent<Image>()),
                ("anomalyImages", new[] { image }));
            prefab.SetActive(true);
            // Only the AllergiesPage entry is swapped for this prefab; every other widget entry is
            // kept as it was.
            Fixture.Set(codex.codexPagesUIDatabase, "widgetInfos", codex.codexPagesUIDatabase.widgetInfos
                .Select(w => w.key == "AllergiesPage" ? new WidgetInfo { key = w.key, widgetPrefab = widget } : w).ToArray());

            var provider = ScriptableObject.CreateInstance<CodexPageAnomaly>();
            Fixture.Set(provider, "pages", new[] { "AllergiesPage" });
            var controller = provider.GetAnomalyController();
            var results = new List<AnomalyEndResult>();
            // The callback reports Success before any frame runs, and the page's image already
            // shows the anomaly sprite.
            controller.BeginActivationProcess(results.Add);
            // Page index 6 is built from the swapped prefab and shows "7"; the image checked
            // belongs to that page, not to the prefab.
            var page = codex.GetPage(6).View;
            var shown = page.GetComponentInChildren<CodexAnomalyImage>();
            Assert.Equal(new[] { AnomalyEndResult.Success }, results);
            Assert.Same(anomaly, Fixture.Field<Image>(shown, "image").sprite);
            Assert.Equal("7", page.pageIndexText.text);

            // Hide puts the normal sprite back on the same image.
            controller.Hide();
            Assert.Same(normal, Fixture.Field<Image>(shown, "image").sprite);
        }

        // the office (its event system, camera point, door, path and shelves) and its book: the view with its paper prefab and bookmarks
        private static void OfficeWithBook(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            Scenes.EventSystemAndCameraPoint(scene, mode);
            if (scene.buildIndex != 2) return;
            Scenes.DoorAndPath();
            Scenes.Shelves();
            // The paper view needs an Animator and a skinned mesh child with three materials,
            // named Edge, Front and Back, found by shader name.
            var paper = new GameObject("Paper", typeof(Animator)).AddComponent<CodexPageView>();
            var mesh = new GameObject("Mesh").AddComponent<SkinnedMeshRenderer>();
            mesh.transform.SetParent(paper.transform);
            mesh.sharedMaterials = new[] { "Edge", "Front", "Back" }.Select(n => new Material(Shader.Find(n))).ToArray();
            Fixture.With(paper, ("animator", paper.GetComponent<Animator>()), ("meshRenderer", mesh));
            var book = new GameObject("Book");
            // The book stays inactive while its fields are filled and is activated last. This way
            // the view and the bookmarks controller wake with their references, each to the other,
            // already set.
            book.SetActive(false);
            var (view, bookmarks) = (book.AddComponent<IllnessCodexView>(), book.AddComponent<BookmarksController>());
            Fixture.With(view, ("paperPrefab", paper), ("papersContainer", book.transform), ("changePageTime", 0.1f), ("bookmarksController", bookmarks));
            Fixture.Set(bookmarks, "codexView", view);
            book.SetActive(true);
        }

        [Fact]
        public void InANewClassicGameTheContentsPageTurnsToAClickedPageWhoseSymptomFilterNarrowsTheBookToItsIllnesses()
        {
            Fixture.StartClassicGame(OfficeWithBook);
            EngineHost.RunFrames(5);
            var codex = Game.GetModule<IllnessCodexGameModule>();
            var view = Object.FindObjectOfType<IllnessCodexView>();

            // the contents page lists the pages after it; its line of page 5 turns the book to the spread (4, 5)
            var lines = codex.GetPage(2).View.GetComponentsInChildren<ContentPageButton>();
            // In a new classic game nothing was added dynamically, so the contents page lists only
            // pages 3 to 6.
            Assert.Equal(new[] { 3, 4, 5, 6 }, lines.Select(l => l.Page));
            Assert.Equal("Vital medicine symptoms", Fixture.Field<LocalizedText>(lines[1], "title").TextComponent.text);
            // The line for page 5 is clicked, and 60 frames let the 0.1 turn finish on the spread
            // (4, 5).
            Click(Fixture.Field<Button>(lines[2], "button"));
            EngineHost.RunFrames(60);
            Assert.Equal(new Vector2Int(4, 5), view.CurrentPages);
            // the humors page turned past holds the wheel of the four humors' nine doses
            Assert.Equal(36, codex.GetPage(3).View.GetComponentsInChildren<HumorsCircleDoseButton>().Length);

            // the illnesses of both symptom pages, each listing its symptoms as filter buttons
            var illnesses = new[] { 4, 5 }.SelectMany(p => codex.GetPage(p).View.GetComponentsInChildren<CategorySymptomsListView>()).ToArray();
            string Shown() => string.Join(" ", illnesses.Where(i => i.gameObject.activeSelf).Select(i => i.IllnessCategory.name));
            Assert.Equal("Sanguine Phlegmatic Choleric Melancholic", Shown());
            var redCheeks = illnesses[0].GetComponentsInChildren<SymptomCodexFilterButton>().Single();
            Assert.Equal("Red cheeks", Fixture.Field<TMP_Text>(redCheeks, "symptomNameText").text);

            // Filtering by red cheeks leaves only Sanguine shown, and a second click brings all
            // four back.
            Click(Fixture.Field<Button>(redCheeks, "button"));
            Assert.Equal("Sanguine", Shown());
            Click(Fixture.Field<Button>(redCheeks, "button"));
            Assert.Equal("Sanguine Phlegmatic Choleric Melancholic", Shown());
        }
    }
}
