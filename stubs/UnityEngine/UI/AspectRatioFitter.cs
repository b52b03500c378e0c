// Stand-in for UnityEngine.UI.AspectRatioFitter: only switched on and off by callers; it resizes nothing.
namespace UnityEngine.UI {
	public class AspectRatioFitter : MonoBehaviour {
	}
}
