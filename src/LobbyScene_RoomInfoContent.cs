/*
 * One row of a room's info list. Init always sets the checkbox sprite and writes "<localized text>
 * : <value>", where the enum value only chooses the text key; for example, Slot with 3 shows the
 * "SLOT" text followed by " : 3".
 */
using UnityEngine;

public class LobbyScene_RoomInfoContent : MonoBehaviour {

	/// <summary>
	/// Each member maps to one label key: PLUS_POPULATION, SLOT, PLUS_HAPPINESS, OUTPUT or GATE_HP.
	/// </summary>
	public enum Type {
		Population,
		Slot,
		Happiness,
		Output,
		Hp
	}

	public void Init(Type type, int value)
	{
		switch(type) {
			case Type.Population:
				GetComponent<UISprite>().spriteName = "lobby_checkbox";
				transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PLUS_POPULATION") + " : " + value;
				break;
			case Type.Slot:
				GetComponent<UISprite>().spriteName = "lobby_checkbox";
				transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SLOT") + " : " + value;
				break;
			case Type.Happiness:
				GetComponent<UISprite>().spriteName = "lobby_checkbox";
				transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PLUS_HAPPINESS") + " : " + value;
				break;
			case Type.Output:
				GetComponent<UISprite>().spriteName = "lobby_checkbox";
				transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("OUTPUT") + " : " + value;
				break;
			case Type.Hp:
				GetComponent<UISprite>().spriteName = "lobby_checkbox";
				transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GATE_HP") + " : " + value;
				break;
		}
	}
}
