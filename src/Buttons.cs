/*
 * Turns InControl input into named game buttons and movement/aim axes, and lets players rebind
 * those buttons. Start builds the action set and its default bindings, wraps each action in a
 * Button under a string id, fills the list of bindings that cannot be rebound, and then loads any
 * saved bindings. Each FixedUpdate first updates device passivity. It then writes held/tapped
 * flags and the two axes, which the static accessors read through the singleton that Awake sets.
 * Rebinding goes through ListenForRebind, then OnBindingFound, which calls swapOldBind to record
 * which other button already owns the captured input. OnBindingAdded then calls tryExecuteSwap,
 * which gives that button one of the rebound action's previous bindings.
 */
using InControl;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Buttons : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. The static accessors reach all state through this one instance, so one Buttons
    /// component is assumed to exist at a time.
    /// </summary>
    public static Buttons instance;
    /// <summary>
    /// Bindings that cannot be captured by a rebind and are skipped when choosing a binding to show
    /// or swap. The entries are new instances, so Contains depends on BindingSource's equality
    /// comparison and not on reference identity.
    /// </summary>
    private List<BindingSource> ignoreKeysList = new List<BindingSource>();
    /// <summary>
    /// Device style and class of the last device that pressed any registered button in FixedUpdate.
    /// GetMainBinding uses them so that displayed binding names follow the device the player is
    /// using.
    /// </summary>
    private InputDeviceStyle currentInputDeviceType;
    private InputDeviceClass currentInputDeviceClass;
    /// <summary>
    /// Maps the ids used by Tapped, Held, GetKey and GetBindingName to their Button wrappers. It
    /// stays null until Start runs.
    /// </summary>
    private Dictionary<string, Button> buttonList;
    /// <summary>
    /// Move and Aim values copied once per FixedUpdate, so every Axis call within one tick sees the
    /// same numbers.
    /// </summary>
    private Vector2 axis;
    private Vector2 axis2;
    private Color lightColor = new Color(1.0f, 0.247f, 0.549f, 1.0f);

    // Declare the player actions.
    private PlayerActions actions;
    /// <summary>
    /// Set only at the end of Start. Tapped, Held and HeldAnyKey return false until then instead of
    /// indexing a null buttonList.
    /// </summary>
    private bool initialised;
    /// <summary>
    /// Pending rebind swap: swapBind is handed to targetSwapAction once the new binding is added.
    /// oldSwapBind is the captured input that targetSwapAction held.
    /// </summary>
    private BindingSource swapBind;
    private BindingSource oldSwapBind;
    private PlayerAction targetSwapAction;
    /// <summary>
    /// Static, so any caller can pause input without a reference to the instance. While true,
    /// FixedUpdate still updates devices and the rebind countdown, but the button flags and axes
    /// keep the values from the last unpaused tick.
    /// </summary>
    private static bool inputPaused;
    /// <summary>
    /// Tick countdown started at 3 by ListenForRebind. It starts dropping only after listening
    /// ends. When it reaches 0, the menu DPad bindings are re-added, and WasListeningForBind
    /// reports true until then.
    /// </summary>
    private int wasListening;

    /// <summary>
    /// The InControl action set that holds every action. Move and Aim are derived from the four
    /// directional actions each, so rebinding a direction also changes the axis.
    /// </summary>
    public class PlayerActions : PlayerActionSet
    {
        // Declare our actions
        public PlayerAction Up;
        public PlayerAction Down;
        public PlayerAction Left;
        public PlayerAction Right;
        public PlayerAction D_Up;
        public PlayerAction D_Down;
        public PlayerAction D_Left;
        public PlayerAction D_Right;
        /// <summary>
        /// Menu directions bound only to the DPad. Rebinding unsets duplicates across the set, so
        /// capturing a DPad direction for another action can strip these bindings.
        /// ForceMenuDpadBinds restores them after each rebind.
        /// </summary>
        public PlayerAction M_Up;
        public PlayerAction M_Down;
        public PlayerAction M_Left;
        public PlayerAction M_Right;
        public PlayerAction AimUp;
        public PlayerAction AimDown;
        public PlayerAction AimLeft;
        public PlayerAction AimRight;
        public PlayerAction Attack;
        public PlayerAction AttackHeavy;
        public PlayerAction Dodge;
        public PlayerAction Shoot;
        public PlayerAction Action;
        public PlayerAction SwitchWeapon;
        public PlayerAction LockMoveAim;
        public PlayerTwoAxisAction Move;
        public PlayerTwoAxisAction Aim;
        public PlayerAction Restart;
        public PlayerAction Pause;
        public PlayerAction MenuLeft;
        public PlayerAction MenuRight;
        public PlayerAction MouseSlash;
        public PlayerAction MouseShoot;
        public PlayerAction MouseDodge;
        public PlayerAction MouseSlashHeavy;
        public PlayerAction MouseLook;
        public PlayerAction Esc;

        public PlayerActions()
        {
            // Setting up player movement actions.
            Left = CreatePlayerAction("Move Left");
            Right = CreatePlayerAction("Move Right");
            Up = CreatePlayerAction("Move Up");
            Down = CreatePlayerAction("Move Down");
            D_Left = CreatePlayerAction("DPad Left");
            D_Right = CreatePlayerAction("DPad Right");
            D_Up = CreatePlayerAction("DPad Up");
            D_Down = CreatePlayerAction("DPad Down");
            M_Left = CreatePlayerAction("MenuDPad Left");
            M_Right = CreatePlayerAction("MenuDPad Right");
            M_Up = CreatePlayerAction("MenuDPad Up");
            M_Down = CreatePlayerAction("MenuDPad Down");

            AimLeft = CreatePlayerAction("Aim Left");
            AimRight = CreatePlayerAction("Aim Right");
            AimUp = CreatePlayerAction("Aim Up");
            AimDown = CreatePlayerAction("Aim Down");

            Attack = CreatePlayerAction("Attack");
            AttackHeavy = CreatePlayerAction("AttackHeavy");
            Dodge = CreatePlayerAction("Dodge");
            Shoot = CreatePlayerAction("Shoot");
            Action = CreatePlayerAction("Action");
            SwitchWeapon = CreatePlayerAction("SwitchWeapon");
            LockMoveAim = CreatePlayerAction("LockMoveAim");

            // Arguments are negative X, positive X, negative Y, positive Y. Move.X therefore comes
            // from Right minus Left, and Move.Y from Up minus Down.
            Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);
            Aim = CreateTwoAxisPlayerAction(AimLeft, AimRight, AimDown, AimUp);

            Restart = CreatePlayerAction("Reset");
            Pause = CreatePlayerAction("Pause");
            MenuLeft = CreatePlayerAction("MenuLeft");
            MenuRight = CreatePlayerAction("MenuRight");
            MouseSlash = CreatePlayerAction("MouseSlash");
            MouseSlashHeavy = CreatePlayerAction("MouseSlashHeavy");
            MouseShoot = CreatePlayerAction("MouseShoot");
            MouseDodge = CreatePlayerAction("MouseDodge");
            MouseLook = CreatePlayerAction("MouseLook");
            Esc = CreatePlayerAction("Esc");
        }
    }

    /// <summary>
    /// Per-tick state for one action. held is true while the action is pressed. tapped is true only
    /// on the first tick of a press. tappedExcludeMouse is the same as tapped, but stays false when
    /// the press came from the mouse.
    /// </summary>
    private class Button
    {
        public string id;
        public PlayerAction action;
        public bool held;
        public bool tapped;
        public bool tappedExcludeMouse;

        public Button(string id, PlayerAction action)
        {
            this.id = id;
            this.action = action;
            this.held = this.tapped = false;
            // Runs from Start's AddButton calls, before ignoreKeysList is filled, so no binding is
            // skipped as ignored in this log line. It also reads Buttons.instance, which depends
            // on Awake having run.
            Debug.Log("Added button [" + id + "] - Bind: " + GetMainBinding());
        }

        /// <summary>
        /// Returns the name of the first binding whose style matches the current device style,
        /// whose class matches (keyboard and mouse count as one class), and that is not ignored. If
        /// none qualifies, it falls back to the first binding even if that one is ignored, and
        /// returns "none" when the action has no bindings.
        /// </summary>
        public string GetMainBinding()
        {
            for (int i = 0; i < action.Bindings.Count; i++)
            {
                if (action.Bindings[i].DeviceStyle == Buttons.instance.currentInputDeviceType && SameDevice(action.Bindings[i].DeviceClass, Buttons.instance.currentInputDeviceClass) && !Buttons.instance.IgnoreBind(action.Bindings[i]))
                {
                    return action.Bindings[i].Name;
                }
            }
            if (action.Bindings.Count > 0)
                return action.Bindings[0].Name;
            return "none";
        }
    }

    /// <summary>
    /// Treats Mouse and Keyboard as one device class, so binding names stay on the keyboard/mouse
    /// set whichever of the two was used last. For example, after a mouse click, key bindings still
    /// match when the class is Keyboard.
    /// </summary>
    private static bool SameDevice(InputDeviceClass d1, InputDeviceClass d2)
    {
        if (d1 == d2)
            return true;
        if (d1 == InputDeviceClass.Mouse && d2 == InputDeviceClass.Keyboard)
            return true;
        if (d2 == InputDeviceClass.Mouse && d1 == InputDeviceClass.Keyboard)
            return true;
        return false;
    }

    /// <summary>
    /// Sets the singleton before any Start runs. Statics that index buttonList still need this
    /// component's Start to have finished.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    void HandleInputUpdate(ulong updateTick, float deltaTime)
    {
        for (int i = 0, count = InputManager.Devices.Count; i < count; i++)
        {
            var device = InputManager.Devices[i];
            device.Vibrate(device.LeftTrigger, device.RightTrigger);
            Color c = Color.HSVToRGB(Mathf.Repeat(Time.realtimeSinceStartup, 1.0f), 1.0f, 1.0f);
            device.SetLightColor(c.r, c.g, c.b);
        }
    }

    /// <summary>
    /// Subscribed to InputManager.OnSetup in Start. Like HandleReset, it only logs.
    /// </summary>
    void HandleSetup()
    {
        Debug.Log("GAMEPAD: Setup");
    }

    void HandleReset()
    {
        Debug.Log("GAMEPAD: Reset");
    }

    public bool IsInitialised()
    {
        return this.initialised;
    }

    /// <summary>
    /// Attach, detach and active-device changes all re-run checkInputDevices so that Passive flags
    /// are correct right away instead of waiting for the next FixedUpdate.
    /// </summary>
    private void onDeviceAttached(InputDevice i) {
        checkInputDevices();
        Debug.Log("GAMEPAD: Attached: " + i.Name);
    }

    private void onDeviceDetached(InputDevice i) {
        checkInputDevices();
        Debug.Log("GAMEPAD: Detached: " + i.Name);
    }

    private void onDeviceChanged(InputDevice i) {
        checkInputDevices();
        Debug.Log("GAMEPAD: Active device changed to: " + i.Name);
    }

    /// <summary>
    /// The order matters here. Actions must exist before defaults are added. Buttons are created
    /// before the ignore list, and saved bindings load after the defaults so they override them.
    /// The listen callbacks are attached last, and initialised is set only when everything is
    /// ready.
    /// </summary>
    private void Start()
    {
        // Setting up the different binding buttons for each player action
        Debug.Log("Initialise Controls");
        actions = new PlayerActions();
        InControl.InputManager.OnDeviceAttached += onDeviceAttached;
        InControl.InputManager.OnDeviceDetached += onDeviceDetached;
        InControl.InputManager.OnActiveDeviceChanged += onDeviceChanged;

        InputManager.OnSetup += HandleSetup;
        InputManager.OnReset += HandleReset;

        actions.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
        actions.Left.AddDefaultBinding(Key.LeftArrow);
        actions.Left.AddDefaultBinding(Key.A);

        actions.Right.AddDefaultBinding(InputControlType.LeftStickRight);
        actions.Right.AddDefaultBinding(Key.RightArrow);
        actions.Right.AddDefaultBinding(Key.D);

        actions.Up.AddDefaultBinding(InputControlType.LeftStickUp);
        actions.Up.AddDefaultBinding(Key.UpArrow);
        actions.Up.AddDefaultBinding(Key.W);

        actions.Down.AddDefaultBinding(InputControlType.LeftStickDown);
        actions.Down.AddDefaultBinding(Key.DownArrow);
        actions.Down.AddDefaultBinding(Key.S);

        // Each DPad direction is also bound to a number key, so these actions work without a
        // controller.
        actions.D_Left.AddDefaultBinding(new DeviceBindingSource(InputControlType.DPadLeft));
        actions.D_Left.AddDefaultBinding(Key.Key2);

        actions.D_Right.AddDefaultBinding(new DeviceBindingSource(InputControlType.DPadRight));
        actions.D_Right.AddDefaultBinding(Key.Key3);

        actions.D_Up.AddDefaultBinding(new DeviceBindingSource(InputControlType.DPadUp));
        actions.D_Up.AddDefaultBinding(Key.Key1);

        actions.D_Down.AddDefaultBinding(new DeviceBindingSource(InputControlType.DPadDown));
        actions.D_Down.AddDefaultBinding(Key.Key4);

        actions.M_Left.AddDefaultBinding(InputControlType.DPadLeft);
        actions.M_Right.AddDefaultBinding(InputControlType.DPadRight);
        actions.M_Up.AddDefaultBinding(InputControlType.DPadUp);
        actions.M_Down.AddDefaultBinding(InputControlType.DPadDown);

        actions.AimLeft.AddDefaultBinding(InputControlType.RightStickLeft);
        actions.AimRight.AddDefaultBinding(InputControlType.RightStickRight);
        actions.AimUp.AddDefaultBinding(InputControlType.RightStickUp);
        actions.AimDown.AddDefaultBinding(InputControlType.RightStickDown);

        actions.Attack.AddDefaultBinding(Key.V);
        actions.Attack.AddDefaultBinding(InputControlType.Action3);
        actions.AttackHeavy.AddDefaultBinding(Key.B);
        actions.AttackHeavy.AddDefaultBinding(InputControlType.RightTrigger);
        actions.Dodge.AddDefaultBinding(Key.Space);
        actions.Dodge.AddDefaultBinding(Key.C);
        actions.Dodge.AddDefaultBinding(InputControlType.Action1);
        actions.Action.AddDefaultBinding(Key.E);
        actions.Action.AddDefaultBinding(InputControlType.Action4);
        actions.Shoot.AddDefaultBinding(InputControlType.Action2);
        actions.Shoot.AddDefaultBinding(Key.Q);
        actions.LockMoveAim.AddDefaultBinding(InputControlType.LeftTrigger);

        // Pause reacts to several controller start/menu buttons plus Return and Escape. All of
        // these are in ignoreKeysList, so a rebind can never take them away.
        actions.Restart.AddDefaultBinding(InputControlType.Back);
        actions.Restart.AddDefaultBinding(Key.R);
        actions.Pause.AddDefaultBinding(InputControlType.Menu);
        actions.Pause.AddDefaultBinding(InputControlType.Start);
        actions.Pause.AddDefaultBinding(InputControlType.Options);
        actions.Pause.AddDefaultBinding(InputControlType.TouchPadButton);
        actions.Pause.AddDefaultBinding(Key.Return);
        actions.Pause.AddDefaultBinding(Key.Escape);

        actions.MenuLeft.AddDefaultBinding(Key.Z);
        actions.MenuLeft.AddDefaultBinding(InputControlType.LeftBumper);
        actions.MenuRight.AddDefaultBinding(Key.X);
        actions.MenuRight.AddDefaultBinding(InputControlType.RightBumper);

        actions.MouseSlash.AddDefaultBinding(Mouse.LeftButton);
        actions.MouseSlashHeavy.AddDefaultBinding(Mouse.MiddleButton);
        actions.MouseShoot.AddDefaultBinding(Mouse.RightButton);
        // Space is also bound to Dodge, so one Space press sets both Dodge and MouseDodge.
        actions.MouseDodge.AddDefaultBinding(Key.Space);
        actions.MouseLook.AddDefaultBinding(Key.LeftShift);
        actions.Esc.AddDefaultBinding(Key.Escape);

        // Each id becomes a key for Tapped, Held and GetKey. Dictionary.Add throws on a repeated
        // id, and looking up an unknown id later throws from the indexer.
        buttonList = new Dictionary<string, Button>();
        AddButton("Shoot", actions.Shoot);
        AddButton("Action", actions.Action);
        AddButton("SwitchWeapon", actions.SwitchWeapon);
        AddButton("Attack", actions.Attack);
        AddButton("AttackHeavy", actions.AttackHeavy);
        AddButton("Dodge", actions.Dodge);
        AddButton("Reset", actions.Restart);
        AddButton("LockMoveAim", actions.LockMoveAim);
        AddButton("Left", actions.Left);
        AddButton("Right", actions.Right);
        AddButton("Up", actions.Up);
        AddButton("Down", actions.Down);
        AddButton("D_Left", actions.D_Left);
        AddButton("D_Right", actions.D_Right);
        AddButton("D_Up", actions.D_Up);
        AddButton("D_Down", actions.D_Down);
        AddButton("M_Left", actions.M_Left);
        AddButton("M_Right", actions.M_Right);
        AddButton("M_Up", actions.M_Up);
        AddButton("M_Down", actions.M_Down);
        AddButton("MenuLeft", actions.MenuLeft);
        AddButton("MenuRight", actions.MenuRight);
        AddButton("Pause", actions.Pause);
        AddButton("MouseSlash", actions.MouseSlash);
        AddButton("MouseShoot", actions.MouseShoot);
        AddButton("MouseDodge", actions.MouseDodge);
        AddButton("MouseLook", actions.MouseLook);
        AddButton("MouseSlashHeavy", actions.MouseSlashHeavy);
        AddButton("Esc", actions.Esc);

        // Arrow keys, Escape, Return, keypad period, system buttons and both stick directions.
        // OnBindingFound rejects these, and GetMainBinding, getOldBind and GetKey skip them.
        ignoreKeysList.Add(new KeyBindingSource(new Key[] { Key.UpArrow }));
        ignoreKeysList.Add(new KeyBindingSource(new Key[] { Key.DownArrow }));
        ignoreKeysList.Add(new KeyBindingSource(new Key[] { Key.LeftArrow }));
        ignoreKeysList.Add(new KeyBindingSource(new Key[] { Key.RightArrow }));
        ignoreKeysList.Add(new KeyBindingSource(new Key[] { Key.Escape }));
        ignoreKeysList.Add(new KeyBindingSource(new Key[] { Key.Return }));
        ignoreKeysList.Add(new KeyBindingSource(new Key[] { Key.PadPeriod }));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.Start));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.Menu));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.Back));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.Options));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.TouchPadButton));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.LeftStickLeft));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.LeftStickRight));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.LeftStickUp));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.LeftStickDown));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.RightStickLeft));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.RightStickRight));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.RightStickUp));
        ignoreKeysList.Add(new DeviceBindingSource(InputControlType.RightStickDown));

        // Runs after all default bindings are added, so saved data replaces them, and before the
        // listen callbacks are attached.
        LoadBindings();

        // Returning false rejects the captured input and ends listening. listeningForRebind is
        // cleared first in every case, so FixedUpdate's wasListening countdown starts whether the
        // capture is accepted or rejected.
        actions.ListenOptions.OnBindingFound = (action, binding) =>
        {
            Debug.Log("mlang test - " + action.Name + " " + action.ActiveDevice + "  " + binding.Name + " " + binding.DeviceName);
            listeningForRebind = false;
            // Escape is also in the ignore list. This check runs first so that Escape is treated
            // as a cancel rather than reported as a core button.
            if (binding == new KeyBindingSource(new Key[] { Key.Escape }))
            {
                Debug.Log("Esc...");
                action.StopListeningForBinding();
                return false;
            }
            if (IgnoreBind(binding))
            {
                Debug.Log("Cannot bind core button");
                action.StopListeningForBinding();
                return false;
            }
            // Records the swap before returning true. The pending state must be in place before
            // OnBindingAdded fires and calls tryExecuteSwap.
            swapOldBind(binding, action);
            return true;
        };

        // Fires after the accepted binding has been set. The recorded swap then gives the
        // displaced button one of the rebound action's previous bindings.
        actions.ListenOptions.OnBindingAdded += (action, binding) =>
        {
            Debug.Log(("Binding added... " + binding.DeviceName + ": " + binding.Name));
            tryExecuteSwap();

        };

        actions.ListenOptions.OnBindingRejected += (action, binding, reason) =>
        {
            Debug.Log("Binding rejected... " + reason);
        };

        initialised = true;
        Debug.Log("GAMEPAD: List Devices: " + InputManager.Devices.Count);
        foreach(InputDevice id in InputManager.Devices)
        {
            if (id != null)
            {
                Debug.Log("GAMEPAD: - Device: " + id.Name);
            }
        }
        // Logs only the controller-type bindings of the Shoot action.
        listBindings();
    }

    private void printOldBinding(BindingSource oldBind)
    {
        foreach (var b in buttonList)
        {
            if (b.Value.action.HasBinding(oldBind))
            {
                Debug.Log("STEAL BIND [" + oldBind.Name + "] FROM : " + b.Key);
            }
        }
    }

    /// <summary>
    /// Searches buttonList for the first button whose action already has the captured binding. It
    /// records that action as the swap target, and records as swapBind the new action's own binding
    /// of the same source type. If no button holds the binding, or newAction is null, nothing is
    /// recorded.
    /// </summary>
    private void swapOldBind(BindingSource oldBind, PlayerAction newAction)
    {

        if(newAction != null)
        {

            Debug.Log("MTest try swap old: " + oldBind.DeviceClass + " " + oldBind.DeviceStyle + " " + oldBind.Name);

            foreach (var b in buttonList)
            {
                if (b.Value.action.HasBinding(oldBind))
                {
                    targetSwapAction = b.Value.action;
                    swapBind = getOldBind(newAction, oldBind.BindingSourceType);
                    oldSwapBind = oldBind;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first binding of the requested source type that is not ignored. Otherwise it
    /// falls back to the first binding of any type or ignore status, and returns null when there
    /// are none. For example, with Dodge's keys listed as Space then C, a key capture hands back
    /// Space.
    /// </summary>
    private BindingSource getOldBind(PlayerAction action, BindingSourceType bType)
    {
        for(int i = 0; i < action.Bindings.Count; i++)
        {
            Debug.Log("MTest try: " + action.Bindings[i].Name + " " + action.Bindings[i].DeviceName + " " + action.Bindings[i].DeviceStyle + " " + action.Bindings[i].DeviceClass + " + " + action.Bindings[i].BindingSourceType);

            if (action.Bindings[i].BindingSourceType == bType && !instance.IgnoreBind(action.Bindings[i]))
            {

                Debug.Log("MTest succeed: " + action.Bindings[i].Name + " " + action.Bindings[i].DeviceName + " " + action.Bindings[i].DeviceStyle + " " + action.Bindings[i].DeviceClass);

                return action.Bindings[i];
            }
        }
        if(action.Bindings.Count > 0)
        {
            return action.Bindings[0];
        }
        return null;
    }

    private bool tryExecuteSwap()
    {
        // The state is cleared whether or not a swap was pending or AddBinding succeeded, so a
        // stale swap cannot be applied to a later rebind.
        bool result = false;
        if(targetSwapAction != null && swapBind != null)
        {
            result = targetSwapAction.AddBinding(swapBind);
        }
        oldSwapBind = swapBind = null;
        targetSwapAction = null;
        return result;
    }

    private void AddButton(string id, PlayerAction it)
    {
        buttonList.Add(id, new Button(id, it));
    }

    /// <summary>
    /// Falls back to the id itself when the id is unknown or Start has not built buttonList yet, so
    /// the caller always gets a string.
    /// </summary>
    public string GetBindingName(string buttonId)
    {
        if (buttonList != null && buttonList.ContainsKey(buttonId))
        {
            return buttonList[buttonId].GetMainBinding();
        }
        return buttonId;
    }

    private void listBindings()
    {
        var binds = actions.Shoot.Bindings;
        Debug.Log("Dodge bindings: ");
        for(int i = 0; i < binds.Count; i++)
        {
            if(binds[i].BindingSourceType == BindingSourceType.DeviceBindingSource)
            {
                Debug.Log(" - " + binds[i].Name + " type: " + binds[i].BindingSourceType);
            }
        }
    }

    public static void PauseInput(bool value)
    {
        inputPaused = value;
    }

    /// <summary>
    /// Sets each device's Passive flag. If no device has a known style, every device is made
    /// non-passive. Otherwise, a device is non-passive only if it pressed a button or moved a stick
    /// or the DPad this tick, or if it is the sole device with an unknown style. For example, with
    /// a known gamepad and an untouched unknown device, both become passive until one of them gives
    /// input.
    /// </summary>
    private void checkInputDevices()
    {
        int deviceCount = InputManager.Devices.Count;
        int deviceCountValid = 0;

        for (int i = 0; i < deviceCount; i++)
        {
            if (InputManager.Devices[i].DeviceStyle != InputDeviceStyle.Unknown) {
                deviceCountValid++;
            }
        }

        if (deviceCountValid <= 0) {
            for (int i = 0; i < deviceCount; i++)
            {
                InputManager.Devices[i].Passive = false;
            }
        }
        else {
            for (int i = 0; i < deviceCount; i++)
            {
                if (InputManager.Devices[i].DeviceStyle == InputDeviceStyle.Unknown) {

                    if (deviceCount > 1)
                    {
                        if (InputManager.Devices[i].AnyButtonWasPressed || InputManager.Devices[i].LeftStick.HasChanged || InputManager.Devices[i].DPad.HasChanged || InputManager.Devices[i].RightStick.HasChanged)
                        {
                            InputManager.Devices[i].Passive = false;
                        }
                        else {
                            InputManager.Devices[i].Passive = true;
                        }
                    }
                    else {
                        InputManager.Devices[i].Passive = false;
                    }
                } else if (InputManager.Devices[i].AnyButtonWasPressed || InputManager.Devices[i].LeftStick.HasChanged || InputManager.Devices[i].DPad.HasChanged || InputManager.Devices[i].RightStick.HasChanged) {
                    InputManager.Devices[i].Passive = false;
                }
                else {
                    InputManager.Devices[i].Passive = true;
                }
            }
        }
    }

    /// <summary>
    /// Counts the valid devices the same way checkInputDevices does and logs each device. Held P
    /// calls it from FixedUpdate.
    /// </summary>
    public void DebugLogging()
    {
        int deviceCount = InputManager.Devices.Count;
        int deviceCountValid = 0;
        for (int i = 0; i < deviceCount; i++)
        {
            if (InputManager.Devices[i].DeviceStyle != InputDeviceStyle.Unknown)
            {
                deviceCountValid++;
            }
        }
        
        if (deviceCountValid <= 0)
        {
            Debug.Log("Gamepad: Only UNKNOWN devices");
            for (int i = 0; i < deviceCount; i++)
            {
                Debug.Log(" - Gamepad[" + i + "]: " + InputManager.Devices[i].Name + " + " + InputManager.Devices[i].DeviceStyle + " + " + InputManager.Devices[i].DeviceClass);
            }
        }
        else {
            Debug.Log("Gamepad: At least 1 valid device");
            for (int i = 0; i < deviceCount; i++)
            {
                Debug.Log(" - Gamepad[" + i + "]: " + InputManager.Devices[i].Name + " + " + InputManager.Devices[i].DeviceStyle + " + " + InputManager.Devices[i].DeviceClass);
                Debug.Log(" - Gamepad PressCheck[" + i + "] WasPressed: " + InputManager.Devices[i].AnyButtonWasPressed);
                Debug.Log(" - Gamepad PressCheck[" + i + "] Stick: " + InputManager.Devices[i].LeftStick.HasChanged);
            }
        }
    }

    /// <summary>
    /// The countdown and device check run before the pause gate, so a rebind ends cleanly even
    /// while input is paused.
    /// </summary>
    private void FixedUpdate()
    {
        // Example: ListenForRebind sets wasListening to 3. Once a capture clears
        // listeningForRebind, three ticks later the value reaches 0 and the menu DPad bindings are
        // put back.
        if(!listeningForRebind && wasListening > 0)
        {
            wasListening--;
            if (wasListening == 0) { ForceMenuDpadBinds(); }
        }
        checkInputDevices();
        if (inputPaused)
        {
            return;
        }
        if (Input.GetKey(KeyCode.P))
        {
            DebugLogging();
        }
        
        // Edge detection per tick: a press lasting three ticks gives tapped true, false, false,
        // with held true on all three. Each pressed button overwrites the current device style and
        // class, so when several are pressed, the last one enumerated decides them.
        foreach (var buton in buttonList)
        {
            Button m = buton.Value;
            m.tapped = false;
            m.tappedExcludeMouse = false;
            if (m.action.IsPressed)
            {
                if (!m.held)
                {
                    m.tapped = true;
                    if(m.action.LastDeviceClass != InputDeviceClass.Mouse)
                    {
                        m.tappedExcludeMouse = true;
                    }
                }
                m.held = true;
                currentInputDeviceType = m.action.LastDeviceStyle;
                currentInputDeviceClass = m.action.LastDeviceClass;
            }
            else
            {
                m.held = false;
            }
        }

        axis.x = actions.Move.X;
        axis.y = actions.Move.Y;
        axis2.x = actions.Aim.X;
        axis2.y = actions.Aim.Y;

    }

    /// <summary>
    /// Re-adds the DPad directions as defaults for the menu actions. It runs when the wasListening
    /// countdown ends, because a rebind can unset them as duplicates.
    /// </summary>
    public void ForceMenuDpadBinds()
    {
        actions.M_Left.AddDefaultBinding(InputControlType.DPadLeft);
        actions.M_Right.AddDefaultBinding(InputControlType.DPadRight);
        actions.M_Up.AddDefaultBinding(InputControlType.DPadUp);
        actions.M_Down.AddDefaultBinding(InputControlType.DPadDown);
    }

    /// <summary>
    /// Unity does not call FixedUpdate when timeScale is 0. Running it from Update in that case
    /// keeps buttons and axes updating while the game is paused.
    /// </summary>
    private void Update()
    {
        if (Time.timeScale <= 0)
        {
            FixedUpdate();
        }
    }

    /// <summary>
    /// Defers to MouseCursor when it exists. Otherwise it projects p to the screen, takes the
    /// offset to the mouse, maps screen Y onto world Z, normalizes, and rotates by the camera's
    /// yaw. For example, a mouse straight above p gives (0,0,1), which a yaw of 90 degrees turns
    /// into (1,0,0).
    /// </summary>
    public static Vector3 GetMouseAxisFromPoint(Vector3 p)
    {
        if (MouseCursor.instance != null)
        {
            return MouseCursor.instance.GetAimVector();
        }
        Vector3 cen = PlayerGlobal.GetCamera().WorldToScreenPoint(p);
        Vector3 aimPos = Input.mousePosition;
        cen.z = 0;
        Vector3 dir = aimPos - cen;
        dir.z = dir.y;
        dir.y = 0;
        dir.Normalize();
        dir = Quaternion.Euler(0, PlayerGlobal.GetCamera().transform.rotation.eulerAngles.y, 0) * dir;

        return dir;
    }

    /// <summary>
    /// A bindType of None accepts any source type. The result is the first non-ignored binding, or
    /// null when there is no instance or no match. An unknown id throws from the dictionary indexer
    /// instead of returning null.
    /// </summary>
    public static BindingSource GetKey(string id, BindingSourceType bindType)
    {
        if (instance != null)
        {
            var button = instance.buttonList[id];
            if (button != null)
            {
                var binds = button.action.Bindings;
                for (int index = 0; index < binds.Count; index++)
                {
                    if (bindType == BindingSourceType.None || binds[index].BindingSourceType == bindType)
                    {
                        if (!instance.IgnoreBind(binds[index]))
                        {
                            return binds[index];
                        }
                    }
                }
            }
        }
        return null;
    }

    public static PlayerAction GetAction(string id)
    {
        if (instance != null)
        {
            if (instance.initialised)
            {
            }
        }
        return null;
    }

    public bool IgnoreBind(BindingSource b)
    {
        return (ignoreKeysList.Contains(b));
    }

    /// <summary>
    /// Uses Unity's object truth test, so a destroyed instance counts as absent. An unknown id
    /// throws KeyNotFoundException, as in TappedExcludeMouse and Held.
    /// </summary>
    public static bool Tapped(string id)
    {
        return instance && instance.initialised && instance.buttonList[id].tapped;
    }

    public static bool TappedExcludeMouse(string id)
    {
        return instance && instance.initialised && instance.buttonList[id].tappedExcludeMouse;
    }

    public static bool Held(string id)
    {
        return instance && instance.initialised && instance.buttonList[id].held;
    }

    public static bool HeldAnyKey()
    {
        return instance && instance.initialised && (Held("Action") || Held("Shoot") || Held("Attack") || Held("Dodge"));
    }

    private static bool axisOverriden;

    /// <summary>
    /// One-shot override: the next Axis call returns newAxis, whether rightAxis is true or false,
    /// and then clears it. Axis3, LocalAxis3 and LocalRightAxis3 do not see it.
    /// </summary>
    public static void OverrideAxis(Vector2 newAxis)
    {
        axisOverride = newAxis;
        axisOverriden = true;
    }

    private static Vector2 axisOverride;

    /// <summary>
    /// The left axis comes from Move and the right axis from Aim, as copied in the last
    /// FixedUpdate. Without an instance it returns zero.
    /// </summary>
    public static Vector2 Axis(bool rightAxis = false)
    {
        if (axisOverriden)
        {
            axisOverriden = false;
            return axisOverride;
        }
        if (instance)
        {
            if (rightAxis)
            {
                return instance.axis2;
            }
            return instance.axis;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Maps the 2D axis to the ground plane, with the axis X becoming world X and the axis Y
    /// becoming world Z.
    /// </summary>
    public static Vector3 Axis3(bool rightAxis = false)
    {
        if (!instance)
        {
            return Vector3.zero;
        }
        if (rightAxis)
        {
            return new Vector3(instance.axis2.x, 0, instance.axis2.y);
        }
        return new Vector3(instance.axis.x, 0, instance.axis.y);
    }

    /// <summary>
    /// Limits length to 1 and then rotates by the camera's yaw so input is relative to the camera.
    /// For example, keyboard diagonal (1,0,1) has length about 1.41 and becomes (0.707,0,0.707).
    /// Without a camera the vector is not rotated.
    /// </summary>
    public static Vector3 LocalAxis3()
    {
        if (!instance)
        {
            return Vector3.zero;
        }
        Vector3 local = Axis3();
        if (local.magnitude > 1)
        {
            local.Normalize();
        }
        if (PlayerGlobal.GetCamera())
        {
            local = Quaternion.Euler(0, PlayerGlobal.GetCamera().transform.rotation.eulerAngles.y, 0) * local;
        }
        return local;
    }

    /// <summary>
    /// Same as LocalAxis3 but for the Aim axis.
    /// </summary>
    public static Vector3 LocalRightAxis3()
    {
        if (!instance)
        {
            return Vector3.zero;
        }
        Vector3 local = Axis3(true);
        if (local.magnitude > 1)
        {
            local.Normalize();
        }
        if (PlayerGlobal.GetCamera())
        {
            local = Quaternion.Euler(0, PlayerGlobal.GetCamera().transform.rotation.eulerAngles.y, 0) * local;
        }
        return local;
    }

    private bool listeningForRebind;
    private Button listenButton;

    /// <summary>
    /// Clears all three include flags and then enables only the kind matching bindType. Types not
    /// listed fall back to keys. oldBind is the binding the captured input replaces, and an unknown
    /// id only logs.
    /// </summary>
    public void ListenForRebind(string id, BindingSource oldBind, BindingSourceType bindType)
    {
        if (buttonList.ContainsKey(id))
        {
            
            actions.ListenOptions.IncludeControllers = false;
            actions.ListenOptions.IncludeKeys = false;
            actions.ListenOptions.IncludeMouseButtons = false;
            actions.ListenOptions.UnsetDuplicateBindingsOnSet = true;

            switch (bindType)
            {
                case BindingSourceType.DeviceBindingSource:
                    actions.ListenOptions.IncludeControllers = true;
                    break;
                case BindingSourceType.KeyBindingSource:
                default:
                    actions.ListenOptions.IncludeKeys = true;
                    break;
                case BindingSourceType.MouseBindingSource:
                    actions.ListenOptions.IncludeMouseButtons = true;
                    break;
            }

            Button button = buttonList[id];
            // Kept so that StopListening can cancel the listen on the same action.
            listenButton = button;
            var inputDevice = InputManager.ActiveDevice;
            if (button != null)
            {
                button.action.ListenForBindingReplacing(oldBind);
                Debug.Log("Listen triggered");
                listeningForRebind = true;
                // The countdown holds here while listeningForRebind is true and starts decreasing
                // once the capture ends.
                wasListening = 3;
            }
        }
        else
        {
            Debug.Log("Key: '" + id + "' not found");
        }
    }

    private bool sticksSwapped;

    /// <summary>
    /// Exchanges the stick bindings between the Move and Aim directions in the requested direction.
    /// Passing saveBinds false, as LoadBindings does, changes the bindings without writing them
    /// back while loading.
    /// </summary>
    public void SwapSticks(bool value, bool saveBinds = true)
    {
        // The flag is kept only in memory. LoadBindings reads a separate SwapSticks preference.
        sticksSwapped = value;

        if (value)
        {
            if (actions != null)
            {
                actions.AimLeft.ReplaceBinding(new DeviceBindingSource(InputControlType.RightStickLeft), new DeviceBindingSource(InputControlType.LeftStickLeft));
                actions.AimRight.ReplaceBinding(new DeviceBindingSource(InputControlType.RightStickRight), new DeviceBindingSource(InputControlType.LeftStickRight));
                actions.AimUp.ReplaceBinding(new DeviceBindingSource(InputControlType.RightStickUp), new DeviceBindingSource(InputControlType.LeftStickUp));
                actions.AimDown.ReplaceBinding(new DeviceBindingSource(InputControlType.RightStickDown), new DeviceBindingSource(InputControlType.LeftStickDown));

                actions.Left.ReplaceBinding(new DeviceBindingSource(InputControlType.LeftStickLeft), new DeviceBindingSource(InputControlType.RightStickLeft));
                actions.Right.ReplaceBinding(new DeviceBindingSource(InputControlType.LeftStickRight), new DeviceBindingSource(InputControlType.RightStickRight));
                actions.Up.ReplaceBinding(new DeviceBindingSource(InputControlType.LeftStickUp), new DeviceBindingSource(InputControlType.RightStickUp));
                actions.Down.ReplaceBinding(new DeviceBindingSource(InputControlType.LeftStickDown), new DeviceBindingSource(InputControlType.RightStickDown));
            }
        }
        else
        {
            if (actions != null)
            {
                actions.Left.ReplaceBinding(new DeviceBindingSource(InputControlType.RightStickLeft), new DeviceBindingSource(InputControlType.LeftStickLeft));
                actions.Right.ReplaceBinding(new DeviceBindingSource(InputControlType.RightStickRight), new DeviceBindingSource(InputControlType.LeftStickRight));
                actions.Up.ReplaceBinding(new DeviceBindingSource(InputControlType.RightStickUp), new DeviceBindingSource(InputControlType.LeftStickUp));
                actions.Down.ReplaceBinding(new DeviceBindingSource(InputControlType.RightStickDown), new DeviceBindingSource(InputControlType.LeftStickDown));

                actions.AimLeft.ReplaceBinding(new DeviceBindingSource(InputControlType.LeftStickLeft), new DeviceBindingSource(InputControlType.RightStickLeft));
                actions.AimRight.ReplaceBinding(new DeviceBindingSource(InputControlType.LeftStickRight), new DeviceBindingSource(InputControlType.RightStickRight));
                actions.AimUp.ReplaceBinding(new DeviceBindingSource(InputControlType.LeftStickUp), new DeviceBindingSource(InputControlType.RightStickUp));
                actions.AimDown.ReplaceBinding(new DeviceBindingSource(InputControlType.LeftStickDown), new DeviceBindingSource(InputControlType.RightStickDown));
            }
        }
        if (saveBinds) { SaveBindings(); }
    }

    public bool IsSticksSwapped()
    {
        return sticksSwapped;
    }

    /// <summary>
    /// Does nothing unless a rebind is in progress. It also skips the pending swap, because no
    /// binding gets added.
    /// </summary>
    public void StopListening()
    {
        if (listeningForRebind)
        {
            listeningForRebind = false;
            if (listenButton != null)
            {
                listenButton.action.StopListeningForBinding();
                listenButton = null;
                Debug.Log("Listen cancelled");
            }
        }
    }

    /// <summary>
    /// Stores the whole action set, including any swapped stick bindings, as one string under the
    /// Bindings key.
    /// </summary>
    public void SaveBindings()
    {
        if (actions != null)
        {
            Debug.Log("Saving key binds!");
            var saveData = actions.Save();
            PlayerPrefs.SetString("Bindings", saveData);
        }
    }

    /// <summary>
    /// Restores the action set first and then applies the SwapSticks preference: 1 swaps the sticks
    /// and any other stored value restores the default layout.
    /// </summary>
    void LoadBindings()
    {
        if (PlayerPrefs.HasKey("Bindings"))
        {
            Debug.Log("GAMEPAD: Loaded saved bindings");
            var saveData = PlayerPrefs.GetString("Bindings");
            actions.Load(saveData);
        }
        if (PlayerPrefs.HasKey("SwapSticks"))
        {
            if(PlayerPrefs.GetInt("SwapSticks") == 1)
            {
                SwapSticks(true, false);
            }
            else
            {
                SwapSticks(false, false);
            }
            
        }
    }

    /// <summary>
    /// Restores the default bindings. Unlike most statics it does not check instance, and it does
    /// not save the result.
    /// </summary>
    public static void ResetBinds()
    {
        instance.actions.Reset();
    }

    /// <summary>
    /// Dereferences instance without a null check, and WasListeningForBind does the same.
    /// </summary>
    public static bool IsListeningForBind()
    {
        return instance.listeningForRebind;
    }

    public static bool WasListeningForBind()
    {
        return instance.wasListening > 0;
    }

    /// <summary>
    /// Returns Unknown when no instance exists, and GetDeviceClass does the same.
    /// </summary>
    public static InputDeviceStyle GetDeviceType()
    {
        if (instance)
        {
            return instance.currentInputDeviceType;
        }
        return InputDeviceStyle.Unknown;
    }

    public static InputDeviceClass GetDeviceClass()
    {
        if (instance)
        {
            return instance.currentInputDeviceClass;
        }
        return InputDeviceClass.Unknown;
    }
}
