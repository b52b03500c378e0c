/*
 * Replaces placeholder tokens such as BUTTON:ATTACK in text with TextMeshPro sprite tags, or with
 * bracketed key names, that match the current input device. ParseString hands each token to
 * actionToSprite. That method sorts the device with getControllerType, asks Buttons for the bound
 * button name, and maps the name to a sprite index through a table for each device family.
 * GetSpriteAsset picks the sprite sheet from the same device check, so a text must use both
 * results together for the indices to point at the right icons. The static instance only holds the
 * four sheets set in the inspector.
 */
using UnityEngine;
using InControl;
using TMPro;

public class ControllerIcons : MonoBehaviour
{
	public static ControllerIcons instance;

	public TMP_SpriteAsset spritesXbox;
	public TMP_SpriteAsset spritesPs;
	public TMP_SpriteAsset spritesSwitch;
	public TMP_SpriteAsset spritesDesktop;



	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Null or empty input returns "". String.Replace changes every occurrence, so a repeated token
	/// is replaced each time. Example: "Press BUTTON:ROLL" on an Xbox pad whose Dodge binding name
	/// is "A" becomes "Press &lt;sprite=0&gt;".
	/// </summary>
	public static string ParseString(string str)
	{
		if (str == "" || str == null)
		{
			return "";
		}
		string parsed = str;

		if (parsed.Contains("BUTTON:ROLL"))
		{
			parsed = parsed.Replace("BUTTON:ROLL", actionToSprite("Dodge"));
		}
		if (parsed.Contains("BUTTON:BACK"))
		{
			parsed = parsed.Replace("BUTTON:BACK", actionToSprite("Back"));
		}
		if (parsed.Contains("BUTTON:ARROW"))
		{
			parsed = parsed.Replace("BUTTON:ARROW", actionToSprite("Arrow"));
		}
		if (parsed.Contains("BUTTON:ATTACK"))
		{
			parsed = parsed.Replace("BUTTON:ATTACK", actionToSprite("Attack"));
		}
		if (parsed.Contains("BUTTON:INTERACT"))
		{
			// Several tokens use a different action id: INTERACT uses Action, LB and RB use
			// MenuLeft and MenuRight, and WEAPON1 to WEAPON4 use the D-pad actions.
			parsed = parsed.Replace("BUTTON:INTERACT", actionToSprite("Action"));
		}
		if (parsed.Contains("BUTTON:LEFTRIGHT"))
		{
			parsed = parsed.Replace("BUTTON:LEFTRIGHT", actionToSprite("lr"));
		}
		if (parsed.Contains("BUTTON:LEFTSTICK"))
		{
			parsed = parsed.Replace("BUTTON:LEFTSTICK", actionToSprite("leftstick"));
		}
		if (parsed.Contains("BUTTON:RIGHTSTICK"))
		{
			parsed = parsed.Replace("BUTTON:RIGHTSTICK", actionToSprite("rightstick"));
		}
		if (parsed.Contains("BUTTON:LT"))
		{
			parsed = parsed.Replace("BUTTON:LT", actionToSprite("lt"));
		}
		if (parsed.Contains("BUTTON:LB"))
		{
			parsed = parsed.Replace("BUTTON:LB", actionToSprite("MenuLeft"));
		}
		if (parsed.Contains("BUTTON:RT"))
		{
			parsed = parsed.Replace("BUTTON:RT", actionToSprite("rt"));
		}
		if (parsed.Contains("BUTTON:RB"))
		{
			parsed = parsed.Replace("BUTTON:RB", actionToSprite("MenuRight"));
		}
		if (parsed.Contains("BUTTON:WEAPON1"))
		{
			parsed = parsed.Replace("BUTTON:WEAPON1", actionToSprite("D_Up"));
		}
		if (parsed.Contains("BUTTON:WEAPON2"))
		{
			parsed = parsed.Replace("BUTTON:WEAPON2", actionToSprite("D_Left"));
		}
		if (parsed.Contains("BUTTON:WEAPON3"))
		{
			parsed = parsed.Replace("BUTTON:WEAPON3", actionToSprite("D_Right"));
		}
		if (parsed.Contains("BUTTON:WEAPON4"))
		{
			parsed = parsed.Replace("BUTTON:WEAPON4", actionToSprite("D_Down"));
		}
		return parsed;
	}


	static string getBinding(string id)
	{
		// The sprite tables compare exact strings, so a binding name that no table matches passes
		// through as plain text.
		return Buttons.instance.GetBindingName(id);
	}

	static string actionToSprite(string actionId)
	{
		// Keyboard actions that are bound to the mouse read the Mouse* bindings, and Back shows
		// the Shoot binding. The first lookup is overwritten for those ids. "lr" returns both key
		// names at once and skips the sprite table.
		string type = getControllerType();
		if (type == "keyboard")
		{
			string binding = getBinding(actionId);
			if (actionId == "Attack")
			{
				binding = getBinding("MouseSlash");
			}
			else if (actionId == "Arrow")
			{
				binding = getBinding("MouseShoot");
			}
			else if (actionId == "rt")
			{
				binding = getBinding("MouseSlashHeavy");
			}
			else if (actionId == "Back")
			{
				binding = getBinding("Shoot");
			}
			else if (actionId == "lr")
			{
				return "]" + getBinding("Left") + "/" + getBinding("Right") + "[";
			}
			return getButtonSpriteDesktop(binding);
		}
		else if (type == "xbox")
		{
			string pressButton;
			// On Xbox and PlayStation pads, Arrow and Back both show the button bound to Shoot.
			if (actionId == "Arrow")
			{
				pressButton = getBinding("Shoot");

			}
			else if (actionId == "Back")
			{
				pressButton = getBinding("Shoot");

			}
			else
				pressButton = getBinding(actionId);
			return getButtonSpriteXbox(pressButton);
		}
		else if (type == "ps")
		{
			string pressButton;
			if (actionId == "Arrow")
			{
				pressButton = getBinding("Shoot");

			}
			else if (actionId == "Back")
			{
				pressButton = getBinding("Shoot");

			}
			else
				pressButton = getBinding(actionId);
			return getButtonSpritePS(pressButton);
		}
		else if (type == "switch")
		{
			// Switch pads use the Xbox name table.
			string pressButton = getBinding(actionId);
			return getButtonSpriteXbox(pressButton);
		}
		// Reached when getControllerType returned "", meaning the style belongs to none of the
		// four families.
		return "NONE";
	}

	public static string getSpriteFromButtonName(string button)
	{
		// Only Xbox and PlayStation names are translated. On keyboard, Switch or an unlisted style
		// the name comes back unchanged.
		string type = getControllerType();
		if (type == "xbox")
		{
			return getButtonSpriteXbox(button);
		}
		else if (type == "ps")
		{
			return getButtonSpritePS(button);
		}

		return button;
	}

	static string getButtonSprite(string button)
	{
		if (button == "Dodge")
		{
			return "<sprite=0>";
		}
		else if (button == "Back")
		{
			return "<sprite=1>";
		}
		else if (button == "Attack")
		{
			return "<sprite=2>";
		}
		else if (button == "Action")
		{
			return "<sprite=3>";
		}
		else if (button == "leftstick")
		{
			return "<sprite=4>";
		}
		else if (button == "rightstick")
		{
			return "<sprite=5>";
		}
		else if (button == "lb")
		{
			return "<sprite=6>";
		}
		else if (button == "lt")
		{
			return "<sprite=7>";
		}
		else if (button == "rt")
		{
			return "<sprite=8>";
		}
		else if (button == "rb")
		{
			return "<sprite=9>";
		}
		else if (button == "lr")
		{
			return "<sprite=10>";
		}
		return button;
	}

	/// <summary>
	/// Indices refer to the Xbox sheet. Short names and full InControl-style names, such as "lb"
	/// and "Left Bumper", map to the same index, so either form of binding name works.
	/// </summary>
	static string getButtonSpriteXbox(string button)
	{
		if (button == "A")
		{
			return "<sprite=0>";
		}
		else if (button == "B")
		{
			return "<sprite=1>";
		}
		else if (button == "X")
		{
			return "<sprite=2>";
		}
		else if (button == "Y")
		{
			return "<sprite=3>";
		}
		else if (button == "leftstick")
		{
			// When the sticks are swapped, the left and right stick icons trade indices 4 and 5.
			if (Buttons.instance && Buttons.instance.IsSticksSwapped())
			{
				return "<sprite=5>";
			}
			return "<sprite=4>";
		}
		else if (button == "rightstick")
		{
			if (Buttons.instance && Buttons.instance.IsSticksSwapped())
			{
				return "<sprite=4>";
			}
			return "<sprite=5>";
		}
		else if (button == "lb")
		{
			return "<sprite=6>";
		}
		else if (button == "lt" || button == "Left Trigger")
		{
			return "<sprite=7>";
		}
		else if (button == "rt" || button == "Right Trigger")
		{
			return "<sprite=8>";
		}
		else if (button == "rb" || button == "Right Bumper")
		{
			return "<sprite=9>";
		}
		else if (button == "Left Bumper")
		{
			return "<sprite=6>";
		}
		else if (button == "lr")
		{
			return "<sprite=10>";
		}
		else if (button == "DPad Left")
		{
			return "<sprite=11>";
		}
		else if (button == "DPad Right")
		{
			return "<sprite=12>";
		}
		else if (button == "DPad Up")
		{
			return "<sprite=13>";
		}
		else if (button == "DPad Down")
		{
			return "<sprite=14>";
		}
		return button;
	}

	/// <summary>
	/// Uses the same index layout as the Xbox table for 0 to 14, and adds 15 to 17 for Options,
	/// TouchPad and Share.
	/// </summary>
	static string getButtonSpritePS(string button)
	{
		if (button == "Cross")
		{
			return "<sprite=0>";
		}
		else if (button == "Circle")
		{
			return "<sprite=1>";
		}
		else if (button == "Square")
		{
			return "<sprite=2>";
		}
		else if (button == "Triangle")
		{
			return "<sprite=3>";
		}
		else if (button == "leftstick")
		{
			if (Buttons.instance && Buttons.instance.IsSticksSwapped())
			{
				return "<sprite=5>";
			}
			return "<sprite=4>";
		}
		else if (button == "rightstick")
		{
			if (Buttons.instance && Buttons.instance.IsSticksSwapped())
			{
				return "<sprite=4>";
			}
			return "<sprite=5>";
		}
		else if (button == "lb")
		{
			return "<sprite=6>";
		}
		else if (button == "lt" || button == "Left Trigger")
		{
			return "<sprite=7>";
		}
		else if (button == "rt" || button == "Right Trigger")
		{
			return "<sprite=8>";
		}
		else if (button == "rb" || button == "Right Bumper")
		{
			return "<sprite=9>";
		}
		else if (button == "Left Bumper")
		{
			return "<sprite=6>";
		}
		else if (button == "lr")
		{
			return "<sprite=10>";
		}
		else if (button == "DPad Left")
		{
			return "<sprite=11>";
		}
		else if (button == "DPad Right")
		{
			return "<sprite=12>";
		}
		else if (button == "DPad Up")
		{
			return "<sprite=13>";
		}
		else if (button == "DPad Down")
		{
			return "<sprite=14>";
		}
		else if (button == "Options")
		{
			return "<sprite=15>";
		}
		else if (button == "TouchPad Button")
		{
			return "<sprite=16>";
		}
		else if (button == "Share")
		{
			return "<sprite=17>";
		}
		return button;
	}

	static string getButtonSpriteDesktop(string button)
	{
		// Mouse buttons become sprites, with MiddleButton and "rt" sharing index 1. Any other key
		// name is returned as text wrapped in "]" and "[".
		if (button == "LeftButton")
		{
			return "<sprite=0>";
		}
		else if (button == "MiddleButton")
		{
			return "<sprite=1>";
		}
		else if (button == "rt")
		{
			return "<sprite=1>";
		}
		else if (button == "RightButton")
		{
			return "<sprite=2>";
		}
		else if (button == "leftstick")
		{
			return "<sprite=3>";
		}
		return "]" + button + "[";
	}

	static string getControllerType()
	{
		// Unknown counts as keyboard. A style not listed leaves the result "", which callers treat
		// as no match.
		InputDeviceStyle style = Buttons.GetDeviceType();

		string s = "";

		switch (style)
		{
			case InputDeviceStyle.Unknown:
				s = "keyboard";
				break;
			case InputDeviceStyle.Xbox360:
			case InputDeviceStyle.XboxOne:
			case InputDeviceStyle.XboxSeriesX:
				s = "xbox";
				break;
			case InputDeviceStyle.PlayStation2:
			case InputDeviceStyle.PlayStation3:
			case InputDeviceStyle.PlayStation4:
			case InputDeviceStyle.PlayStation5:
				s = "ps";
				break;
			case InputDeviceStyle.NintendoSwitch:
				s = "switch";
				break;
		}

		return s;
	}

	public static TMP_SpriteAsset GetSpriteAsset()
	{
		// Returns null when no ControllerIcons instance exists. Keyboard and unlisted styles get
		// the desktop sheet.
		if (instance)
		{
			string str = getControllerType();
			if (str == "ps")
			{
				return instance.spritesPs;
			}
			else if (str == "xbox")
			{
				return instance.spritesXbox;
			}
			else if (str == "switch")
			{
				return instance.spritesSwitch;
			}
			else
			{
				return instance.spritesDesktop;
			}
		}
		return null;
	}
}
