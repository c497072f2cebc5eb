/*
 * Places copies of 3D models in front of the main camera so they cover given screen-space GUI
 * rects. Each GUI3DObject adds itself to the list of the single GUI3D instance, so a GUI3D
 * component must have run Awake first. The component checks the screen size each frame and re-fits
 * every registered object when it changes. GUI3DPanel stretches its model to the full rect instead
 * of scaling it uniformly.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUI3D : MonoBehaviour {
    static GUI3D instance;
    List<GUI3DObject> objects = new List<GUI3DObject>();

    public enum AlignmentTypes { MiddleCenter, LowerCenter }

    public class GUI3DObject {
        protected float gasketDeltaSize;
        AlignmentTypes alignment;
        protected Transform trans;
        protected Rect pos;
        protected Vector3 exmpScale;
        float depth = 1;

        public GUI3DObject(Transform exemple, Rect guiPos, AlignmentTypes objAlignment, float objDepth) {
            trans = Instantiate(exemple) as Transform;
            if (trans.animation)
                trans.animation.Stop();

            // Parented to the camera so local coordinates are camera space; the example's rotation
            // is then reapplied relative to the camera.
            trans.parent = Camera.main.transform;
            trans.localRotation = exemple.localRotation;
            exmpScale = exemple.localScale;
            alignment = objAlignment;
            depth = objDepth;

            pos = guiPos;
            UpdatePosition();

            instance.objects.Add(this);
        }

        public Transform transform {
            get { return trans; }
        }

        public Rect position {
            get { return pos; }
            set {
                if (pos != value) {
                    pos = value;
                    UpdatePosition();
                }
            }
        }

        public virtual void UpdatePosition() {
            float nearClip = Camera.main.nearClipPlane + depth;
            // World units per screen pixel at distance nearClip: tan(fov/2) · distance · 2 /
            // screen height, since fov/360·π is half the vertical field of view in radians. With
            // fov 60, near plane 0.3, depth 1 and a 600 px screen: tan 30° ≈ 0.577, × 1.3 × 2 /
            // 600 ≈ 0.0025.
            gasketDeltaSize = Mathf.Tan(Camera.main.fieldOfView / 360 * Mathf.PI) * nearClip * 2 / screenHeight;
            // The scale is uniform and comes from the rect height only, keeping the model's
            // proportions.
            float scale = pos.height * gasketDeltaSize;
            trans.localScale = scale * exmpScale;

            // X places the rect's centre relative to the screen centre, and y is negated because
            // GUI y runs down. LowerCenter puts the model's origin on the rect's bottom edge, and
            // MiddleCenter puts it on the rect's centre.
            if (alignment == AlignmentTypes.LowerCenter) {
                trans.localPosition = new Vector3(
                    (pos.x + (pos.width - screenWidth) * 0.5f) * gasketDeltaSize,
                    -(pos.y + pos.height - screenHeight * 0.5f) * gasketDeltaSize,
                    nearClip
                    );
            }
            else {
                trans.localPosition = new Vector3(
                    (pos.x + (pos.width - screenWidth) * 0.5f) * gasketDeltaSize,
                    -(pos.y + (pos.height - screenHeight) * 0.5f) * gasketDeltaSize,
                    nearClip
                    );
            }

        }

        public void Destroy() {
            if (trans)
                Object.Destroy(trans.gameObject);
            instance.objects.Remove(this);
        }
    }

    public class GUI3DPanel : GUI3DObject {
        public GUI3DPanel(Rect guiPos, float objDepth)
            : this(Defaults.instance.GUI3DPanel, guiPos, objDepth) {
        }

        public GUI3DPanel(Rect guiPos, float objDepth, Texture texture)
            : this(guiPos, objDepth) {
            trans.renderer.material.mainTexture = texture;
        }

        public GUI3DPanel(Rect guiPos, float objDepth, Material material)
            : this(guiPos, objDepth) {
            trans.renderer.material = material;
        }

        public GUI3DPanel(Transform exemple, Rect guiPos, float objDepth)
            : base(exemple, guiPos, AlignmentTypes.MiddleCenter, objDepth) {
        }

        public override void UpdatePosition() {
            base.UpdatePosition();
            // Width and height stretch separately, and depth follows the height.
            trans.localScale = new Vector3(
                pos.width * gasketDeltaSize * exmpScale.x,
                pos.height * gasketDeltaSize * exmpScale.y,
                pos.height * gasketDeltaSize * exmpScale.z
                );
        }
    }

    void Awake() {
        instance = this;
    }

    void Start() {
        OnScreenResize();
    }

    /// <summary>
    /// UpdatePosition reads these; they stay at 800 × 600 until Start reads the real screen size.
    /// </summary>
    static float screenWidth = 800, screenHeight = 600;
    void Update() {
        if (screenWidth != Screen.width || screenHeight != Screen.height) {
            OnScreenResize();
        }
    }

    void OnScreenResize() {
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        foreach (GUI3DObject obj in objects) {
            obj.UpdatePosition();
        }
    }

    public static GUI3DObject Create(Transform exemple, Rect guiPos, AlignmentTypes objAlignment, float objDepth) {
        return new GUI3DObject(exemple, guiPos, objAlignment, objDepth);
    }

    public static void Remove(GUI3DObject toRemove) {
        toRemove.Destroy();
    }


    public static Vector3 ScreenToGUIPoint(Vector3 screenPoint) {
        // Flips y between screen space (up from the bottom) and GUI space (down from the top); x
        // and z pass through.
        screenPoint.y = Screen.height - screenPoint.y;
        return screenPoint;
    }
}
