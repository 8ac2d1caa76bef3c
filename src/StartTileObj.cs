/*
 * Entering this tile during a started run ends the run: navigators are hidden, monsters are set to
 * StandBy, and any open box or rescue target is released. On stage 1 the character is halted in
 * place; on other stages the previous map loads. Leaving it restarts a stopped run with 2 s of
 * invincibility and shows the navigators again. Monsters touching it bounce off.
 */
using UnityEngine;
public class StartTileObj : MonoBehaviour {
    void OnTriggerEnter2D(Collider2D col) {
        // Monsters bounce off using their current move direction.
        if (col.CompareTag("Monster")) col.GetComponent<Monster>().ReflectionMove(col.GetComponent<Monster>().GetMoveDir(), 1);
        if (col.CompareTag("Character")) {
            Character _scr = col.GetComponent<Character>();
            if (_scr.m_pPlayScene.IsStart()) {
                _scr.m_pPlayScene.SetStart(false);
                _scr.m_pPlayScene.m_pNavigatorDistance.gameObject.SetActive(false);
                _scr.m_pPlayScene.m_pNavigatorStick.gameObject.SetActive(false);
                for (int i = 0; i < _scr.m_pPlayScene.GetNowStage().m_pMonsters.Count; i++) {
                    _scr.m_pPlayScene.GetNowStage().m_pMonsters[i].SetMonsterState(Monster.MonsterState.StandBy);
                }
                if (_scr.GetNowBox() != null) {
                    _scr.GetNowBox().CloseBox();
                    _scr.SetNowBox(null);
                }
                if (_scr.GetNowRescueCharacter() != null) {
                    _scr.GetNowRescueCharacter().RescueOut();
                    _scr.SetNowRescueChracter(null);
                }
                if (_scr.m_pPlayScene.GetNowStageNum() == 1) {
                    _scr.m_pPlayScene.SetStart(false);
                    _scr.SetMoveLock(true);
                    _scr.SetNowSpeed(0);
                    // Calling Move at speed 0 keeps the facing without moving; the stored move
                    // speed is restored before MoveEnd.
                    _scr.Move(_scr.GetMoveDir());
                    _scr.SetNowSpeed(_scr.GetMoveSpeed());
                    _scr.MoveEnd(false);
                }
                else _scr.m_pPlayScene.PrevMap();
            }
        }
    }
    void OnTriggerExit2D(Collider2D col) {
        if (col.CompareTag("Character")) {
            Character _scr = col.GetComponent<Character>();
            if (!_scr.m_pPlayScene.IsStart()) {
                // Invincibility is granted only when the exit actually restarts the run.
                _scr.StartInvincible(2.0f);
                _scr.m_pPlayScene.SetStart(true);
            }
            _scr.m_pPlayScene.m_pNavigatorDistance.gameObject.SetActive(true);
            _scr.m_pPlayScene.m_pNavigatorStick.gameObject.SetActive(true);
        }
    }
}
