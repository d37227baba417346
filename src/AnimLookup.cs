using UnityEngine;
using System.Collections.Generic;		// C# List (kind of like std::vector from the C++ standard library)

// The old game was defined with a single texture atlas that contains all the frames for all the animations.
// This script provides a nice wrapper around that texture atlas to make working with it easier and to clean
// up the code.
// The idea is generally that you provide a texture atlas to the  empty game object and specify a list of
// all the frame rectangles.  This list is really the key to having everything work correctly.

// It works by saving off all the sprites that get made from the texture and indexing into them as needed.

public class AnimLookup : MonoBehaviour {

	// Scale everything down to match the same size as the original game
	public bool scaleDown = false;

	// The first frame to start on when the game starts
	public int startingFrame;

	// Rect Sprite coordinates from the atlas file (flipped vertically and indexed left to right)
	// -- The list is organized as RightAnimFrames, LeftAnimFrames, UpAnimFrames, DownAnimFrames
	// NOTE: we use a list instead of static-sized array, because we can own child objects
	//		to this object and pass in wrapper sheets that reference the same texture
	//		but they essentially point to a subset of the same texture (we can take advantage of this)
	public List<Rect> frameRects = null;

	// -- Private -- 

	private List<Sprite> m_frameSprites = null;
	/// <summary>
	/// This must stay a valid index into m_frameSprites once sprites exist, or RefreshTexture will
	/// throw.
	/// </summary>
	private int m_currentFrame = 0;
	private bool m_facingRight;
	private float m_frameTimer = 0.0f;

	private List<AnimData> m_anims = null;
	private AnimData m_activeAnim = null;

	private SpriteRenderer m_spriteRenderer = null;

	void Awake()
	{
		m_anims = new List<AnimData>();
		m_activeAnim = null;
		m_currentFrame = startingFrame;
		m_facingRight = true;
		m_frameTimer = 0.0f;

		m_frameSprites = new List<Sprite>();

		// Get the component for rendering the texture
		m_spriteRenderer = GetComponent<SpriteRenderer>();
		
		// This is kind of a special case where if an animation lookup has no frame rects,
		// then we assume that it is actually a child of a larger texture sheet and we
		// need to get those parent rects to do the indexing correctly
		// (This is for the layering of many forward facing Mario state sheets instead of going back and left/right
		//  reflections)
		bool setParentFrameRects = false;
		// A child with no rects of its own shares the parent's list object, not a copy, so any
		// change to one list shows in both.
		if(frameRects.Count == 0 && transform.parent != null){
			// setting parent frames
			AnimLookup parentLookup = transform.parent.GetComponent<AnimLookup>();
			if(parentLookup != null){
				// The vertical flip below is skipped for shared rects, so that the same list is
				// not flipped a second time.
				frameRects = parentLookup.frameRects;
				setParentFrameRects = true;
			}
		}
		
		
		// -- We want to flip the image coordinates vertically From IMAGES -> UNITY SPRITE coordinates (lower left 0.0, 0.0)
		// (This is really annoying because it takes the original image coordinates and flips it from Upper left to Lower left)
		// Do this flip is only necessary when resources were imported from the original game assets. It is not necessary
		// when creating materials for stuff like tiles.
		if(setParentFrameRects == false){
			
			// Get a handle to the texture
			Texture2D tex = m_spriteRenderer.sprite.texture;
			
			// Iterate over the UV rectangles
			for(int rect_iter=0; rect_iter < frameRects.Count; rect_iter++){
				
				// Flip the image's coordinate system vertically from upper left (0, 0) to lower left (0, 0)
				float x = frameRects[rect_iter].x;
				// This turns a top-left image rect into Unity's bottom-left space: with a texture
				// height of 256, y = 16 and h = 32, the new y is 256 - 16 - 32 = 208.
				float y = frameRects[rect_iter].y;
				float w = frameRects[rect_iter].width;
				float h = frameRects[rect_iter].height;
				
				// Store the new rect
				frameRects[rect_iter] = new Rect(x, tex.height-y-h, w, h);
			}
		}
		
		// Create the frame sprites
		IndexFrames();
	}


	// Use this for initialization
	void Start ()
	{	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// If there is an active animation that is non-static
		if(m_activeAnim != null && m_activeAnim.frameTime > 0.0f){
			
			// Do the timing logic here
			if(m_frameTimer <= 0.0f){
				// Increment the sprite
				m_frameTimer = m_activeAnim.frameTime;
				// The timer is rearmed before stepping, so each frame stays up for about frameTime
				// plus the one tick on which the timer reaches zero.
				m_currentFrame = m_activeAnim.GetNextFrame();
				RefreshTexture();
				
				// If the anim isn't a loop and it's reached the last frame, remove the reference to it
				// (the last sprite stays up as a static image)
				if(!m_activeAnim.isLooping && m_activeAnim.GetIsAtLastFrame()){
					// Clearing the anim stops further stepping, and the last frame stays on
					// screen. A later PlayAnimation with the same name restarts it, because the
					// name check then sees null.
					m_activeAnim = null;
				}
			}else{
				// Decrement the timer
				m_frameTimer -= Time.deltaTime;
			}
		}
	}
	
	
	public void IndexFrames() {
		// Clear the current list
		m_frameSprites.Clear();
		
		// With no sprite on the renderer there is no texture to cut, so the list stays empty and
		// RefreshTexture does nothing.
		if(m_spriteRenderer.sprite != null) {
			// -- Sprite Creation
			// Generate all the created Sprites from the texture
			Texture2D spriteTexture = m_spriteRenderer.sprite.texture;
			// Each sprite is built at the same index as its rect, so frame numbers in animations
			// index both lists alike. Every pivot is the centre of its rect.
			for(int rectIter=0; rectIter < frameRects.Count; rectIter++){
				
				// Create a sprite from the rect
				Sprite buildSprite = Sprite.Create(spriteTexture, frameRects[rectIter], new Vector2(0.5f, 0.5f));
				
				// Add the Sprite to the list. It can now be drawn to the screen by referencing the spriteList's index
				m_frameSprites.Add(buildSprite);	
			}
			
			// Refresh the texture
			RefreshTexture();	
		}
	}
	
	// -- Convenience method to update the sprite texture a game object is pointed at
	private void RefreshTexture(){
		
		// If there are rendered sprites (this function might be called before the sprites have loaded into memory)
		if(m_frameSprites.Count > 0) {	
			
			// Update the sprite renderer's sprite
			m_spriteRenderer.sprite = m_frameSprites[m_currentFrame];
			
			// If we're displaying it scaled down, then we need to do some weird stuff with localScale
			// to make the sprite look like the original game
			if(scaleDown == true){
				// NOTE: We could fix this in the editor, but since I'm also managing collider size (which was set in editor
				//		I'm just automatically re-scaling every time
				// Here we scale down the image by a third, but we have to do it with
				// localScale since the actual managed object is different
				float scale = 1.0f / 1.5f;
				// 1 / 1.5 is about 0.667. A negative x mirrors the sprite to face left.
				if(m_facingRight == true){
					transform.localScale = new Vector3(scale, scale, 1.0f);
				}else{
					// Flip around the correct way if we're facing backwards
					transform.localScale = new Vector3(-scale, scale, 1.0f);
				}
			}
		}
	}
	

	public void RegisterAnimation(string name, int[] frames, float frameSecs){
		// Create and add the animation object
		AnimData anim = new AnimData(name, frames, frameSecs);
		// Names are not checked for duplicates here.
		m_anims.Add(anim);
	}
	
	/// <summary>
	/// Asking again for the anim that is already playing neither restarts it nor changes its loop
	/// flag.
	/// </summary>
	public void PlayAnimation(string name, bool loop = true){
		
		// Only reset the anim if the active anim is null or it differs from what's being asked to play
		if(m_activeAnim == null || m_activeAnim.name != name){
			// Get a reference to the active anim
			m_activeAnim = FindAnimation(name);
			// The name must already be registered, since the result of FindAnimation is used
			// directly.
			m_activeAnim.isLooping = loop;
			
			// Reset current frame to be the first of the array
			m_currentFrame = m_activeAnim.ResetFrameIndex();
			
			// Reset timer
			m_frameTimer = m_activeAnim.frameTime;
			
			// The first frame shows at once. The timer was just set, so Update waits a full
			// frameTime before stepping.
			RefreshTexture();
		}
	}
	
	private AnimData FindAnimation(string name){
		// Return the anim if there is a name match
		foreach(AnimData anim in m_anims){
			if(anim.name == name){
				return anim;
			}
		}
		// Returns null when no registered anim has this name. Duplicate names resolve to the first
		// one registered.
		return null;
	}
	
	// Convenience method that will animate on top of a framerect if it is supplied an integer
	public void SetFixedOnFrame(int frame)
	{
		// Dropping the anim stops Update from overwriting the fixed frame.
		m_activeAnim = null;
		m_currentFrame = frame;
		RefreshTexture();
	}
	
	// -- Properties --
	
	public bool FacingRight {
		get { return m_facingRight; }
		set { 
			// Set the data member
			m_facingRight = value;
			
			// If we're displaying it scaled down, then we need to do some weird stuff with localScale
			// to make the sprite look like the original game
			if(scaleDown == true){
				// Get the scale of the component
				float scale = transform.localScale.x;
				if(m_facingRight == true){
					transform.localScale = new Vector3(scale, scale, 1.0f);
				}else{
					// Flip around the correct way if we're facing backwards
					transform.localScale = new Vector3(-scale, scale, 1.0f);
				}
			}
			
			RefreshTexture();
		}
	}
	
	public string ActiveAnimName {
		// Gives an empty string when no anim is active, including after a non-looping anim has
		// finished.
		get { if(m_activeAnim != null){ return m_activeAnim.name; }else { return string.Empty; } }
	}
	
}
