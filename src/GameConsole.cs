/*
 * In-game developer console. GameConsole toggles a command panel and a save-key panel, pauses
 * input while they are shown, and turns typed lines like name(arg) or Object.name(arg) into
 * SendMessage calls. GameConsoleInput passes each submitted InputField line to
 * GameConsole.EnterText, and GameConsoleLog keeps every line with a timestamp and renders the
 * newest ones. All three are reached through static instance fields set in Awake and cleared in
 * OnDestroy; EnterText and Log assume a live GameConsole.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class GameConsole: MonoBehaviour {
	public static GameConsole instance;
	/// <summary>
	/// Target for commands without an object prefix; Awake falls back to this GameObject.
	/// </summary>
	public GameObject messageReceiver;
	public Color backgroundColor;
	public Color textColor;
	public bool showTimes;
	/// <summary>
	/// Last applied showTimes value; FixedUpdate compares the two and redraws the log when the
	/// inspector toggle changes.
	/// </summary>
	bool _showTimes;
	public bool show;
	public bool show2;
	public bool unityDebugLogging = false;

	/// <summary>
	/// Number of newest log lines that GameConsoleLog renders.
	/// </summary>
	public static int maxLines = 20;
	public static string timeFormat="HH:mm:ss";

	public GameObject child;
	public GameObject childXbox;

	public GameObject keyScreen;
	public Text keyText;

	Dictionary<string, System.Type[]> functionList;

	// Use this for initialization
	void Awake () {
		instance = this;
		if(messageReceiver == null){
			messageReceiver = this.gameObject;
		}
	}
	void OnDestroy(){
		instance = null;
	}
	void Start () {
	}

	/// <summary>
	/// Maps each public static method name on the receiver's components to its parameter types; the
	/// first method seen with a given name wins, so overloads and later duplicates are skipped.
	/// </summary>
	void getFunctionList(){
		functionList = new Dictionary<string, System.Type[]> ();

		MonoBehaviour[] monos = messageReceiver.GetComponents<MonoBehaviour> ();
		foreach(MonoBehaviour mono in monos ){
			MethodInfo[] meths = mono.GetType ().GetMethods ();
			foreach (MethodInfo meth in meths) {
				ParameterInfo[] infos = meth.GetParameters();
				System.Type[] types= new System.Type[infos.Length];
				if(meth.IsPublic && meth.IsStatic){

					int cnt=0;
					foreach(ParameterInfo info in infos){
						types[cnt]=info.ParameterType;
						cnt++;
					}
					if(!functionList.ContainsKey(meth.Name)){
						functionList.Add (meth.Name, types);
					}
				}
			}
		}
	}
	
	bool cycleButtonDown;
	bool consoleButtonDown;
	/// <summary>
	/// Toggle with a latch: consoleButtonDown stays set while the keys are held and FixedUpdate
	/// clears it on release, so a hold flips show once. Showing pauses player input through
	/// PlayerGlobal, which must exist.
	/// </summary>
	public void ConsoleShow(){
		if(!consoleButtonDown){
			consoleButtonDown = true;
			show = !show;
			if( show ){
				//gameplay pause
				PlayerGlobal.instance.PauseInput ();
			} else{
				//unpause gameplay
				PlayerGlobal.instance.UnPauseInput ();
			}
		} 
	}
	bool consoleButtonDown2;
	/// <summary>
	/// Same latch pattern for the key panel; it pauses input through Buttons and lists every bool
	/// key name in the save, separated by " | ", refreshed on each toggle.
	/// </summary>
	public void ConsoleShow2(){
		if(!consoleButtonDown2 ){

			consoleButtonDown2 = true;
			show2 = !show2;
			if( show2 ){
				Buttons.PauseInput(true);
			} else{
				Buttons.PauseInput(false);
			}
			GameSave save =GameSave.GetSaveData();
			keyText.text = "";
			if(save!=null){
				foreach (KeyValuePair<string, bool> pair in save.boolKeys)
				{
					keyText.text += pair.Key +" | ";
				}
			}
		} 
	}

	void FixedUpdate(){
		// Opens with key 8, or with MenuLeft and MenuRight held together.
		if( Input.GetKey(KeyCode.Alpha8) || (Buttons.Held("MenuLeft") && Buttons.Held("MenuRight") )){
			ConsoleShow();
		}else{
			consoleButtonDown = false;
		}
			
		if( Input.GetKey(KeyCode.L) ){
			ConsoleShow2();
		}else{
			consoleButtonDown2 = false;
		}

		// Panel visibility follows show, calling SetActive only when the state differs.
		if( child!=null ){
			if(child.activeSelf == true && !show){
				child.SetActive(false);
			}
			if(child.activeSelf == false && show){
				child.SetActive(true);
			}
			if( _showTimes != showTimes){
				_showTimes = showTimes;
				GameConsoleLog.Refresh();
			}
		}
		if( keyScreen!=null ){
			keyScreenMenu ();
		}
	}

	void keyScreenMenu(){
		if(keyScreen.activeSelf == true && !show2){
			keyScreen.SetActive(false);
		}
		if(keyScreen.activeSelf == false && show2){
			keyScreen.SetActive(true);
		}
	}
	int cycleIndex = -1;

	//static caller so external sources can spit out text
	public static void EnterText( string text ){
		Log(text);
		instance.ParseText(text);
		instance.cycleIndex = -1;
	}
	public static void Log(string text){
		GameConsoleLog.AddLine( text );
		// Reads a field on instance, so Log needs a live GameConsole even though AddLine itself
		// allows a missing log.
		if( instance.unityDebugLogging ){
			Debug.Log (text);
		}
	}

	/// <summary>
	/// Trace: "Player.Heal(5)" splits on parentheses into "Player.Heal", "5" and ""; the dot split
	/// gives object "Player" and method "Heal", and only the first comma-separated argument is
	/// passed. Text with no parenthesis does nothing, and with several dots only the first two
	/// parts are used.
	/// </summary>
	void ParseText(string text){
		string[] functionToken = text.Split(new char[] { '(', ')'});
		if( functionToken.Length>1){
			string funcName = functionToken[0];
			string[] split = funcName.Split(new char[] { '.' });
			if(split.Length>1){
				funcName = split[1];
			}

			string[] tokens = functionToken[1].Split(new char[] { ','});
			if( split.Length > 1){
				GameObject obj = GameObject.Find( split[0] );
				// GameObject.Find looks for an active object by name; if none is found, only the
				// error line is logged.
				if( obj ){
					executeFunction(funcName, obj, tokens[0]);
					return;
				} else{
						Log ("Object ["+split[0]+"] doesn't exist!");
				}
			} else {
				//send to the default message reciever (usually the player object)
				executeFunction(funcName, messageReceiver, tokens[0]);
			}
		}
	}

	/// <summary>
	/// The argument type is chosen by parse order int, float, bool, then raw string: "3" is sent as
	/// int 3, "3.5" as a float, "TRUE" as bool true, and anything else as the original text.
	/// SendMessage calls funcName on every component of obj.
	/// </summary>
	void executeFunction(string funcName, GameObject obj, string param){

		Debug.Log ("Execute: " + funcName);

		string toBeTested;

		float f = 0f;
		int i = 0;

		toBeTested = param.ToLower();
		if (int.TryParse(toBeTested, out i)) {
			obj.SendMessage(funcName, i);
		} else if (float.TryParse(toBeTested, out f)) {
			obj.SendMessage(funcName, f);
		} else if (toBeTested == "true" || toBeTested == "false") {
			obj.SendMessage(funcName, System.Convert.ToBoolean(param));
		} else {
			obj.SendMessage(funcName, param);
		}
	}

	public static void Test(int index, float value, string text){
	}
}
/// <summary>
/// Keeps the console InputField focused every frame and submits its text when Return is pressed.
/// </summary>
public class GameConsoleInput : MonoBehaviour{
	public static GameConsoleInput instance;
	void OnDestroy(){
		instance = null;
	}
	private InputField inputField;
	const KeyCode endOfLine = KeyCode.Return;
	int forceCaret = -1;
	void Awake() {
		instance = this;
	}
	// Use this for initialization
	void Start () {
		inputField = GetComponent<InputField>();
	}

	void logText() {
		GameConsole.EnterText(inputField.text);
	}
	void Update() {
		// GetKey stays true while Return is held, but clearing the text right after submitting
		// stops a resend, because the check needs non-empty text.
		if (inputField.isFocused && inputField.text != "" && Input.GetKey(endOfLine)) {

			logText();

			inputField.text = "";
		}
		// Refocuses the field every frame so typing always goes to the console.
		inputField.ActivateInputField();

		// The caret position from SetText is applied again here, after ActivateInputField, and
		// then cleared to -1.
		if( forceCaret > 0){
			inputField.caretPosition = forceCaret;
			forceCaret = -1;
		}
	}
	/// <summary>
	/// Replaces the input text and puts the caret at its end, e.g. "Heal(5)" leaves it at 7.
	/// </summary>
	public static void SetText(string txt){
		if( instance ){
			instance.inputField.text = txt;
			instance.forceCaret = txt.Length;

			instance.inputField.caretPosition = txt.Length;
			instance.inputField.ForceLabelUpdate();
		}
	}
}	
/// <summary>
/// Keeps every logged line with its timestamp in a list that is never trimmed, and renders the
/// newest maxLines into a child Text.
/// </summary>
public class GameConsoleLog : MonoBehaviour{
	static GameConsoleLog instance;
	private Text logText;
	void OnDestroy(){
		instance = null;
	}
	public struct LogLine {
		public string line;//e.g. Console has been turned on.
		public string time;//e.g. [12:00:00]
		public LogLine( string text, string t ){
			line = text;
			time = t;
		}
	}
	private List<LogLine> logLines;
	void Awake() {
		instance = this;
		logLines = new List<LogLine>();
	}
	// Use this for initialization
	void Start () {
		logText = this.GetComponentInChildren<Text>();
	}


	/// <summary>
	/// By default index 0 is the newest line, e.g. with 5 lines index 0 reads entry 4; out-of-range
	/// indexes give "". Needs a live instance.
	/// </summary>
	public static string GetInput(int index, bool inverseIndex = true){
		if(inverseIndex){
			index = instance.logLines.Count-index-1;
		}
		if( index>=0 && index < instance.logLines.Count){
			return instance.logLines[index].line;
		}
		return "";
	}
	public static int MaxInputLines(){
		return instance.logLines.Count;
	}

	public static void AddLine( string text ){
		if(instance==null)
			return;
		instance.addLine(text);
	}
	private void addLine(string text){
		
		// Local time in GameConsole.timeFormat, wrapped in brackets.
		string time = "["+System.DateTime.Now.ToString(GameConsole.timeFormat)+"]";
		logLines.Add( new LogLine(text,time));
		refreshLog();
	}
	private void refreshLog(){
		if(logText==null){
			return;
		}
		logText.text ="";
		// Shows only the tail, e.g. with 25 lines and maxLines 20 rendering starts at index 5.
		int startIndex = logLines.Count-GameConsole.maxLines;
		if(startIndex<0)
			startIndex = 0;

		int cnt=0;
		for(int i = startIndex; i < logLines.Count; i++){
			// Reads showTimes from GameConsole.instance for each line, so a GameConsole must exist
			// when the log redraws.
			if(!GameConsole.instance.showTimes){
				logText.text += " > "+logLines[i].line + "\n";
			} else {
				logText.text += logLines[i].time + " > " + logLines[i].line + "\n";
			}
			cnt++;
			if(cnt>GameConsole.maxLines){
				break;
			}
		}

	}

	public static void Refresh(){
		if( instance ){
			instance.refreshLog();
		}
	}
}
