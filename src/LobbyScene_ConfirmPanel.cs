using UnityEngine;

/// <summary>
/// 로비 확인 패널. LobbyScene.cs가 using static으로 가져오지만 지금 쓰는 멤버는 없다.
/// </summary>
public class LobbyScene_ConfirmPanel : MonoBehaviour
{
}
