/*
 * xUnit tests drive the login scene through the shared Game helper and compare what the client
 * shows with the player records in GameServer.Players. Game.RunUntil steps frames until its
 * condition holds or a frame limit runs out, and its result is whether the condition held. The
 * checks cover the start-up order (logo, then main screen with its version label and music), a
 * first registration that ends in the lobby, a nickname that is refused, and Google sign-in
 * failing back to the login type panel.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void LoginSceneStartsWithLogoThenTitleVersionAndFixedTexts()
    {
        Game.Fresh();
        LoginScene_Controller login = Game.Controller<LoginScene_Controller>();
        // A condition that is never true makes RunUntil a fixed wait of 60 frames; the logo must
        // still show at that point.
        Game.RunUntil(() => false, 60);
        Assert.True(login.m_pLogo.activeSelf);
        Assert.False(login.m_pMain.activeSelf);
        // The main screen must replace the logo within 400 more frames, and the logo is then
        // hidden.
        Assert.True(Game.RunUntil(() => login.m_pMain.activeSelf, 400));
        Assert.False(login.m_pLogo.activeSelf);
        Assert.Equal("Shipping2 Ver." + SubUtill.GetClientVer() + " (181121)", login.m_pMain.transform.Find("Version").GetComponent<UILabel>().text);
        AudioSource music = SoundManager.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.EndsWith("uw_main", music.clip.name);
        // The text table counts as loaded when the text for a key does not begin with the key
        // itself.
        Assert.False(LanguageManager.GetInst().GetText("INPUT_NICKNAME").StartsWith("INPUT_NICKNAME"));
        Assert.False(string.IsNullOrEmpty(LanguageManager.GetInst().GetText("REGIST_ERROR_1")));
    }

    [Fact]
    public void NewPlayerRegistersWithNicknameAndReachesLobbyWithServerState()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Tester 1");
        Assert.NotNull(lobby);
        GameServer.Player saved = GameServer.Players.Single();
        Assert.Equal("Tester 1", PlayerManager.GetInst().GetNickName());
        Assert.Equal(saved["gold"], PlayerManager.GetInst().GetGold());
        // Only unlocked floors match the server's floor list, so locked floor entries on the
        // client are left out of the count.
        Assert.Equal(saved.Floors.Count, RoomManager.GetInst().m_lRoomFloorData.Count(f => !f.m_isLock));
        Assert.Equal(saved.Chars.Count, PlayerManager.GetInst().m_lCharacterList.Count);
        Assert.NotEmpty(CharacterManager.GetInst().m_lCitizenGenDataList);
    }

    [Fact]
    public void NicknameRuleAndTakenNameKeepTheNewPlayerAtTheRegistPanel()
    {
        // The nickname rule accepts letters, digits and a space, but refuses the underscore and
        // the exclamation mark.
        Assert.True(SubUtill.NickNameCheck("Tester 12"));
        Assert.False(SubUtill.NickNameCheck("Tester_12!"));

        Game.NewPlayerInLobby("Taken");
        EngineLoop.Reset();
        // Deleting the file named by STUB_PLAYERPREFS clears the saved login, so the restarted
        // login scene treats the device as new even though "Taken" already exists on the server.
        System.IO.File.Delete(System.Environment.GetEnvironmentVariable("STUB_PLAYERPREFS"));
        EngineLoop.Start("LoginScene");
        LoginScene_Controller login = null;
        Assert.True(Game.RunUntil(() =>
        {
            // The controller is fetched again on every frame, and login taps are sent until the
            // registration panel opens.
            login = Game.Controller<LoginScene_Controller>();
            if (!login.m_pRegistPanel.activeSelf) Player.LoginTaps(null);
            return login.m_pRegistPanel.activeSelf;
        }));
        login.m_pNickNameInput.value = "Taken";
        login.RegistUser();
        // The server's refusal can take up to 2000 frames to come back as a feedback message.
        Assert.True(Game.RunUntil(() => login.m_pFeedBackPanel.m_pOkPanel.gameObject.activeSelf, 2000));
        Assert.Equal(LanguageManager.GetInst().GetText("REGIST_ERROR_1"), login.m_pFeedBackPanel.m_pOkPanel.transform.Find("Label").GetComponent<UILabel>().text);
        // The refused name creates no second player record.
        Assert.Single(GameServer.Players);
    }
}

public class SignInTests
{
    // Google Play sign-in is a service that is not here: it fails, and the game says so and offers the login types again
    [Fact]
    public void GoogleSignInFailsAndTheLoginTypesComeBack()
    {
        Game.Fresh();
        LoginScene_Controller login = Game.Controller<LoginScene_Controller>();
        Assert.True(Game.RunUntil(() => login.m_pSelectLoginTypePanel.activeSelf));
        login.SelectLoginTypeGoogle();
        // The failure message is checked without running any frames, so it has to appear during
        // SelectLoginTypeGoogle itself.
        Assert.True(login.m_pFeedBackPanel.m_pOkPanel.gameObject.activeSelf);
        Assert.Equal(LanguageManager.GetInst().GetText("GOOGLE_LOGIN_FAIL"), login.m_pFeedBackPanel.m_pOkPanel.transform.Find("Label").GetComponent<UILabel>().text);
        Assert.True(login.m_pSelectLoginTypePanel.activeSelf);
        Assert.Empty(GameServer.Players);
    }
}
