using UnityEngine;

public class ShadeController : MonoBehaviour
{
    Material curMateral; //указатель на текущий материал
    public Shader shdShade;//шейдер затемнеения
    public AnimationClip aniHide;
    public AnimationClip aniInHide;
    public AnimationClip aniHideOut;

    void Start()
    {
        //настроить шейдер у материала
        curMateral = renderer.material;
        curMateral.shader = shdShade;

        //добавить анимацию
        if (!animation)
        {
            gameObject.AddComponent<Animation>();
        }
        animation.AddClip(aniHide, "aniHide");
        animation.AddClip(aniInHide, "aniInHide");
        animation.AddClip(aniHideOut, "aniHideOut");
    }
    void OnGUI()
    {
        if (GUILayout.Button("Hide"))
        {
            animation.CrossFade("aniHide");
            animation.CrossFadeQueued("aniInHide");
        }
        if (GUILayout.Button("Hide Out"))
        {
            animation.CrossFade("aniHideOut");
        }
    }
}
