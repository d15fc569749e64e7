/*
 * A menu button driven by UI camera events for mouse and touch, and by gamepad polling. When
 * enabled, it stays hidden at zero scale for showDelay seconds of real time and then, if
 * startsSelected, selects itself 0.25 s later. A state value (-1 inactive, 0 idle, 1 hovered, 2
 * pressed, 3 fired) sets the target scale and tint, and Update springs the scale toward that
 * target. While selected, Update either fires the button or reads the pad to press it or move the
 * selection to the nearest button in that direction. Firing broadcasts actionMethod, with this
 * object's name, to the GameControl object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class eUIButton : MonoBehaviour {
	
	public bool squishy = true;
	public bool resize = true;
	/// <summary>
	/// This is the method broadcast when the button fires, and UIBuyItem replaces it with its own.
	/// </summary>
	[HideInInspector]
	public string actionMethod = "ButtonClicked";
	public bool startsSelected;
	public float showDelay = 1; //0 means come in immediately
	
	/// <summary>
	/// Found once in Awake, Send broadcasts to this object and its children.
	/// </summary>
	GameObject target;
	
	public eUIButton selectOnUp;
	public eUIButton selectOnDown;
	public eUIButton selectOnLeft;
	public eUIButton selectOnRight;
	
	/// <summary>
	/// The spring state is shared by Update, which moves it, and ChangeState, which resets it.
	/// </summary>
	float targetScale = 1;
	float currentScale = 1;
    float springVelocity;
	
	//disabled state
	int state = 0;
	
	UISprite buttonSprite;
	/// <summary>
	/// The base colour that all tints are made from. It is read from the sprite in Awake and can be
	/// replaced from outside.
	/// </summary>
	[HideInInspector]
	public Color buttonColor;
	
	ElvoniaTools elvoniaTools;
	
	//smoosh
	float randomOffset;
	float myDelta;

	void Awake () {
		elvoniaTools = FindObjectOfType( typeof( ElvoniaTools ) ) as ElvoniaTools;
	
		target = GameObject.Find("GameControl");
		
		buttonSprite = gameObject.GetComponent<UISprite>();
		if(buttonSprite){
			buttonColor = buttonSprite.color;
		}
		
		randomOffset = Random.Range(0f, 100f);
	} 
	
	void OnEnable () {
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		
		// With a delay set, the button shrinks to zero and parks in state -1, which stops Update
		// from animating or acting until Show runs.
		if(showDelay != 0){
			springVelocity = 0;
			state = -1;
			currentScale = 0;
			targetScale = 0;
			transform.localScale = Vector3.zero;

			StartCoroutine("ShownDelayCR");
			return;
		}
		
		if(startsSelected){
			ChangeState(0);
			StartCoroutine("SelectButtonDelayCR");
			
		}else{		
			ChangeState(0);
			OnHover(false);
			return;
		}
	}

	IEnumerator ShownDelayCR () {
		// Uses real time, so the delay runs regardless of Time.timeScale.
		float done = Time.realtimeSinceStartup + showDelay;
		while(Time.realtimeSinceStartup < done){
			yield return null;
		}
		Show();
	}
	
	/// <summary>
	/// The target becomes 1 while currentScale is still 0, so the spring grows the button in from
	/// nothing.
	/// </summary>
	void Show () {
		ChangeState(0);
		if(startsSelected){
			StartCoroutine("SelectButtonDelayCR");	
		}
	}
	
	IEnumerator SelectButtonDelayCR () {
		float done = Time.realtimeSinceStartup + 0.25f;
		while(Time.realtimeSinceStartup < done){
			yield return null;
		}
		
		SelectButton();
	}
	
	void SelectButton () {
		
		// With touch or keyboard control, nothing is selected and the button is just shown without
		// hover.
		if(eInput.controlType == "touch" || eInput.controlType == "keyboard"){
			OnHover(false);
			return;
		}
		
		UICamera.selectedObject = gameObject;
		OnHover(true);
	}
	
	void OnEnableBUTTONKEYS () {
		if(startsSelected){
			// If no object is highlighted, highlight this one
			if (UICamera.selectedObject == null || !NGUITools.GetActive(UICamera.selectedObject))
				UICamera.selectedObject = gameObject;
			else UICamera.Notify(gameObject, "OnHover", true);
		}
	}
	
	/// <summary>
	/// These are UI camera events, and they are ignored while the component is disabled.
	/// </summary>
	void OnSelect (bool isOver) { if (enabled)
		{
			if (isOver){
				ChangeState(1);
			}
			else ChangeState(0);
		}
	}
	
	void OnHover (bool isOver) { if (enabled)
		{
			if (isOver){
				ChangeState(1);
			}
			else ChangeState(0);
		}
	}
	
	/// <summary>
	/// Presses are ignored while ElvoniaTools.buttonReady is false.
	/// </summary>
	void OnPress (bool isPressed) { if (enabled && elvoniaTools.buttonReady) {
			if (isPressed){
				ChangeState(2);
			}
			else ChangeState(0);
		}
	}
	
	/// <summary>
	/// Starts the 0.5 s button timer and fires the button through state 3.
	/// </summary>
	void DoAction() {
		elvoniaTools.ButtonTimer( 0.5f );
		ChangeState(3);
	}
	
	IEnumerator MakeIdleCR () {
		float done = Time.realtimeSinceStartup + 0.4f;
		while(Time.realtimeSinceStartup < done){
			yield return null;
		}
		
		UICamera.selectedObject = null;
		ChangeState(0);
	}

	// Update is called once per frame
	void Update () {
		
		// State -1 (hidden or just fired) freezes both the scale and input.
		if(state == -1){ return; }
		
         float springStrength = 0.25f;
         float damping = 0.8f;
 
        // Each frame, the velocity gains 0.25 of the remaining gap and is then multiplied by 0.8.
        // From 1 toward 1.1, the velocity is 0.02 and then 0.032, giving scales of 1.02 and then
        // 1.052.
        springVelocity = (springVelocity + (targetScale - currentScale) * springStrength) * damping;
            currentScale += springVelocity;
		
		// When squishy is off, myDelta keeps its starting value of 0.
		if(squishy){
			myDelta = Mathf.Sin((Time.realtimeSinceStartup + randomOffset) * 5) * 0.04f;
		}

		// In screenshot mode, the scale is forced to 1 with no wobble.
		if(elvoniaTools.screenshot){
			currentScale = 1;
			myDelta = 0;
		}
		transform.localScale = new Vector3(currentScale + myDelta, currentScale - myDelta, currentScale);
		
		if(UICamera.selectedObject == gameObject){
			
			// Because && binds tighter than ||, keyboard control fires the selected button in any
			// state and touch control fires it when hovered. Any control type fires it when
			// pressed.
			if(state == 2 || ( state == 1 && eInput.controlType == "touch" || eInput.controlType == "keyboard" ) ){
				DoAction();
			}else{
				CheckButtonChange();
			}
			
		}
		
	}
	
	void CheckButtonChange () {
		
		if(!elvoniaTools.buttonReady) {  return; }

		// Pad navigation only, so touch and keyboard stop here.
		if(eInput.controlType == "touch" || eInput.controlType == "keyboard") {  return; }
		
		// This moves the button to state 2, and the next Update sees that and fires it.
		if( eInput.rightPadDown ){ 
			OnPress(true);
			elvoniaTools.ButtonTimer( 0.5f );
			return;
		}
		
		GameObject targetGO = null;
		
		// Stick thresholds of 0.9, checked in the order left, right, up, down, so only one
		// direction counts per frame.
		if( eInput.leftJoyX < -0.9 || eInput.leftPadLeft ){
			targetGO = FindClosestButton("left");
		}else if( eInput.leftJoyX > 0.9 || eInput.leftPadRight ){
			targetGO = FindClosestButton("right");
		}else if( eInput.leftJoyY > 0.9 || eInput.leftPadUp ){
			targetGO = FindClosestButton("up");
		}else if( eInput.leftJoyY < -0.9 || eInput.leftPadDown ){
			targetGO = FindClosestButton("down");
		}
		
		
		
		if(targetGO){
			UICamera.selectedObject = targetGO;
			// Moving the selection also starts the 0.5 s button timer.
			elvoniaTools.ButtonTimer( 0.5f );
		}
	}
	
	/// <summary>
	/// Scans every active eUIButton and returns the one with the smallest positive offset along the
	/// chosen axis, ignoring the other axis. Going up from y 0, a button at y 2 wins over one at y
	/// 5 even if it is far to the side. Returns null if none is closer than 2000.
	/// </summary>
	GameObject FindClosestButton( string direction ) {
		
		GameObject closestGO = null;
		float closestDist = 2000;
		float dist = 0;
		
		eUIButton[] allUIButtons = FindObjectsOfType( typeof(eUIButton) ) as eUIButton[];
		
		foreach(eUIButton ui in allUIButtons){

			if(ui.transform != transform){
				switch( direction ) {
					case "up":
						dist = ui.transform.position.y - transform.position.y; 
						if(dist > 0 && dist < closestDist){
							closestDist = dist;
							closestGO = ui.gameObject;
						}
					break;
					case "down":
						dist = transform.position.y - ui.transform.position.y;
						if(dist > 0 && dist < closestDist){
							closestDist = dist;
							closestGO = ui.gameObject;
						}
					break;
					case "left":
						dist = transform.position.x - ui.transform.position.x;
						if(dist > 0 && dist < closestDist){
							closestDist = dist;
							closestGO = ui.gameObject;
						}
					break;
					case "right":
						dist = ui.transform.position.x - transform.position.x; 
						if(dist > 0 && dist < closestDist){
							closestDist = dist;
							closestGO = ui.gameObject;
						}
					break;						
				}
				
			}
			
			
		}
		return closestGO;
	}
	
	
	void ChangeState ( int newState ) {
	
		state = newState;
		// States 1 and 2 restart from scale 1 so the grow to 1.1 or shrink to 0.9 can be seen.
		// Both tints darken the RGB channels by 0.25 and keep the alpha.
		springVelocity = 0;
		switch(state){
			case 0:
				targetScale = 1f;
				if(buttonSprite){
					buttonSprite.color = buttonColor;
				}
			break;
			
			case 1:
				targetScale = 1.1f;
				currentScale = 1;

				if(buttonSprite){
					buttonSprite.color = buttonColor - new Color(0.25f,0.25f,0.25f,-0f);
				}
			break;
			
			case 2:
				targetScale = 0.9f;
				currentScale = 1;
				if(buttonSprite){
					buttonSprite.color = buttonColor - new Color(0.25f,0.25f,0.25f,0f);
				}
			break;
			
			
			case 3: 
				Send(); 
				// After firing, the button parks in -1, which freezes it until a later state
				// change.
				state = -1;
			break;		
		}
		
		// Buttons that don't resize stay at scale 1 in every state.
		if(!resize){
			targetScale = 1;
			currentScale = 1;
		}
		
	}
	
	/// <summary>
	/// Broadcasts actionMethod, with the button's name as its argument, to target and its children,
	/// then clears the UI selection.
	/// </summary>
	void Send () { 
		
		if(target != null){
			target.BroadcastMessage ( actionMethod, transform.name, SendMessageOptions.DontRequireReceiver );
		}
		UICamera.selectedObject = null;
	}
}
