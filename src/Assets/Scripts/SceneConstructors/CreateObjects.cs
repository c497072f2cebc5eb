/*
 * Shows a unit's mesh as a spinning 3D preview in the GUI, with a panel behind it. Start builds
 * both objects once; OnGUI then draws a transparent window every frame and moves the background
 * panel onto that window's rectangle.
 */
using UnityEngine;

public class CreateObjects : MonoBehaviour {

    public Unit unit;

    public Transform boxBack;

    private GUI3D.GUI3DObject model;
    private GUI3D.GUI3DObject background;

    private Rect tempRect;

    void Start () {
        Transform mesh = unit.transform.FindChild("mesh");
        tempRect = new Rect(Screen.width * 0.5f + 100, 120, 230, 230);
        if (mesh) model = new GUI3D.GUI3DObject(mesh, tempRect, GUI3D.AlignmentTypes.LowerCenter, 10);

        // The rotation setup is skipped when the unit has no child named mesh, because model stays
        // null then.
        if (mesh) {
        Rotator rot= model.transform.gameObject.AddComponent<Rotator>();
        rot.axis = rot.transform.TransformDirection(Vector3.up);
        model.transform.Rotate(Vector3.right, -10, Space.World);
        rot.rotSpeed = 60;
        }

        background = new GUI3D.GUI3DPanel(tempRect, 13);
    }//func end

    void OnGUI()
    {
        Rect tmpR = new Rect(Screen.width * 0.5f - 400, Screen.height * 0.5f - 300, 400, 300);
        GUI.Box(tmpR, string.Empty, Defaults.instance.gameSkin.GetStyle("WindowTransparent"));
        background.position = tmpR;
    }//fn
        
}//class end
