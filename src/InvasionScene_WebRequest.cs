using System.Collections.Generic;
using UnityEngine;

public class InvasionScene_WebRequest : MonoBehaviour
{
    public InvasionScene_Controller m_pInvasionScene;

    //인베전 종료시 판정 요청, 성공 유무 bool값, 페널티 SRL(페널티 인원만 요청만 True일때만 SRL 포인트 필요)
    public void InvasionEnd(bool isClear, List<int> paneltySrls)
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>();
        jsonData.Add("isClear", isClear);
        if (!isClear)
        {
            jsonData.Add("penaltySrls", paneltySrls);
        }

        // The request goes to occupation/captureEnd; the outcome comes back through
        // InvasionEndComplete or InvasionEndFail.
        WebServer.Instance.StartWebRequest("occupation/captureEnd", jsonData, true, WebServer.RequestData.Type.Play);
    }
    //인베이젼 스테이지 종료후 로비 씬에 바로 들어간다.
    public void InvasionEndComplete()
    {
        AutoFade.LoadLevel("LobbyScene");
    }
    //인베이젼 끝나고 발생 되는 에러는 이곳으로 처리하면될 것이오
    public void InvasionEndFail(int failType)
    {
        // The popup shows the endpoint and the failure code on two lines.
        string errMsg = "occupation/captureEnd" + "\n" + failType;

        m_pInvasionScene.OpenOkPanel(errMsg, UI_Ok.State.Normal);
    }
}
