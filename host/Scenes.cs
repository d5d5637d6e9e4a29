// The scenes the engine would load from the project's scene files: the first scene (XMain and the UI), "Login" and "Lobby".
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the UI and boot scene and the Login and Lobby scenes as GameObject trees, and registers
/// the HostArt prefabs they load. The helpers at the end make named children and wire controls to
/// the methods they call.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Login", Login);
        Engine.RegisterScene("Lobby", Lobby);
        // Each iteration's lambda captures its own icon, so each factory builds a sprite named
        // after its own path.
        foreach (string icon in new[] { "SlotEmptyIcon", "SlotUsedIcon", "SlotLockedIcon" })
            Engine.RegisterPrefab("HostArt/" + icon, () => Obj(icon, null, typeof(PackedSprite)));
        Engine.RegisterPrefab("HostArt/ProgressBar", () =>
        {
            // The progress bar prefab gets a Flag sprite as a child.
            GameObject bar = Obj("ProgressBar", null, typeof(XFaceToCamera), typeof(UIProgressBar), typeof(XProgressBar));
            Obj("Flag", bar.transform, typeof(PackedSprite));
            return bar;
        });
    }

    // Built inactive, then UIRoot and XMain are activated in that order (XMain.Awake finds the active "UIRoot").
    public static void First(IList<string> bundles)
    {
        // The UI is built first, and XMain's components are all added while it is still inactive.
        GameObject ui = UIRoot();
        GameObject main = Root("XMain", typeof(XDownloadManager), typeof(XMain), typeof(XStageManager), typeof(XSFXManager), typeof(XBuffManager));
        XDownloadManager download = main.GetComponent<XDownloadManager>();
        // One download entry per bundle: the first is an audio bundle and the rest are not
        // bundles. Each is tagged with its file name, so "data/music.bundle" gives "music.bundle".
        download.m_downlaodURL = new XDownloadPath[bundles.Count];
        for (int i = 0; i < bundles.Count; i++)
        {
            XDownloadPath path = new XDownloadPath(bundles[i], 1);
            path.m_tag = Path.GetFileName(bundles[i]);
            path.m_type = i == 0 ? BundleType.AUDIO_BUNDLE : BundleType.NON_BUNDLE;
            download.m_downlaodURL[i] = path;
        }
        // XMain gets a camera of its own, also tagged MainCamera.
        GameObject fakeCamera = Obj("FakeCamera", main.transform, typeof(Camera));
        fakeCamera.tag = "MainCamera";
        main.GetComponent<XMain>().m_fakeCamera = fakeCamera.GetComponent<Camera>();
        // Only the UI root is marked to survive scene loads here.
        Object.DontDestroyOnLoad(ui);
        ui.SetActive(true);
        main.SetActive(true);
    }

    static GameObject UIRoot()
    {
        GameObject ui = Root("UIRoot", typeof(XUI), typeof(UIManager), typeof(XAudio));
        ui.GetComponent<XAudio>().m_audioClips = new List<AudioClip> { Battle.Sound("Ready", 1f), Battle.Sound("Fight", 1f) };
        // An orthographic camera a pixel per unit: world (0, 0) is the screen's centre.
        Camera uiCamera = Add<Camera>("UICamera", ui.transform);
        uiCamera.orthographic = true;
        // Using half the screen height as the orthographic size makes the view exactly
        // Screen.height units tall.
        uiCamera.orthographicSize = Screen.height / 2f;
        // The camera stands 10 units back along z, so UI at z 0 lies in front of it.
        uiCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
        Obj("UIUpperCamera", ui.transform, typeof(Camera));
        XCharLoader loader = Add<XCharLoader>("CharLoader", ui.transform);
        // Every panel of the UI hangs under this operator, which also carries the UIPanelManager.
        Transform op = Obj("MainPanelOperator", Panel("MainPanel", ui.transform).transform, typeof(XMainPanelOperator), typeof(UIPanelManager)).transform;

        XMessageBox box = Add<XMessageBox>("MessageBox", op);
        Text("MessageText", box.transform);
        // The background plane is a button with no script to call.
        Button("BGPlane", box.transform, null, null);
        XBtn("NoButton", box.transform, box, "OnNO");
        XBtn("YesButton", box.transform, box, "OnOK");
        // The message box is hidden once its buttons are wired.
        box.gameObject.SetActive(false);

        Add<PackedSprite>("Logo", Panel("LogoPanel", op).transform);

        GameObject loading = Obj("LoadingPanelOperator", Panel("LoadingPanel", op).transform, typeof(XLoadingPanelOperator), typeof(UIPanelManager));
        Add<PackedSprite>("LoadingSprite", loading.transform);
        Add<UIProgressBar>("LoadingBar", loading.transform);

        LoginPanel(op, loader);
        LobbyPanel(op, loader);
        BattlePanel(op);
        // Once built, the five panels are switched off; op.Find looks each one up by name among
        // op's direct children.
        foreach (string name in new[] { "LogoPanel", "LoadingPanel", "LoginPanel", "LobbyPanel", "BattlePanel" })
            op.Find(name).gameObject.SetActive(false);
        return ui;
    }

    static void LoginPanel(Transform op, XCharLoader loader)
    {
        GameObject go = Obj("LoginPanelOperator", Panel("LoginPanel", op).transform, typeof(XLoginPanelOpeartor), typeof(UIPanelManager));
        Transform t = go.transform;
        XLoginPanelOpeartor login = go.GetComponent<XLoginPanelOpeartor>();
        login.m_Money = Text("LoginMoney", t);

        // Login sub-panel indices: start screen 0, data slots 1, options 2, credits 3.
        UIPanel start = Panel("StartScreen", t, 0, typeof(XStartPanelOperator));
        XStartPanelOperator startOp = start.GetComponent<XStartPanelOperator>();
        startOp.m_StartButton = Button("StartButton", start.transform, login, "GoToDataSlotScreen");
        Button("ExitButton", start.transform, startOp, "ShowExitBox");
        Button("FacebookButton", start.transform, startOp, "GoFaceBook");
        Button("GooglePlayButton", start.transform, startOp, "GoGooglePlay");
        Button("OptionsButton", start.transform, login, "GoToOptionScreen");
        login.m_StartPanel = startOp;

        // No script brings in sub-panel 1, so the data slots are the initial panel; SlotsBackButton leads to the start screen.
        UIPanel slotPanel = Panel("DataSlotScreen", t, 1);
        go.GetComponent<UIPanelManager>().initialPanel = slotPanel;
        Transform slots = slotPanel.transform;
        // Four slots, each an XButton that calls TriggerSlot0 to TriggerSlot3, with icons in the
        // order empty, used, locked and a text child.
        login.m_slotButSet = new XSlotButtonSet[4];
        for (int i = 0; i < 4; i++)
        {
            XButton slot = XBtn("Slot" + i, slots, login, "TriggerSlot" + i);
            slot.m_butIcons = new[] { Battle.Load<PackedSprite>("HostArt/SlotEmptyIcon"), Battle.Load<PackedSprite>("HostArt/SlotUsedIcon"), Battle.Load<PackedSprite>("HostArt/SlotLockedIcon") };
            Text("Slot" + i + "Text", slot.transform);
            login.m_slotButSet[i] = new XSlotButtonSet();
            login.m_slotButSet[i].m_slotBut = slot;
        }
        login.SelectFrame = Obj("SelectFrame", slots, typeof(PackedSprite));
        Button("SlotsBackButton", slots, login, "BackToLoginScreen");

        // The character board is a scroll list with create, play, delete and two scroll buttons,
        // plus four list items.
        GameObject boardGo = Obj("CharBoard", slots, typeof(UIScrollList), typeof(XCharBoardOperator));
        Transform b = boardGo.transform;
        XCharBoardOperator board = boardGo.GetComponent<XCharBoardOperator>();
        board.m_scrollScript = boardGo.GetComponent<UIScrollList>();
        board.m_CreateButton = Button("CreateCharButton", b, login, "CreateChar").gameObject;
        board.m_PlayButton = Button("CharPlayButton", b, login, "NextStage").gameObject;
        board.m_DeleteButton = Button("DeleteCharButton", b, login, "ShowClearCharBox").gameObject;
        board.m_RightScrollButton = Button("CharRightButton", b, board, "OnScrollRight").gameObject;
        board.m_LeftScrollButton = Button("CharLeftButton", b, board, "OnScrollLeft").gameObject;
        board.m_SelectBoard = Obj("SelectBoard", b, typeof(PackedSprite));
        board.m_ListItems = new GameObject[4];
        for (int i = 0; i < 4; i++)
            board.m_ListItems[i] = Obj("CharItem" + i, b, typeof(UIListItem));
        board.m_charLoader = loader;
        // The attribute texts are kept in the order HP, MP, CRT, SPO, DEF.
        board.attr = new[] { Text("AttrHP", b), Text("AttrMP", b), Text("AttrCRT", b), Text("AttrSPO", b), Text("AttrDEF", b) };

        UIPanel options = Panel("OptionScreen", t, 2, typeof(XOptionPanelOperator));
        OptionControl control = Add<OptionControl>("OptionControl", options.transform);
        // Both sliders call back into the OptionControl that holds them.
        control.MusicSlider = Control<UISlider>("MusicSlider", control.transform, control, "OnMusicSliderMove");
        control.VolumeSlider = Control<UISlider>("VolumeSlider", control.transform, control, "OnVolumeSliderMove");
        control.VibToggle = Add<UIStateToggleBtn>("VibToggle", control.transform);
        Button("CreditsButton", options.transform, login, "GoToCredits");
        // The back button on the options screen calls the option panel's own operator, while the
        // credits buttons call the login operator.
        Button("OptionBackButton", options.transform, options.GetComponent<XOptionPanelOperator>(), "BackToLoginScreen");

        Transform credits = Panel("CreditsScreen", t, 3).transform;
        Text("CreditsText", credits, "Credits");
        Button("CreditsBackButton", credits, login, "BackToOption");
    }

    static void LobbyPanel(Transform op, XCharLoader loader)
    {
        GameObject go = Obj("LobbyPanelOperator", Panel("LobbyPanel", op).transform, typeof(XLobbyPanelOperator), typeof(UIPanelManager));
        XLobbyPanelOperator lobby = go.GetComponent<XLobbyPanelOperator>();
        lobby.m_charLoader = loader;
        lobby.m_Money = Text("LobbyMoney", go.transform);

        // Lobby sub-panel indices: scene board 0, character properties 1.
        Transform scenes = Panel("SceneBoard", go.transform, 0).transform;
        GameObject listGo = Obj("SceneList", scenes, typeof(UIScrollList), typeof(XSceneBoardOperator));
        XSceneBoardOperator board = listGo.GetComponent<XSceneBoardOperator>();
        board.m_scrollScript = listGo.GetComponent<UIScrollList>();
        // Three scene items, with descriptions "Scene 1" to "Scene 3" in the same order.
        board.m_ListItems = new GameObject[3];
        board.m_SceneDescripts = new string[3];
        for (int i = 0; i < 3; i++)
        {
            board.m_ListItems[i] = Obj("SceneItem" + i, listGo.transform, typeof(UIListItem));
            board.m_SceneDescripts[i] = "Scene " + (i + 1);
        }
        board.SceneDescript = Text("SceneDescript", scenes);
        Button("SceneLeftButton", scenes, board, "OnScrollLeft");
        Button("SceneRightButton", scenes, board, "OnScrollRight");
        lobby.m_PlayButton = Button("LobbyPlayButton", scenes, lobby, "ToBattleStage").gameObject;
        Button("CharPropButton", scenes, lobby, "gotoCharProp");
        Button("BackToLoginButton", scenes, lobby, "BackToLogin");

        // The property screen's operator shares the one character loader with the login and lobby
        // panels.
        Transform prop = Panel("CharPropScreen", go.transform, 1).transform;
        XCharPropPanelOperator props = Add<XCharPropPanelOperator>("CharPropPanelOperator", prop);
        props.m_charLoader = loader;
        props.m_Money = Text("CharPropMoney", prop);
        props.m_attrSTR = Text("AttrSTR", prop);
        props.m_attrDEX = Text("AttrDEX", prop);
        props.m_attrCON = Text("AttrCON", prop);
        props.m_skillpoint = Text("SkillPoint", prop);
        // The three add buttons are kept in STR, DEX, CON order.
        props.skillButtons = new[] { Button("AddSTRButton", prop, props, "AddSTR").gameObject,
            Button("AddDEXButton", prop, props, "AddDEX").gameObject, Button("AddCONButton", prop, props, "AddCON").gameObject };
        Button("AddToAttrButton", prop, props, "AddToAttr");
        Button("BackToSceneButton", prop, lobby, "BackToScene");
    }

    static void BattlePanel(Transform op)
    {
        GameObject go = Obj("BattlePanelOperator", Panel("BattlePanel", op).transform, typeof(XBattlePanelOpeartor), typeof(UIPanelManager));
        // XInfoBar shares the HUD object and comes first, so its Awake has run when XHUD.OnEnable clears it.
        XHUD hud = Obj("HUD", go.transform, typeof(XInfoBar), typeof(XHUD)).GetComponent<XHUD>();
        Transform h = hud.transform;
        Add<PackedSprite>("Head", h);
        foreach (string name in new[] { "LV", "HP", "MP" })
            Text(name, h);
        foreach (string name in new[] { "HpBar", "MpBar", "ExpBar" })
            Add<UIProgressBar>(name, h);
        // The HUD gets the progress bar prefab registered in Register.
        hud.m_progressBar = Battle.Load<XProgressBar>("HostArt/ProgressBar");
        // These are the starting texts for round, enemy count, score and money.
        Text("Round", h, "Round 1");
        Text("EnemyCount", h, "0/0");
        Text("Score", h, "0");
        Text("Money", h, "0");

        XVirtualGamePad pad = Add<XVirtualGamePad>("VirtualGamePad", h);
        // The gamepad buttons call no script method; their button type tells them apart.
        XButton attack = XBtn("AttackButton", pad.transform, null, null);
        attack.m_gamePadType = XGamePadButtonType.ATTACK;
        pad.m_skillBut = XBtn("SkillButton", pad.transform, null, null);
        pad.m_skillBut.m_gamePadType = XGamePadButtonType.SKILL_1;
        pad.m_pauseBut = XBtn("PauseButton", pad.transform, null, null);
        pad.m_pauseBut.m_gamePadType = XGamePadButtonType.MENU;
        // The container's buttons are attack, skill, pause, in that order.
        pad.m_panelContainer.m_buttons = new[] { attack, pad.m_skillBut, pad.m_pauseBut };
        // Lower left, where a new finger takes the pad (the left 45% of the screen).
        XDirectionPadEX dir = Add<XDirectionPadEX>("DirectionPad", pad.transform);
        // The offsets are from the UI camera's centre: on an 800 by 480 screen the pad sits at
        // (-280, -120).
        dir.transform.localPosition = new Vector3(-Screen.width * 0.35f, -Screen.height * 0.25f, 0f);
        dir.m_centerSprite = Add<PackedSprite>("PadCenter", dir.transform);
        dir.m_dirSprite = Add<PackedSprite>("PadKnob", dir.transform);
        pad.m_panelContainer.m_directionEXPad = dir;

        Transform buffs = Panel("BuffWindow", h, 0, typeof(XBuffWindow)).transform;
        // Buff buttons 1 to 3 call ChooseBuff1 to ChooseBuff3 on the buff window, and each gets a
        // text child.
        for (int i = 1; i <= 3; i++)
            Text("Buff" + i + "Text", XBtn("Buff" + i + "Button", buffs, buffs.GetComponent<XBuffWindow>(), "ChooseBuff" + i).transform);

        // The result window has two pages: counts on the first, and scores with the lobby and
        // feedback buttons on the second.
        UIPanel result = Panel("GameResultWindow", h, 0, typeof(XGameResultWindow));
        Transform page1 = Panel("ResultPage1", result.transform).transform;
        foreach (string name in new[] { "Result_MaxCombo", "Result_Time", "Result_Kill", "Result_Money", "Result_Skill" })
            Text(name, page1);
        Obj("Result_Bonus", page1, typeof(SpriteText), typeof(UIPanel));
        Transform page2 = Panel("ResultPage2", result.transform).transform;
        foreach (string name in new[] { "Result_Score", "Result_BestScore", "Result_LastScore" })
            Text(name, page2);
        Button("BackToLobbyButton", page2, result.GetComponent<XGameResultWindow>(), "BackToLobby");
        Button("FeedbackButton", page2, result.GetComponent<XGameResultWindow>(), "Feedback");

        UIPanel help = Panel("HelpWindow", h, 0, typeof(XHelpWindow));
        // Three help pages hold the texts "Help 1" to "Help 3".
        for (int i = 1; i <= 3; i++)
            Text("HelpText" + i, Panel("HelpPage" + i, help.transform).transform, "Help " + i);
        Text("PageNum", help.transform);
        XHelpWindow helpWindow = help.GetComponent<XHelpWindow>();
        Button("HelpNextButton", help.transform, helpWindow, "OnNextClick");
        Button("HelpBackButton", help.transform, helpWindow, "OnBackClick");
        Button("HelpCloseButton", help.transform, helpWindow, "OnClose");

        UIPanel pause = Panel("PauseWindow", h, 0, typeof(XPauseWindow));
        XPauseWindow pauseWindow = pause.GetComponent<XPauseWindow>();
        Button("ResumeButton", pause.transform, pauseWindow, "OnResumeClick");
        Button("OptionsMenuButton", pause.transform, pauseWindow, "OnOptionsClick");
        Button("MenuButton", pause.transform, pauseWindow, "OnMenuClick");

        Transform combo = Panel("ComboPanel", h).transform;
        Text("Combo", combo);
        Text("Combo_", combo);

        Transform board = Add<XMessageBoard>("MessageBoard", h).transform;
        // The message board holds one empty panel for each announcement.
        foreach (string name in new[] { "Round1Panel", "NextRoundPanel", "ReadyPanel", "FightPanel", "YouWinPanel", "YouLosePanel" })
            Panel(name, board);
    }

    static void Login()
    {
        // The login scene is a root with a preview camera under it, activated once built.
        GameObject root = Root("LoginRoot", typeof(XLoginRoot), typeof(XAudio));
        Obj("PreviewCamera", root.transform, typeof(Camera));
        root.SetActive(true);
    }

    static void Lobby()
    {
        // The lobby scene is just its root, activated at once.
        Root("LobbyRoot", typeof(XLobbyRoot), typeof(XAudio)).SetActive(true);
    }

    internal static GameObject Root(string name, params Type[] comps)
    {
        // The object is deactivated before any component is added, so none of them wakes until the
        // caller activates it.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        foreach (Type t in comps)
            go.AddComponent(t);
        return go;
    }

    static GameObject Obj(string name, Transform parent, params Type[] comps)
    {
        // Unlike Root, the object is not deactivated; under the inactive roots built here, its
        // components wake only when the root is activated.
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        foreach (Type t in comps)
            go.AddComponent(t);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent, typeof(T)).GetComponent<T>();
    }

    static UIPanel Panel(string name, Transform parent, int index = 0, params Type[] comps)
    {
        // Extra component types go on the panel's own object, and the index defaults to 0.
        UIPanel panel = Add<UIPanel>(name, parent);
        panel.index = index;
        foreach (Type t in comps)
            panel.gameObject.AddComponent(t);
        return panel;
    }

    static SpriteText Text(string name, Transform parent, string text = "")
    {
        SpriteText s = Add<SpriteText>(name, parent);
        // The text stays empty unless one is given.
        s.Text = text;
        return s;
    }

    static UIButton Button(string name, Transform parent, MonoBehaviour script, string method)
    {
        return Control<UIButton>(name, parent, script, method);
    }

    static XButton XBtn(string name, Transform parent, MonoBehaviour script, string method)
    {
        // The XButton is added beside a UIButton on the same object, which carries the script and
        // method.
        return Button(name, parent, script, method).gameObject.AddComponent<XButton>();
    }

    static T Control<T>(string name, Transform parent, MonoBehaviour script, string method) where T : UIControl
    {
        // The script and method name are stored on the control as given, null included, as for the
        // gamepad and background buttons.
        T c = Add<T>(name, parent);
        c.scriptWithMethodToInvoke = script;
        c.methodToInvoke = method;
        return c;
    }
}
