/*
 * Scrolls a material's texture offset by speed units per second, every frame.
 */
using UnityEngine;

// UV をスクロールさせるスクリプト



public class UVRotator : MonoBehaviour
{
    Material material;

    public Vector2 speed;
    public bool isChangeSource = false;  //resourceでの制御か？とした

    // 開始時のロード処理
    void Start()
    {
        // When set, the change reaches the shared material asset and every renderer using it, not
        // a per-object copy.
        if (isChangeSource)
        {
            material = renderer.sharedMaterial;   //sharedまでにしたのはmaterialだと本来のマテリアルが
            //変わらない
        }
        else
        {
            material = renderer.material;
        }
    }

    void Update()
    {
        material.mainTextureOffset += speed * Time.deltaTime;
    }
}
