// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro text on a UI canvas): all behaviour is in TMP_Text.
namespace TMPro {
	public class TextMeshProUGUI : TMP_Text {
	}
}
