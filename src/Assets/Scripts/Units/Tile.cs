/*
 * Grid-cell base component: Awake snaps the position to whole x and z, and Start registers the
 * tile in Engine.tiles at those coordinates and hides it outside Engine.activeRect.
 */
using UnityEngine;

public class Tile : DescrMonoBeh
{
	
	public TeamTypes team = TeamTypes.None;
	
	private static Vector3 gizmoSize = new Vector3(1, 1, 1);
	
	public virtual int x {
		get { return (int)transform.position.x; }
	}
	
	public virtual int z {
		get { return (int)transform.position.z; }
	}
	
	public virtual Vector2 pos {
		get { return new Vector2(transform.position.x, transform.position.z); }
	}
	
    protected override void Awake()
    {
		base.Awake();
		Vector3 newPos = transform.position;
		// Awake runs before Start, so the int casts in x and z match the rounded position.
		newPos.x = Mathf.Round(newPos.x);
		newPos.z = Mathf.Round(newPos.z);
		transform.position = newPos;
    }
	
	protected virtual void Start(){
		try {
            Engine.tiles.SetValue(this, x, z);
        } catch (System.IndexOutOfRangeException ex) {
            // An out-of-range tile is logged and left unregistered, but the activeRect check still
            // runs.
            Debug.Log("Error! Tile position is out of range x=" + x + ", z=" + z + "\n" + ex.Message, gameObject);
        }
        if (!Engine.activeRect.Contains(new Vector2(x, z))) {
            gameObject.SetActive(false);
        }
	}
	
	protected virtual void Reset() {
	}
	
	protected virtual void OnDrawGizmos() {
		Gizmos.color = new Color(0.4f, 0.3f, 0.6f, 0.3f);
		// The cube is lifted by half its height so its base sits on the tile's plane.
		Gizmos.DrawCube(transform.position + new Vector3(0, gizmoSize.y * 0.5f, 0f), gizmoSize);
	}
}
