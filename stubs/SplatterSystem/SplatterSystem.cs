// Stand-in for the Splatter System plug-in (SplatterSystem): leaves copies of SplatterData's prefab with randomised scale, angle, colour and alpha; compiled into the game.
using UnityEngine;

public class SplatterSystem : MonoBehaviour
{
    static SplatterSystem instance;

    public static SplatterSystem Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("SplatterSystem").AddComponent<SplatterSystem>();
            return instance;
        }
    }

    void Awake() { if (instance == null) instance = this; }

    public void LeaveSplatter(SplatterData data, Vector3 position, GameObject parent, int damage)
    {
        if (data == null || data.SplatterPrefab == null) return;
        for (int i = 0; i < data.NumberOfSplattersPerEmission; i++)
        {
            GameObject go = Instantiate(data.SplatterPrefab);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.transform.position = position + new Vector3(Random.Range(-data.RandomPosRange, data.RandomPosRange), Random.Range(-data.RandomPosRange, data.RandomPosRange), 0f);
            go.transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(data.MinAngle, data.MaxAngle));
            go.transform.localScale = Vector3.one * Random.Range(data.MinScale, data.MaxScale);
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr == null) continue;
            if (data.SplatterSprites != null && data.SplatterSprites.Length > 0) sr.sprite = data.SplatterSprites[Random.Range(0, data.SplatterSprites.Length)];
            float intensity = Random.Range(data.MinIntensity, data.MaxIntensity);
            sr.color = new Color(data.SplatterColor.r * intensity, data.SplatterColor.g * intensity, data.SplatterColor.b * intensity, Random.Range(data.MinAlpha, data.MaxAlpha));
        }
    }
}
