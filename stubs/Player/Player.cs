// Stand-in for the Unity player: registers the game's scenes with their roots (blank placeholders for what the editor drew), loads LoginScene and runs frames.
using System;
using System.Globalization;
using UnityEngine;

public static class Player
{
    // the scenes the code loads, with the components the code looks up on their SceneController and the roots it finds by name
    public static void RegisterScenes()
    {
        Scene("LoginScene", new[] { typeof(LoginScene_Controller), typeof(LoginScene_WebRequest) }, "UI Root");
        Scene("LoadingScene", new[] { typeof(LoadingScene_Controller) });
        Scene("LobbyScene", new[] { typeof(LobbyScene_Controller), typeof(LobbyScene_WebRequest), typeof(LobbyScene_Alarm) },
              "UI Root", "Rooms", "GoldIcon", "TutorialPanel", "PvPController");
        Scene("PlayScene", new[] { typeof(PlayScene_Controller), typeof(PlayScene_WebRequest) }, "UI Root");
        Scene("InvasionScene", new[] { typeof(InvasionScene_Controller), typeof(InvasionScene_WebRequest) }, "UI Root");
        Scene("EndingScene", new[] { typeof(EndingScene_Controller) }, "UI Root");
    }

    static void Scene(string name, Type[] controllers, params string[] roots)
    {
        EngineLoop.RegisterScene(name, () =>
        {
            var sceneController = new GameObject("SceneController");
            var linked = new System.Collections.Generic.List<Component>();
            // the lobby's PvP controller sits on its own root; it starts before the lobby's controller
            if (Array.IndexOf(roots, "PvPController") >= 0) linked.Add(EngineLoop.CreatePlaceholder("PvPController").AddComponent<LobbyScene_PvPControl>());
            foreach (Type t in controllers) linked.Add(sceneController.AddComponent(t));
            foreach (string root in roots)
                if (root == "PvPController") continue;
                else if (root == "UI Root" && sceneController.GetComponent<LobbyScene_Controller>() is LobbyScene_Controller lobby)
                {
                    // the lobby's basic panel is UI Root/BasicPanel, its PvP win/lose banner drawn hidden
                    lobby.m_pBasicPanel = EngineLoop.CreatePlaceholder(root).transform.Find("BasicPanel");
                    lobby.m_pBasicPanel.Find("BattleResult").gameObject.SetActive(false);
                    // the citizen prefab's walking speeds (units a second), set in the editor
                    lobby.m_pCharacterUnitRes = Resources.Load<GameObject>("CharacterUnit");
                    var unit = lobby.m_pCharacterUnitRes.GetComponent<LobbyScene_CharacterUnit>();
                    unit.m_fMoveXBaseSpeed = unit.m_fMoveYBaseSpeed = 1f;
                    // the controller's two list tables sit in scroll views
                    lobby.m_pDecomposeItemListTable = lobby.m_pBasicPanel.parent.Find("DecomposeItemList/Scroll View/Table").GetComponent<UITable>();
                    lobby.m_pItemRecipeListTable = lobby.m_pBasicPanel.parent.Find("ItemRecipeList/Scroll View/Table").GetComponent<UITable>();
                }
                else if (root == "UI Root" && sceneController.GetComponent<PlayScene_Controller>() is PlayScene_Controller play)
                {
                    // the explorer and the pick-ups that the editor linked, and the rows of the explore log
                    play.m_pCharRes = Resources.Load<GameObject>("Obj/Character/Character");
                    play.m_pInGameItem = Resources.Load<GameObject>("Obj/Etc/InGameItem");
                    play.m_pInGameBuff = Resources.Load<GameObject>("Obj/Etc/InGameBuff");
                    play.m_pMessageGrid = EngineLoop.CreatePlaceholder(root).transform.Find("InGamePanel/MessageGrid").GetComponent<UIGrid>();
                    for (int i = 0; i < 3; i++) play.m_pMessageGrid.transform.Find("Message" + i).gameObject.AddComponent<PlayScene_ExploreInfoContent>();
                }
                else EngineLoop.CreatePlaceholder(root);
            // the editor linked these controllers to each other
            foreach (Component c in linked)
                foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    if (f.GetValue(c) == null && linked.Find(l => l.GetType() == f.FieldType) is Component x) f.SetValue(c, x);
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        });
    }

    // The user's taps on the login screen: guest sign-in, the nickname for a new player, and the touch that starts the game.
    static LoginScene_Controller s_Touched;

    public static void LoginTaps(string nickName)
    {
        GameObject go = GameObject.Find("SceneController");
        LoginScene_Controller login = go != null ? go.GetComponent<LoginScene_Controller>() : null;
        if (login == null || login == s_Touched || WebServer.Instance.GetIsRequesting()) return;
        if (login.m_pFeedBackPanel.m_pOkPanel.gameObject.activeSelf) login.m_pFeedBackPanel.m_pOkPanel.OkBtn();
        else if (login.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf) login.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        else if (login.m_pSelectLoginTypePanel.activeSelf) login.SelectLoginTypeGuest();
        else if (login.m_pRegistPanel.activeSelf && nickName != null && login.m_pNickNameInput.value != nickName)
        {
            login.m_pNickNameInput.value = nickName;
            login.RegistUser();
        }
        else if (login.m_pStateLabel.text == LanguageManager.GetInst().GetText("TOUCH_SCREEN"))
        {
            s_Touched = login;
            login.GameStart();
        }
    }

    public static int Main(string[] args)
    {
        int frames = int.MaxValue;
        double seconds = 60;
        string nickName = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--frames") frames = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
            else if (args[i] == "--seconds") seconds = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
            else if (args[i] == "--nickname") nickName = args[i + 1];
        }
        RegisterScenes();
        EngineLoop.Start("LoginScene");
        var clock = System.Diagnostics.Stopwatch.StartNew();
        EngineLoop.RunUntil(() =>
        {
            // frames at the device's pace, 60 a second
            TimeSpan ahead = TimeSpan.FromSeconds(Time.unscaledTime) - clock.Elapsed;
            if (ahead > TimeSpan.Zero) System.Threading.Thread.Sleep(ahead);
            LoginTaps(nickName);
            return EngineLoop.QuitRequested;
        }, frames, seconds);
        Debug.Log("[Player] stopped in " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " after " + Time.frameCount + " frames");
        return 0;
    }
}
