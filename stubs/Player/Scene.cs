// Stand-in for the Unity player's scene loading: builds the game's one scene, its prefabs and inspector values.
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Scene
    {
        private static GameObject Obj(string _sName, Transform _trsfParent, string _sTag = "Untagged")
        {
            GameObject go = new GameObject(_sName) { tag = _sTag };
            go.transform.parent = _trsfParent;
            return go;
        }

        /// <summary>A child object named after the field that holds the widget.</summary>
        private static T W<T>(Component _owner, string _sField) where T : Component
        {
            return Obj(_sField, _owner.transform).AddComponent<T>();
        }

        private static GameObject Button(Component _owner, string _sField, string _sFunction)
        {
            UIButtonMessage button = W<UIButtonMessage>(_owner, _sField);
            button.target = _owner.gameObject;
            button.functionName = _sFunction;
            return button.gameObject;
        }

        private static void SetPrivate(object _owner, string _sField, object _value)
        {
            _owner.GetType().GetField(_sField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_owner, _value);
        }

        private static T GuiPrefab<T>(string _sName, Transform _trsfPrefabs) where T : GUI_Base
        {
            T scrpt = Obj(_sName, _trsfPrefabs).AddComponent<T>();
            scrpt.scrptPanel = scrpt.gameObject.AddComponent<UIPanel>();
            return scrpt;
        }

        private static AudioClip Clip(string _sName)
        {
            // Unity's AudioClip cannot be built with new and gets its samples through
            // AudioClip.Create or asset loading, while this stub's clip is a bare object that
            // carries nothing but its name.
            return new AudioClip { name = _sName };
        }

        /// <summary>Builds the scene under an inactive root, then activates it.</summary>
        public static GameObject Build()
        {
            GameObject goScene = new GameObject("Scene");
            goScene.SetActive(false);
            Transform trsfPrefabs = Obj("Prefabs", null).transform;
            trsfPrefabs.gameObject.SetActive(false);
            Transform trsfScene = goScene.transform;

            // Managers
            GameObject goManagers = Obj("Managers", trsfScene);
            goManagers.AddComponent<GST_NetworkManager>();
            GST_DataManager scrptDataManager = goManagers.AddComponent<GST_DataManager>();
            AI_Boost scrptBoostBillz = Obj("billz_x2", goManagers.transform).AddComponent<AI_Boost>();
            scrptBoostBillz.sId = "billz_x2";
            scrptBoostBillz.boostType = AdditionnalCollection.eBoostType.BillzX2;
            AI_Boost scrptBoostNonos = Obj("nonos_x2", goManagers.transform).AddComponent<AI_Boost>();
            scrptBoostNonos.sId = "nonos_x2";
            scrptBoostNonos.boostType = AdditionnalCollection.eBoostType.NoNosX2;
            scrptDataManager.tBoosts = new[] { scrptBoostBillz, scrptBoostNonos };
            goManagers.AddComponent<GST_ShareManager>();
            goManagers.AddComponent<GoogleAnalyticsV3>();

            // Track prefabs
            AI_Block BlockPrefab(string _sName, AdditionnalCollection.eBlockType _type)
            {
                AI_Block scrptBlock = Obj(_sName, trsfPrefabs).AddComponent<AI_Block>();
                scrptBlock.blockType = _type;
                BoxCollider box = scrptBlock.gameObject.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.center = new Vector3(0, 0.5f, 0.5f);
                box.size = new Vector3(7, 2, 1);
                for (int i = 0; i < 3; i++)
                {
                    BezierSplineComponent scrptLane = Obj("Lane" + i, scrptBlock.transform).AddComponent<BezierSplineComponent>();
                    scrptLane.transform.localPosition = new Vector3((i - 1) * 2f, 0, 0);
                    scrptLane.tControlPoints = new[] { Vector3.zero, new Vector3(0, 0, 40) };
                }
                return scrptBlock;
            }
            T Element<T>(string _sName, float _fLength) where T : AI_GameElement
            {
                T scrpt = Obj(_sName, trsfPrefabs).AddComponent<T>();
                BoxCollider box = scrpt.gameObject.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(1, 1, _fLength);
                return scrpt;
            }
            AI_Bonus scrptCoin = Element<AI_Bonus>("coin", 1);
            AI_Bonus scrptNono = Element<AI_Bonus>("nono", 1);
            scrptNono.bonusType = AdditionnalCollection.eBonusType.Nonos;
            AI_Malus[] tMalus = new AI_Malus[3];
            for (int i = 0; i < 3; i++)
            {
                tMalus[i] = Element<AI_Malus>("malus" + (i + 1), (i + 1) * 4f - 1);
                tMalus[i].iCellSize = i + 1;
            }

            GameObject goPlayer = Obj("Player", trsfPrefabs);
            goPlayer.AddComponent<AI_Player>();
            AI_SplineFollower scrptFollower = goPlayer.AddComponent<AI_SplineFollower>();
            scrptFollower.fInitialSpeed = 20;
            scrptFollower.fSplineWidth = 5;
            goPlayer.AddComponent<BoxCollider>();

            // Game
            GST_VariableStore scrptStore = Obj("VariableStore", trsfScene).AddComponent<GST_VariableStore>();
            GST_GameManager scrptGameManager = Obj("GameManager", trsfScene).AddComponent<GST_GameManager>();
            scrptGameManager.goPlayerToInstantiate = goPlayer;
            scrptGameManager.fIntroDuration = 1.5f;
            scrptGameManager.fPreLoadingTimeBetweenSwitchPooledGroup = 0.5f;
            scrptGameManager.gameObject.AddComponent<AudioSource>();
            scrptGameManager.scrptSound = scrptGameManager.gameObject.AddComponent<TWEAK_Sound>();
            scrptGameManager.sBonusSoundNames = new[] { "gamePlay_coin1", "gamePlay_coin2", "gamePlay_coin3", "gamePlay_coin4", "gamePlay_coin5" };
            scrptGameManager.scrptSound.tClips = new[] { Clip("gamePlay_coin1"), Clip("gamePlay_coin2"), Clip("gamePlay_coin3"), Clip("gamePlay_coin4"), Clip("gamePlay_coin5"), Clip("gamePlay_nonos") };

            GST_PoolManager scrptPool = Obj("PoolManager", trsfScene).AddComponent<GST_PoolManager>();
            scrptPool.tObjects = new AI_GameElement[] { BlockPrefab("BLOCKI", AdditionnalCollection.eBlockType.Intro), BlockPrefab("BLOCK", AdditionnalCollection.eBlockType.Straight), scrptCoin, scrptNono, tMalus[0], tMalus[1], tMalus[2] };
            scrptPool.tiNbObjectInPool = new[] { 1, 6, 60, 6, 8, 8, 8 };

            GST_DifficultyManager scrptDifficulty = Obj("DifficultyManager", trsfScene).AddComponent<GST_DifficultyManager>();
            AdditionnalCollection.int2DArray Row(params int[] _t) { return new AdditionnalCollection.int2DArray { element = _t }; }
            scrptDifficulty.tiDifficultyTab = new[] { Row(70, 20, 10, 0), Row(50, 30, 15, 5), Row(30, 35, 25, 10), Row(20, 30, 30, 20), Row(10, 20, 35, 35) };
            scrptDifficulty.tiNbObstaclePerBlockTab = new[] { Row(0, 0), Row(0, 1), Row(0, 2), Row(0, 3) };
            AdditionnalCollection.DifficultyByBlockDistance Step(int _iNbBlock, int _iDifficulty)
            {
                return new AdditionnalCollection.DifficultyByBlockDistance { iNbBlock = _iNbBlock, iDifficulty = _iDifficulty };
            }
            scrptDifficulty.tDifficultyByNbBlock = new[] { Step(15, 0), Step(25, 1), Step(40, 2), Step(int.MaxValue, 3) };
            scrptDifficulty.tiDifficultyTabForced = new AdditionnalCollection.int2DArray[0];

            GST_MalusStore scrptMalusStore = Obj("MalusStore", trsfScene).AddComponent<GST_MalusStore>();
            scrptMalusStore.tMalus = tMalus;
            AdditionnalCollection.DifficultyStore Share(params float[] _t) { return new AdditionnalCollection.DifficultyStore { element = _t }; }
            scrptMalusStore.fDifficulty = new[] { Share(1, 0, 0), Share(0.5f, 0.5f, 0), Share(0.34f, 0.33f, 0.33f), Share(0.25f, 0.25f, 0.5f) };
            scrptMalusStore.iNbMalusPerDifficulty = 4;
            scrptMalusStore.iNbCombinationPerDifficulty = 3;

            GST_BlockPlacer scrptBlockPlacer = Obj("BlockPlacer", trsfScene).AddComponent<GST_BlockPlacer>();
            scrptBlockPlacer.scrptDifficultyManager = scrptDifficulty;
            scrptBlockPlacer.scrptMalusStore = scrptMalusStore;
            Obj("Spawner", trsfScene, "Spawner");

            GameObject goCamera = Obj("MainCamera", trsfScene, "MainCamera");
            goCamera.AddComponent<Camera>();

            // GUI prefabs
            UIRoot scrptRoot = Obj("GUIRoot", trsfPrefabs, "GUIRoot").AddComponent<UIRoot>();
            Obj("GUICamera", scrptRoot.transform, "GUICamera").AddComponent<Camera>();
            GameObject Atlas(string _sName)
            {
                TWEAK_AtlasSwitcher scrptSwitcher = Obj(_sName, scrptRoot.transform).AddComponent<TWEAK_AtlasSwitcher>();
                scrptSwitcher.sAtlasSD = _sName + "SD";
                scrptSwitcher.sAtlasHD = _sName + "HD";
                return scrptSwitcher.gameObject;
            }
            scrptRoot.scrptAtlas = Atlas("Atlas");
            scrptRoot.scrptFont = Atlas("Font");
            scrptRoot.scrptFont2 = Atlas("Font2");

            TWEAK_FadeToBlack scrptFade = Obj("FadeToBlack", trsfPrefabs).AddComponent<TWEAK_FadeToBlack>();
            scrptFade.sprtOverlay = W<UISprite>(scrptFade, "sprtOverlay");

            GUI_Loading scrptLoading = GuiPrefab<GUI_Loading>("Loading", trsfPrefabs);
            scrptLoading.tTweenActivator = new[] { W<TWEAK_TweenActivator>(scrptLoading, "Tweens") };
            scrptLoading.tTweakScale = new[] { W<TWEAK_Scale>(scrptLoading, "Logo") };

            GUI_HUD scrptHUD = GuiPrefab<GUI_HUD>("HUD", trsfPrefabs);
            scrptHUD.goBtnPause = Button(scrptHUD, "goBtnPause", "OnBtnPauseClicked");
            scrptHUD.goAnchorIconBoost = Obj("goAnchorIconBoost", scrptHUD.transform);
            scrptHUD.lblScore = W<UILabel>(scrptHUD, "lblScore");
            scrptHUD.lblCoins = W<UILabel>(scrptHUD, "lblCoins");
            scrptHUD.lblDistance = W<UILabel>(scrptHUD, "lblDistance");
            scrptHUD.lblScoreText = W<UILabel>(scrptHUD, "lblScoreText");
            scrptHUD.lblDistanceText = W<UILabel>(scrptHUD, "lblDistanceText");
            scrptHUD.sprtBillz = W<UISprite>(scrptHUD, "sprtBillz");
            scrptHUD.scrptTweenShakeCoins = W<TWEAK_TweenPlayer>(scrptHUD, "scrptTweenShakeCoins");
            TWEAK_BoostIcone scrptIcone = Obj("BoostIcone", trsfPrefabs).AddComponent<TWEAK_BoostIcone>();
            scrptIcone.sprtIcone = W<UISprite>(scrptIcone, "sprtIcone");
            scrptIcone.gameObject.AddComponent<UIButtonMessage>().functionName = "OnBoostClicked";
            scrptHUD.goBtnIconeBoostPrefab = scrptIcone.gameObject;

            GUI_Home scrptHome = GuiPrefab<GUI_Home>("Home", trsfPrefabs);
            SetPrivate(scrptHome, "m_RunButton", Button(scrptHome, "m_RunButton", "OnBtnPlayClicked"));
            SetPrivate(scrptHome, "m_FacebookConnectButton", Button(scrptHome, "m_FacebookConnectButton", "OnBtnFBConnectCliked"));
            scrptHome.lblNonosAmount = W<UILabel>(scrptHome, "lblNonosAmount");

            GUI_Home2 scrptHome2 = GuiPrefab<GUI_Home2>("Home2", trsfPrefabs);
            scrptHome2.lblNonosAmount = W<UILabel>(scrptHome2, "lblNonosAmount");
            scrptHome2.lblBtnConnect = W<UILabel>(scrptHome2, "lblBtnConnect");

            GUI_HighScoreWindow scrptRow = Obj("HighScoreWindow", trsfPrefabs).AddComponent<GUI_HighScoreWindow>();
            scrptRow.scrptDragPanelContent = scrptRow.gameObject.AddComponent<UIDragPanelContents>();
            scrptRow.sprtBg = W<UISprite>(scrptRow, "sprtBg");
            scrptRow.lblRank = W<UILabel>(scrptRow, "lblRank");
            scrptRow.lblName = W<UILabel>(scrptRow, "lblName");
            scrptRow.lblScore = W<UILabel>(scrptRow, "lblScore");

            GUI_HighScore scrptHighScore = GuiPrefab<GUI_HighScore>("HighScore", trsfPrefabs);
            scrptHighScore.scrptDragablePanel = W<UIDraggablePanel>(scrptHighScore, "scrptDragablePanel");
            scrptHighScore.scrptGrid = W<UIGrid>(scrptHighScore.scrptDragablePanel, "scrptGrid");
            scrptHighScore.goHighScoreWindowPrefab = scrptRow.gameObject;
            scrptHighScore.trsfLine0 = Obj("trsfLine0", scrptHighScore.transform).transform;
            scrptHighScore.trsfLine1 = Obj("trsfLine1", scrptHighScore.transform).transform;
            scrptHighScore.scrptPopUp = W<UIPopupList>(scrptHighScore, "scrptPopUp");
            scrptHighScore.scrptPopUp.eventReceiver = scrptHighScore.gameObject;

            GUI_Inscription scrptInscription = GuiPrefab<GUI_Inscription>("Inscription", trsfPrefabs);
            scrptInscription.panScrolling = W<UIPanel>(scrptInscription, "panScrolling");
            scrptInscription.chkMale = W<UICheckbox>(scrptInscription, "chkMale");
            scrptInscription.chkFemale = W<UICheckbox>(scrptInscription, "chkFemale");
            scrptInscription.inputMail = W<UIInput>(scrptInscription, "inputMail");
            scrptInscription.inputPseudo = W<UIInput>(scrptInscription, "inputPseudo");
            scrptInscription.inputPass = W<UIInput>(scrptInscription, "inputPass");
            scrptInscription.inputPass2 = W<UIInput>(scrptInscription, "inputPass2");
            scrptInscription.inputDateDay = W<UIInput>(scrptInscription, "inputDateDay");
            scrptInscription.inputDateMonth = W<UIInput>(scrptInscription, "inputDateMonth");
            scrptInscription.inputDateYear = W<UIInput>(scrptInscription, "inputDateYear");
            scrptInscription.inputParrain = W<UIInput>(scrptInscription, "inputParrain");
            scrptInscription.lblError = W<UILabel>(scrptInscription, "lblError");

            // Menus
            GameObject goBenchmark = Obj("Benchmark", trsfScene);
            GST_BenchmarkMenu scrptBenchmarkMenu = goBenchmark.AddComponent<GST_BenchmarkMenu>();
            scrptBenchmarkMenu.goRoot = scrptRoot.gameObject;
            scrptBenchmarkMenu.scrptFadeToBlackPrefab = scrptFade;
            scrptBenchmarkMenu.scrptGUILoadingPrefab = scrptLoading;
            GST_Benchmark scrptBenchmark = goBenchmark.AddComponent<GST_Benchmark>();
            scrptBenchmark.tLayersCullDistancesLow = new float[32];
            for (int i = 0; i < 32; i++) scrptBenchmark.tLayersCullDistancesLow[i] = 100;
            scrptBenchmark.bSetFogDistance = true;

            GST_InGameMenu scrptInGameMenu = Obj("InGameMenu", trsfScene).AddComponent<GST_InGameMenu>();
            scrptInGameMenu.goRoot = scrptRoot.gameObject;
            scrptInGameMenu.scrptFadeToBlackPrefab = scrptFade;
            scrptInGameMenu.scrptHUDPrefab = scrptHUD;
            scrptInGameMenu.scrptHomePrefab = scrptHome;
            scrptInGameMenu.scrptHome2Prefab = scrptHome2;
            scrptInGameMenu.scrptHighScorePrefab = scrptHighScore;
            scrptInGameMenu.scrptInscriptionPrefab = scrptInscription;

            scrptStore.scrptTutorial = Obj("Tutorial", trsfScene).AddComponent<GST_Tutorial>();
            scrptStore.scrptInGameMenu = scrptInGameMenu;
            scrptStore.scrptCamera = goCamera.AddComponent<AI_Camera>();
            scrptStore.scrptBlockPlacer = scrptBlockPlacer;
            scrptStore.scrptPoolManager = scrptPool;

            goScene.SetActive(true);
            return goScene;
        }
    }
}
