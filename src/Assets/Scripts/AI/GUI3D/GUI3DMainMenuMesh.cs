/*
 * Spins the object at rotSpeed degrees per second on each axis while the mouse hovers over its
 * collider. Entering adds Rotate to OnUpdate, and leaving removes it.
 */
using UnityEngine;

public class GUI3DMainMenuMesh : MonoBehaviour {
    VoidFunction OnUpdate = () => { };

    void Update() {
        OnUpdate();
    }

    void OnMouseEnter() {
        OnUpdate += Rotate;
    }

    void OnMouseExit() {
        OnUpdate -= Rotate;
    }

    void OnMouseDown() {
        OnButtonPressed();
    }

    void OnButtonPressed() {
    }

    public Vector3 rotSpeed;
    void Rotate() {
        transform.Rotate(rotSpeed * Time.deltaTime);
    }
}
