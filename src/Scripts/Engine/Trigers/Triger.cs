/*
 * Base for grid triggers. Start snaps the object to whole x/z and registers it with Engine on one
 * of three tile sets: its own tile, every column of its row, or its tile plus the activePoints
 * offsets. It then disables itself when its position lies outside Engine.activeRect. OnTriger
 * starts PlayEffect only while active, but always returns delayTime + playTime. Subclasses
 * override OnTriger, Serialize and RestoreFromData, and append their data only when base.Serialize
 * returns 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class Triger : DescrMonoBeh
{
    public ActivationTypes activationType = ActivationTypes.OnTile;
    public Vector3[] activePoints;

    public float delayTime = 0f;
    public float playTime = 0f;
    public AudioClip soundOnTriger;
    public Transform showEffect;
    public Transform showUnitEffect;

    /// <summary>
    /// The description box sits 50 pixels below descBoxPos.
    /// </summary>
    protected static Rect descRect { get { return new Rect(descBoxPos.x, descBoxPos.y + 50, descBoxPos.width, descBoxPos.height); } }
    public Color color = Color.magenta;

    public virtual TrigerTypes trigerType
    {
        get
        {
            return TrigerTypes.UnSerializenle;
        }
    }

    public int x
    {
        get
        {
            return Mathf.RoundToInt(transform.position.x);
        }
    }

    public int z
    {
        get
        {
            return Mathf.RoundToInt(transform.position.z);
        }
    }

    public virtual Vector2 pos
    {
        get
        {
            Vector3 position = transform.position;
            return new Vector2(position.x, position.z);
        }
    }

    protected virtual void Start()
    {
        Vector3 p = transform.position;
        // These locals hide the x/z properties but use the same rounding, so registration matches
        // what the properties report later.
        int z = Mathf.RoundToInt(transform.position.z); 
        int x = Mathf.RoundToInt(transform.position.x);
        p = new Vector3(x, p.y, z);
        transform.position = p;

        if (activationType == ActivationTypes.OnTile)
        {
            Engine.TrigerAdd(this, x, z);
        }
        else if (activationType == ActivationTypes.OnGorizontalLine)
        {
            // Registers columns width down to 1. With width 3, that is (3,z), (2,z) and (1,z).
            for (int i = Engine.activeObject.width; i >= 1; i--)
            {
                Engine.TrigerAdd(this, i, z);
            }
        }
        else if (activationType == ActivationTypes.OnSelectPoints)
        {
            Engine.TrigerAdd(this, x, z);
            foreach (Vector3 v in activePoints)
            {
                // Offsets are truncated and then added to the snapped tile, so (1.6, 0, -1)
                // registers (x+1, z-1).
                Engine.TrigerAdd(this, x + (int)v.x, z + (int)v.z);
            }
        }

        // pos reads the already snapped position.
        if (!Engine.activeRect.Contains(pos))
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Вызывается один раз перед включением тригера ( для диалогов )
    /// </summary>
    /// <param name="fromUnit">От какого юнита</param>
    public virtual float OnTriger(Unit fromUnit, float waitTime)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(PlayEffect(fromUnit, waitTime));
        }
        return delayTime + playTime;
    }

    private IEnumerator PlayEffect(Unit fromUnit, float waitTime)
    {
        // Waiting one frame first means the unit position captured next is the one after that
        // frame.
        yield return null;

        Vector3 unitPos = fromUnit.transform.position;

        // Subtracts the frame already waited. With waitTime 1, delay 0.5 and deltaTime 0.02, this
        // waits 1.48 s.
        yield return new WaitForSeconds(waitTime - Time.deltaTime + delayTime);
        if (showEffect)
        {
            Instantiate(showEffect.gameObject, transform.position, showEffect.rotation);
        }
        if (showUnitEffect) 
        {
            Instantiate(showUnitEffect.gameObject, unitPos, showUnitEffect.rotation);
        }
        if (soundOnTriger != null)
        {
            SoundMaster.PlayEffectAfter(0f, soundOnTriger, unitPos);
        }
    }

    #region SaveLoad
    /// <summary>
    /// A return of 0 means nothing was written. Overrides add their fields only after a base call
    /// returns 1.
    /// </summary>
    public virtual int Serialize(int i, int j, Stream stream)
    {
        return 0;
    }

    public virtual void Delete() { }

    public virtual void RestoreFromData(ref int index, byte[] data) { }
    #endregion

    protected virtual void OnDrawGizmos()
    {
        Gizmos.color = color;
        if (activationType == ActivationTypes.OnGorizontalLine)
        {
            // The box is a fixed 10 units wide, whatever the level width.
            Gizmos.DrawWireCube(transform.position, new Vector3(10, 0.2f, 1));
        }
        else if (activationType == ActivationTypes.OnTile)
        {
            Gizmos.DrawWireSphere(transform.position, 0.3f);
        }
        else if (activationType == ActivationTypes.OnSelectPoints)
        {
            Vector3 curentPos = transform.position;
            Vector3 cube = new Vector3(0.9f, 0.1f, 0.9f);
            Gizmos.DrawWireCube(curentPos, cube);
            foreach (Vector3 v in activePoints)
            {
                // Draws the raw offsets, while Start registers the truncated ones.
                Gizmos.DrawWireCube(curentPos + v, cube);
            }
        }
        Gizmos.DrawSphere(transform.position, 0.15f);
    }
}
