using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the player does: the server stand-in on a free loopback port, the host names pointed at it,
// the scenes registered, and frames run until the game reaches what a test waits for.
public static class Game
{
    static GameServer.Listener s_Server;

    public static void Fresh()
    {
        if (s_Server == null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            s_Server = GameServer.Start(port);
            string at = "127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("STUB_HOSTS", "game-live.example=" + at + ";underworld-cdn.example=" + at + ";ip-api.com=" + at);
            Environment.SetEnvironmentVariable("STUB_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + port + ".json"));
            Player.RegisterScenes();
        }
        EngineLoop.Reset();
        NewProcess();
        File.Delete(Environment.GetEnvironmentVariable("STUB_PLAYERPREFS"));
        GameServer.Players.Clear();
        EngineLoop.Start("LoginScene");
    }

    // the static fields as a freshly started app has them; .NET runs a type initializer only once, so the
    // values its initializers gave (EMPTY_BLOCK, fade times...) are kept from the first call and set again
    static System.Collections.Generic.Dictionary<FieldInfo, object> s_Initial;
    static void NewProcess()
    {
        bool first = s_Initial == null;
        if (first) s_Initial = new System.Collections.Generic.Dictionary<FieldInfo, object>();
        // the game's and the plug-ins' and services' own statics (events the game subscribed to, drivers, switches); the engine's Reset does its own
        var assemblies = new[] { typeof(PlayerManager).Assembly, typeof(IronSource).Assembly, typeof(UnityEngine.Purchasing.UnityPurchasing).Assembly,
                                 typeof(GooglePlayGames.PlayGamesPlatform).Assembly, typeof(DG.Tweening.DOTween).Assembly, typeof(UILabel).Assembly };
        foreach (Type t in assemblies.SelectMany(a => a.GetTypes()))
        {
            if (t.IsGenericTypeDefinition) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                if (first && (f.FieldType.IsValueType || f.FieldType == typeof(string))) s_Initial[f] = f.GetValue(null);
                f.SetValue(null, s_Initial.TryGetValue(f, out object v) ? v : f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        }
    }

    // the app started again on the same device: the saved player logs in with what the server keeps and enters the lobby
    public static LobbyScene_Controller Relaunch()
    {
        EngineLoop.Reset();
        NewProcess();
        EngineLoop.Start("LoginScene");
        Assert.True(RunUntil(() => { Player.LoginTaps(null); return SceneManager.GetActiveScene().name == "LobbyScene"; }));
        RunUntil(() => false, 120);
        return Controller<LobbyScene_Controller>();
    }

    // the saved player as earlier play left it, then the app started again
    public static LobbyScene_Controller Seeded(string nickName, Action<GameServer.Player> seed)
    {
        NewPlayerInLobby(nickName);
        seed(Saved);
        return Relaunch();
    }

    // the new player's first lobby: the tutorial offer is declined (the server keeps it)
    public static LobbyScene_Controller LobbyAfterTutorialOffer(string nickName)
    {
        LobbyScene_Controller lobby = NewPlayerInLobby(nickName);
        if (lobby.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf) lobby.m_pFeedBackPanel.m_pOkCancelPanel.CancelBtn();
        Settle();
        if (lobby.m_pFeedBackPanel.m_pOkPanel.gameObject.activeSelf) lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
        return lobby;
    }

    // touches the reward box until every reward is shown and the panel closes
    public static void OpenRewards(LobbyScene_Controller lobby)
    {
        Assert.NotNull(lobby.m_pRewardResultPanel);
        Assert.True(RunUntil(() =>
        {
            if (lobby.m_pRewardResultPanel == null) return true;
            lobby.m_pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().UpdateRewardResult();
            return false;
        }, 3000));
    }

    // the text of the lobby's OK pop-up while it is shown
    public static string OkText(LobbyScene_Controller lobby) =>
        lobby.m_pFeedBackPanel.m_pOkPanel.gameObject.activeSelf ? lobby.m_pFeedBackPanel.m_pOkPanel.transform.Find("Label").GetComponent<UILabel>().text : null;

    public static bool RunUntil(Func<bool> done, int maxFrames = 20000) =>
        EngineLoop.RunUntil(done, maxFrames, 60) >= 0 && done();

    public static T Controller<T>() where T : Component
    {
        GameObject go = GameObject.Find("SceneController");
        return go != null ? go.GetComponent<T>() : null;
    }

    public static bool InScene(string name) => SceneManager.GetActiveScene().name == name && Controller<Component>() != null;

    // a new player signs up from the login screen and enters the lobby
    public static LobbyScene_Controller NewPlayerInLobby(string nickName)
    {
        Fresh();
        Assert.True(RunUntil(() => { Player.LoginTaps(nickName); return SceneManager.GetActiveScene().name == "LobbyScene"; }));
        RunUntil(() => false, 120);
        return Controller<LobbyScene_Controller>();
    }

    // the one player the server stand-in keeps
    public static GameServer.Player Saved => GameServer.Players[0];

    // waits until the game's request queue is empty again
    public static void Settle() => Assert.True(RunUntil(() => !WebServer.Instance.GetIsRequesting(), 5000));
}
