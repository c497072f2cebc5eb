using UnityEngine;

public class FireController : MonoBehaviour
{
    private Transform transform;
    private ParticleSystem fireSystem;
    public Color[] colors;
    Color color = Color.red;
    void Awake()
    {
        transform = gameObject.transform;
        fireSystem = particleSystem;
        if (Screen.height < 700)
        {
            fireSystem.gameObject.SetActive(false);
        }
    }
    public void UpdateSize()
    {
        fireSystem.startSize = Mathf.Sqrt(transform.localScale.sqrMagnitude);
    }
    public void UpdateColor()
    {
        fireSystem.startColor = color;
    }
    public void SetColor(Color color)
    {
        this.color = color;
        UpdateColor();
    }
    public void Burst(int size)
    {
        fireSystem.Emit(size);
    }
    public void IsVisible(bool isEmission)
    {
        if (fireSystem)
        {
            fireSystem.enableEmission = isEmission;
            fireSystem.renderer.enabled = isEmission;
        }
    }
}
