/*
 * Moves a selector over six columns of buttons using the stick or the menu direction buttons, and
 * clicks the highlighted button with Dodge. FixedUpdate reads input, and each move sets
 * buttonDown, which blocks further moves until the stick returns to its dead zone. The move
 * handlers wrap the row or column index, then snap the selector onto the chosen button's position.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleController : MonoBehaviour {
	public GameObject selector;//used to display selected button
	public Button[] column1;//holds all commands
	public Button[] column2;//holds all objects
	public Button[] column3;
	public Button[] column4;//holds all params (?)
	public Button[] column5;//holds all params (?)
	public Button[] column6;//holds all params (?)
	int currColumn = 0;
	int index = 0;//current index display
	/// <summary>
	/// Set by every move; cleared only when both stick axes are back inside the dead zone.
	/// </summary>
	bool buttonDown = false;//debounce for controls
	// Use this for initialization
	void Start () {
	}
	
	void FixedUpdate () {
		Vector2 axis = Buttons.Axis(); 
		Debug.Log ("Axis: " + axis + " axis3: "+Buttons.Axis3());
		if( !buttonDown ){
			// Checks run in the order right, left, down, up, press, and the first match returns,
			// so at most one action happens per tick.
			if( axis.x > 0.2f || Buttons.TappedExcludeMouse("M_Right")){
				onRightEvent();
				return;
			}
			if( axis.x < -0.2f || Buttons.TappedExcludeMouse("M_Left")){
				onLeftEvent();
				return;
			}
			if( axis.y < -0.2f || Buttons.TappedExcludeMouse("M_Down")){
				onDownEvent();
				return;
			}
			if( axis.y > 0.2f || Buttons.TappedExcludeMouse("M_Up")){
				onUpEvent();
				return;
			}
			if( Buttons.Tapped("Dodge")){
				onPressEvent();
				return;
			}
		} else {
			// Release test: both axes strictly inside -0.2 to 0.2; while the latch is set, Dodge
			// presses are ignored too.
			if(axis.x < 0.2f && axis.x > -0.2f 
				&& axis.y < 0.2f && axis.y > -0.2f){
				buttonDown = false;
			}
		}
	}

	void onPressEvent(){
		// Assumes index is in range for the current column; the null check covers empty slots in
		// the array.
		Button button = getCurrentColumn()[index];
		if(button!=null){
			button.onClick.Invoke();	
		}

	}

	void updateButton(){
		selector.transform.position = getCurrentColumn()[index].transform.position;
	}
	void onUpEvent(){
		buttonDown = true;
		index--;
		if(index<0){
			// Wraps from the top row to the last, e.g. index 0 in a 4-button column becomes 3.
			index = getCurrentColumn().Length-1;
		}
		updateButton ();
	}
	void onDownEvent(){
		buttonDown = true;
		index++;
		if(index>=getCurrentColumn().Length){
			index=0;
		}
		updateButton ();
	}
	void onRightEvent(){
		buttonDown = true;
		currColumn++;
		// The column count is fixed at six to match getCurrentColumn; moving right from column 5
		// wraps to 0.
		if(currColumn >= 6){
			currColumn = 0;
		}
		// The row is kept across columns unless the new column is shorter, in which case it resets
		// to 0 rather than clamping.
		if(index>=getCurrentColumn().Length){
			index=0;
		}
		updateButton ();
	}
	void onLeftEvent(){
		buttonDown = true;
		currColumn--;
		if(currColumn < 0){
			currColumn = 5;
		}
		if(index>=getCurrentColumn().Length){
			index=0;
		}
		updateButton ();
	}

	Button[] getCurrentColumn(){
		if(currColumn == 0) return column1;
		if(currColumn == 1) return column2;
		if(currColumn == 2) return column3;
		if(currColumn == 3) return column4;
		if(currColumn == 4) return column5;
		if(currColumn == 5) return column6;
		// Fallback for any column value outside 0 to 5.
		return column1;
	}
}
