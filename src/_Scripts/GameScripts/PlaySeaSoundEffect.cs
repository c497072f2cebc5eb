using UnityEngine;

public class PlaySeaSoundEffect : MonoBehaviour
{
	public static float deltaZByCamera = -15f;
    public AudioClip[] sounds;
    public float volume = 1f;

    void Start()
    {
        PlaySound(0);
    }
    public void PlaySound(float deltaZ)
    {
        if (sounds.Length > 0)
        {
            AudioSource aSour = SoundMaster.PlayEffectAfter(0, sounds,
                transform.position + Vector3.forward * (deltaZ + deltaZByCamera));
            aSour.maxDistance = 30;
            aSour.volume *= volume;
        }
    }
}
