/*
 * Plays a sprite sheet on this object's material: the texture scale shows one cell of a countX by
 * countY grid, and Update steps the offset from cell to cell at frameRate. The frame advance is
 * computed from elapsed time, so frames are skipped rather than slowed when updates lag. playTimes
 * counts the loops left, and -1 only decreases further from zero, so it loops endlessly.
 */
using UnityEngine;

// Creates an animation by scrolling the texture.  Framerate independent.
public class UVAnimator : MonoBehaviour {

	public int countX = 4;
	public int countY = 4;
	public int frameRate = 30;
	public int playTimes = -1;
	
	private Material material;
	private int current;
	private float lastFrameTime;
	private float frameTime;
	private int framesTotal;
	
	private Vector2 scaleVector;
	private Vector2 offsetVector;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start(){
		this.framesTotal = this.countX * this.countY;
		this.scaleVector = new Vector2(1.0f/this.countX, 1.0f/this.countY);
		this.material = this.renderer.material;
		
		this.material.mainTextureScale = this.scaleVector;
		
		this.lastFrameTime = Time.time;
		this.frameTime = 1f/this.frameRate;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update(){
		// Frame intervals elapsed since the last step: at 30 fps, 0.05 s gives 1.5.
		float dTime = (Time.time - this.lastFrameTime) * this.frameRate;
		if(dTime > 1.0f && this.playTimes != 0){
			this.offsetVector.x = this.scaleVector.x * this.current;
			// Rows wrap out of x and are counted down from the top of the texture: 4x4 grid,
			// current 5 gives x 1.25, so row 1, y = 1-0.25*2 = 0.5, and x becomes 0.25.
			this.offsetVector.y = 1.0f-this.scaleVector.y*(1.0f + Mathf.Floor(this.offsetVector.x));
			this.offsetVector.x = this.offsetVector.x % 1;
			material.mainTextureOffset = this.offsetVector;
			// Keeps the fractional remainder, so dTime 1.5 backdates lastFrameTime by half a frame
			// rather than dropping it.
			this.lastFrameTime = Time.time - (dTime - Mathf.Floor(dTime))*this.frameTime;
			this.current += Mathf.FloorToInt(dTime);
			if(this.current >= this.framesTotal){
				--this.playTimes;
				this.current -= this.framesTotal;
			}
		}
	}
}
