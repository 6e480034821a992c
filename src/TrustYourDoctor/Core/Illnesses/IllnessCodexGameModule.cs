/*
 * Game module that owns the illness codex: it builds the fixed pages 0–6, appends pages unlocked
 * in saved data, and answers page lookups by index or key. It also turns player actions on the
 * open spread into model changes: clicks flip pages, pointer enter, move and exit hand book input
 * to the page under the cursor, and a zoom request switches the input profile while the camera is
 * focused on the book. Start must run before any page or model use, since it creates the model,
 * loads the UI database and builds the plugged-in page table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using MiteZa.SaveSystem;

namespace TrustYourDoctor.Core.Illnesses
{
    public class IllnessCodexGameModule : GameModule
    {
        [SerializeField] private IllnessCodexModel illnessCodexModel;
        public IllnessCodexModel IllnessCodexModel => illnessCodexModel;
        
        /// <summary>
        /// Keyed by page index. As long as pages enter only through this module, keys stay
        /// 0..PagesCount-1, which the public AddPageDynamic relies on to pick a free key.
        /// </summary>
        public readonly Dictionary<int, CodexPageInfo> codexPages = new Dictionary<int, CodexPageInfo>();
        public UIDatabase         codexPagesUIDatabase;
        public CodexTutorial      codexTutorial;

        /// <summary>
        /// Read by the flip methods: a positive value blocks flipping left, a negative one blocks
        /// flipping right, and zero allows both.
        /// </summary>
        public int lastChangeSide;
        
        public bool canChangePage = true;
        public bool isHumorsCircleInteractable = true;
        
        public Dictionary<string, int> PluggedInPages => pluggedInPages;
        /// <summary>
        /// Page name to index for dynamically added pages; used to skip duplicates and to raise
        /// refresh events.
        /// </summary>
        private Dictionary<string, int> pluggedInPages;
        /// <summary>
        /// Page currently receiving book input, so moving onto another page can end input on the
        /// old one first.
        /// </summary>
        private CodexPageInfo currentInputPage;
        
        public int PagesCount => codexPages.Count;
        
        public override void Start() {
            codexPagesUIDatabase = Resources.Load<UIDatabase>("CodexUIDatabase");
            codexTutorial = Resources.Load<CodexTutorial>("CodexTutorial");
            // The UI database is loaded before any page is added, because AddPageDynamic looks
            // widgets up in it; static pages come first so dynamic ones are numbered from 7.
            illnessCodexModel = new IllnessCodexModel();
            InitializeCodexPages();
            LoadDynamicallyAddedPages();
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnTryZoomIn += TryZoomOnBook;
        }

        private void TryZoomOnBook() {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            // Zoom requests are acted on only while the camera focuses on the book.
            if (cameraModule.CurrentFocusType != FixedCamera.FocusPointsType.Book) {
                return;
            }
            
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.SetInputProfile<CameraZoomInputProfile>();
        }

        private void LoadDynamicallyAddedPages() {
            var saveModule = SaveUtils.SaveData.GetModule<CodexSaveModule>();
            var pages = saveModule.dynamicallyAddedPages;
            
            // An empty table is still created so later AddPageDynamic and RefreshAllPagesManual
            // calls do not meet null.
            if (pages == null || pages.Count == 0) {
                pluggedInPages = new Dictionary<string, int>();
                return;
            }
            
            pluggedInPages = new Dictionary<string, int>(pages.Count);

            // Each saved key is appended at the current end through AddPageDynamic; a key whose
            // widget is missing is logged and skipped.
            foreach (var (key, pageIndex) in pages) {
                if (!PageCompatibilityCheck(key, pageIndex)) {
                    continue;
                }
                
                AddPageDynamic(key);
            }

            bool PageCompatibilityCheck(string key, int pageIndex) {
                // The key "ToolSymptomsPage" is not added itself; four pages are appended in its
                // place in the order listed, each skipped if already present.
                if (key == "ToolSymptomsPage") {
                    AddPageDynamic("MagnifierSymptomsPage_1");
                    AddPageDynamic("MagnifierSymptomsPage_2");
                    AddPageDynamic("MagnifierSymptomsPage_3");
                    AddPageDynamic("StethoscopeSymptomsPage");
                    return false;
                }
                return true;
            }
        }

        public override void End() {
            // Dispose frees only each page's render texture before the table is emptied.
            foreach (var (_, value) in codexPages) {
                value.Dispose();
            }
            codexPages.Clear();
        }

        /// <summary>
        /// Each block takes codexPages.Count as its index, so pages get 0–6 in the order written
        /// and reordering blocks renumbers them.
        /// </summary>
        private void InitializeCodexPages() {
            // 0
            {
                var page = new StaticPage("AuthorPage")
                {
                    pageContext = new StaticPage.StaticPageContext()
                    {
                        Page = codexPages.Count,
                        Key = "Codex/Pages/AuthorPage",
                    }
                };
                codexPages.Add(codexPages.Count, page);
            }
            
            // 1
            {
                var page = new StaticPage("AboutCodexPage")
                {
                    pageContext = new StaticPage.StaticPageContext()
                    {
                        Page = codexPages.Count,
                        Key = "Codex/Pages/AboutCodexPage",
                    }
                };
                codexPages.Add(codexPages.Count, page);
            }
            
            // 2
            {
                var page = new StaticPage("ContentsPage")
                {
                    pageContext = new StaticPage.StaticPageContext()
                    {
                        Page = codexPages.Count,
                        Key = "Codex/Pages/ContentsPage"
                    }
                };
                codexPages.Add(codexPages.Count, page);
            }
            
            // 3
            {
                var page = new StaticPage("FourHumorsAndMedicationsPage")
                {
                    pageContext = new StaticPage.StaticPageContext()
                    {
                        Page = codexPages.Count,
                        Key = "Codex/Pages/FourHumorsAndMedicationsPage"
                    }
                };
                codexPages.Add(codexPages.Count, page);
            }
            
            // 4
            {
                var page = new StaticPage("VitalMedicineSymptomsPage")
                {
                    pageContext = new StaticPage.StaticPageContext()
                    {
                        Page = codexPages.Count,
                        Key = "Codex/Pages/VitalMedicineSymptomsPage"
                    }
                };
                codexPages.Add(codexPages.Count, page);
            }
            
            // 5
            {
                var page = new StaticPage("DigestiveMedicineSymptomsPage")
                {
                    pageContext = new StaticPage.StaticPageContext()
                    {
                        Page = codexPages.Count,
                        Key = "Codex/Pages/DigestiveMedicineSymptomsPage"
                    }
                };
                codexPages.Add(codexPages.Count, page);
            }
            
            // 6
            {
                var page = new StaticPage("AllergiesPage")
                {
                    pageContext = new StaticPage.StaticPageContext()
                    {
                        Page = codexPages.Count,
                        Key = "Codex/Pages/AllergiesPage"
                    }
                };
                codexPages.Add(codexPages.Count, page);
            }
        }

        public void RefreshAllPagesManual() {
            var codexBookEventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus;
            
            foreach (var (page, _) in codexPages)
            {
                // Each PageUpdated event makes the CodexPageCamera rendering that index draw
                // again.
                codexBookEventBus.InvokePageUpdated(page);
            }
            
            foreach (var (_, page) in pluggedInPages)
            {
                codexBookEventBus.InvokePageUpdated(page);
            }
        }

        /// <summary>
        /// Appends at PagesCount, e.g. with only the 7 static pages the first added page becomes
        /// index 7.
        /// </summary>
        public bool AddPageDynamic(string pageName) => AddPageDynamic(pageName, PagesCount);

        private bool AddPageDynamic(string pageName, int pageIndex)
        {
            // Returns false only when the UI database has no widget of that name.
            if (!codexPagesUIDatabase.TryGetWidgetInfo(pageName, out var info))
            {
                Debug.LogError("Failed to give codex page "+pageName+": widget not found");
                return false;
            }

            // An already added page counts as success and changes nothing.
            if (pluggedInPages.ContainsKey(pageName))
            {
                Debug.Log("Page already given: "+pageName);
                return true;
            }
            
            var page = new StaticPage(pageName)
            {
                pageContext = new StaticPage.StaticPageContext()
                {
                    Page = pageIndex,
                    Key = "Codex/Pages/"+pageName,
                }
            };
            
            // Dictionary.Add throws if pageIndex is already taken.
            codexPages.Add(pageIndex, page);
            pluggedInPages.Add(pageName, pageIndex);
            // Raised only when a new page was actually added.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokeDynamicPageAdded();
            
            
            return true;
        }

        public CodexPageInfo GetPage(int argPage)
        {
            if (!codexPages.TryGetValue(argPage, out var codexPageInfo))
            {
                return null;
            }
            return codexPageInfo;
        }
        
        public bool TryGetPage(int argPage, out CodexPageInfo outCodexPageInfo)
        {
            codexPages.TryGetValue(argPage, out outCodexPageInfo);
            // False both for a missing index and for an index stored with a null page.
            return outCodexPageInfo != null;
        }

        public int PageOf(string pageKey)
        {
            // Matches the full key case-insensitively, e.g. "codex/pages/allergiespage" gives 6;
            // returns -1 when no page matches.
            var codexPageInfo = codexPages.Values.FirstOrDefault(page => page.pageContext.Key.Equals(pageKey, StringComparison.OrdinalIgnoreCase));
            return codexPageInfo?.pageContext.Page ?? -1;
        }
        
        public void FlipToLeft()
        {
            if (!canChangePage)
            {
                return;
            }
            
            // lastChangeSide > 0 blocks a left flip; the model's SetPreviousPage also stops at the
            // first spread.
            if (lastChangeSide > 0)
            {
                return;
            }
            
            Debug.Log("Flip to Left");
            illnessCodexModel.SetPreviousPage();
        }

        public void FlipToRight()
        {
            if (!canChangePage)
            {
                return;
            }

            // lastChangeSide < 0 blocks a right flip; the model's SetNextPage also stops when no
            // further left page exists.
            if (lastChangeSide < 0)
            {
                return;
            }
            
            Debug.Log("Flip to Right");
            illnessCodexModel.SetNextPage();
        }

        public void MouseEnter(CodexPaperSide argPageSide)
        {
            // A side whose int value is 0 reads the spread's x page, any other side its y page.
            var page = (int)argPageSide == 0 ? illnessCodexModel.activePages.x : illnessCodexModel.activePages.y;

            CodexPageInfo pageInfo = GetPage(page);

            if (pageInfo == null)
            {
                return;
            }
            pageInfo.StartInput();
            currentInputPage = pageInfo;
        }

        public void MouseExit(CodexPaperSide argPageSide)
        {
            var page = (int)argPageSide == 0 ? illnessCodexModel.activePages.x : illnessCodexModel.activePages.y;

            CodexPageInfo pageInfo = GetPage(page);

            // Without a page object, book input is turned off directly through the input module.
            if (pageInfo == null)
            {
                GameModulesHandler.GlobalModules.GetModule<InputModule>().CompositeInput.DeactivateBookInputModule();
                return;
            }

            pageInfo.EndInput();
            // Clears the tracker only if it points at this page, so leaving one side does not
            // forget input running on the other.
            if (currentInputPage == pageInfo)
            {
                currentInputPage = null;
            }
        }

        public void UpdatePointerPosition(CodexPaperSide argPageSide, Vector2 argTextureCoordinates)
        {
            var page = (int)argPageSide == 0 ? illnessCodexModel.activePages.x : illnessCodexModel.activePages.y;

            var pageInfo = GetPage(page);

            if (pageInfo == null)
            {
                MouseExit(argPageSide);
                return;
            }
            
            // Moving onto a different page ends input on the previous one before starting it here,
            // so one tracked page holds input.
            if (pageInfo != currentInputPage)
            {
                currentInputPage?.EndInput();
                currentInputPage = null;
                MouseEnter(argPageSide);
            }

            pageInfo.UpdatePointerPosition(argTextureCoordinates);
        }
        
        public void ProcessClick(CodexPaperSide argPageSide) {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            
            // Clicks over page UI are left to the widgets and never flip.
            if (inputModule.CompositeInput.bookInputModule.pointerIsOverUI) {
                return;
            }
            
            switch (argPageSide) {
                case CodexPaperSide.Left:
                    FlipToLeft();
                    break;
                case CodexPaperSide.Right:
                    FlipToRight();
                    break;
            }
        }

        public bool CanSwitchToNextPage(CodexPaperSide argPageSide)
        {
            switch (argPageSide)
            {
                case CodexPaperSide.Left:
                    // Left needs both pages above 0, i.e. the spread is not the first one.
                    return illnessCodexModel.activePages.x > 0 && illnessCodexModel.activePages.y > 0;
                case CodexPaperSide.Right:
                    // E.g. 9 pages give lastPage 8, so (6,7) can move right and (8,9) cannot.
                    int lastPage = this.PagesCount - 1;
                    return illnessCodexModel.activePages.x < lastPage && illnessCodexModel.activePages.y < lastPage;
                default:
                    return false;
            }
        }
    }
}
