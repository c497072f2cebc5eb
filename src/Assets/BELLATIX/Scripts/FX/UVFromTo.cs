/*
 * Slides the material's texture offset from fromOffset to toOffset over playTime seconds, counted
 * from the last Play call.
 */
using UnityEngine;

// UV を移動させるスクリプト



public class UVFromTo : MonoBehaviour
{
    Material material;
    float startTime;
    public Vector2 fromOffset;          //オフセットの初期値
    public Vector2 toOffset;            //オフセットの最終地
    public float playTime = 0.3f;

    // 開始時のロード処理
    void Start()
    {
        material = renderer.material;   //マテリアルを代入
        Play();
    }

    void Update()
    {
        // Lerp clamps its fraction, so with playTime 0.3 the offset is halfway at 0.15s and stays
        // at toOffset from 0.3s on.
        material.mainTextureOffset = Vector2.Lerp(fromOffset, toOffset, (Time.time - startTime) / playTime);
    }

    // 再生
    public void Play()
    {
        startTime = Time.time;          //開始時間を記録
    }
}
