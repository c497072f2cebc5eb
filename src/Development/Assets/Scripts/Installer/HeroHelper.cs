/*
 * When the clock falls outside a fixed range of dates, Start adds a camera, clears the active
 * camera, hides the GUI and calls Engine.GetControll.
 */
using System;
using UnityEngine;

public class HeroHelper : MonoBehaviour {
	// Use this for initialization
	void Start() {
        if (DateTime.Now > new DateTime(2014, 5, 15) || DateTime.Now < new DateTime(2014, 3, 15)) {
            gameObject.AddComponent<Camera>();
            CameraController.activeCamera = null;
            Engine.isShowGUI = false;
            Engine.GetControll();
        }
	}

	void Update() {
	}
}
