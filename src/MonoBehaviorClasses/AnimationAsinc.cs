using UnityEngine;

/// <summary>
/// Анимация по умолчанию будет со значением asincValue. Скорость задается targetSpeed.
/// </summary>
public class AnimationAsinc : MonoBehaviour
{

    public AnimationClip targetClip;
    public float asincValue = 0.5f;
    public float targetSpeed = 1;

    void Start()
    {
        animation[targetClip.name].time = asincValue;
        animation[targetClip.name].speed = targetSpeed;
    }
}
