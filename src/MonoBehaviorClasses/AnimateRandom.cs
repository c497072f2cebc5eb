/*
 * On start, shifts the clip's playback time and speed to random values around 1, spread by
 * deltaTime and deltaSpeed.
 */
using UnityEngine;

/// <summary>
/// Рандомизирует скорость клипа
/// </summary>
public class AnimateRandom : MonoBehaviour
{

    public AnimationClip clip;
	public float deltaSpeed = 1;
	public float deltaTime = 1;

	void Start () 
	{
		AnimationState state = animation[clip.name];
		state.time = 1 - (Random.value - 0.5f) * deltaTime;
        state.speed = 1 - (Random.value - 0.5f) * deltaSpeed; 
    }
}
