/*
 * Shared audio clips, animation, textures, GUI skin and 3D GUI prefabs, set on a Defaults asset in
 * Resources and reached through the static instance.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Defaults : MonoBehaviour {
	public AudioClip defaultSoundBeep;
	public AudioClip soundSilent;
	public AudioClip soundButtonPress;
	public AudioClip soundButtonUndo;
	
	public AudioClip soundUnitTake;
	public AudioClip[] soundsUnitPut;

	public AudioClip soundNewAchieve;
	public AudioClip soundNewItem;
	
	public AudioClip[] soundsHelper;
	public AudioClip[] soundsHero;
	public AudioClip[] soundsElder;
	public AudioClip[] soundsEnemy1;
	public AudioClip[] soundsEnemy2;
	
	public AnimationClip aniDefault;
	public Texture icoDefault;
	public Texture texDefault;

	public Texture2D GUIAtlas;
	public GUISkin gameSkin;

	public Transform GUI3DPanel;
	public Transform GUI3DBox;
	public Transform GUI3DWindow;
	
	public FadeOutIn fadeEffect;
	
	// Static singleton property
	public static volatile Defaults instance = CreateSigleton();
	
	/// <summary>
	/// This runs during the class's static initialization, so the first access to Defaults triggers
	/// the Resources load. The as-cast leaves instance null when no asset named Defaults of this
	/// type exists.
	/// </summary>
	private static Defaults CreateSigleton () {
		print ("Load Defaults");
		return Resources.Load("Defaults", typeof(Defaults)) as Defaults;
	}
}
