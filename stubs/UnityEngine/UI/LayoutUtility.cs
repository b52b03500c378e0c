// Stand-in for UnityEngine.UI.LayoutUtility: preferred height estimated from text length and font size (no font metrics); a vertical layout group adds up its children.
using System;
using TMPro;

namespace UnityEngine.UI {
	public static class LayoutUtility {
		// Plain glyph metrics shared with the TextMeshPro stand-in: a glyph is half the font size wide and a line is one font size high.
		internal const float glyphWidthPerSize = 0.5f;
		internal const float lineHeightPerSize = 1f;

		public static float GetPreferredHeight(RectTransform rect) {
			float height = 0f;
			Text text = rect.GetComponent<Text>();
			if (text != null) height = Math.Max(height, TextHeight(text.text, text.fontSize, rect.rect.width));
			TMP_Text tmp = rect.GetComponent<TMP_Text>();
			if (tmp != null) height = Math.Max(height, tmp.PreferredHeight(rect.rect.width));
			VerticalLayoutGroup group = rect.GetComponent<VerticalLayoutGroup>();
			if (group != null) {
				float sum = group.padding.top + group.padding.bottom;
				int n = 0;
				foreach (Transform child in rect) {
					RectTransform childRect = child as RectTransform;
					if (childRect == null || !child.gameObject.activeSelf) continue;
					if (n > 0) sum += group.spacing;
					sum += GetPreferredHeight(childRect);
					n++;
				}
				height = Math.Max(height, sum);
			}
			return height;
		}

		// Lines wrap at the given width (none when it is zero or less).
		internal static float TextHeight(string text, float fontSize, float width) {
			return LineCount(text, fontSize, width) * fontSize * lineHeightPerSize;
		}

		internal static int LineCount(string text, float fontSize, float width) {
			if (string.IsNullOrEmpty(text)) return 0;
			float glyph = fontSize * glyphWidthPerSize;
			int perLine = width > 0f && glyph > 0f ? Math.Max(1, (int)(width / glyph)) : int.MaxValue;
			int lines = 0;
			foreach (string line in text.Split('\n')) {
				lines += line.Length == 0 ? 1 : (int)Math.Ceiling(line.Length / (double)perLine);
			}
			return lines;
		}
	}
}
