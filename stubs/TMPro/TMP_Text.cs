// Stand-in for TMPro.TMP_Text (TextMeshPro text base): keeps text, font, size, colour and options; ForceMeshUpdate lays the text out with plain metrics (no font data) into textInfo and the mesh.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
	public abstract class TMP_Text : Graphic {
		string content = "";
		Mesh textMesh;
		Vector2 renderedSize;

		public virtual string text {
			get { return content; }
			set { content = value ?? ""; }
		}

		public TMP_FontAsset font { get; set; }

		public float fontSize { get; set; } = 36f;

		public float alpha {
			get { return color.a; }
			set { Color c = color; c.a = value; color = c; }
		}

		public TextAlignmentOptions alignment { get; set; }

		public bool isRightToLeftText { get; set; }

		public TMP_SpriteAsset spriteAsset { get; set; }

		public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

		public Mesh mesh {
			get {
				if (textMesh == null) textMesh = new Mesh();
				return textMesh;
			}
		}

		// Rebuilds textInfo and the mesh from the current text; skipped on an inactive object unless ignoreActiveState.
		public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) {
			if (!ignoreActiveState && !gameObject.activeInHierarchy) return;
			List<char> chars = ParseCharacters(content);
			int count = chars.Count;
			float glyph = fontSize * LayoutUtility.glyphWidthPerSize;
			float lineHeight = fontSize * LayoutUtility.lineHeightPerSize;
			int perLine = WrapCount(RectWidth());
			TMP_TextInfo info = textInfo;
			info.characterCount = count;
			info.characterInfo = new TMP_CharacterInfo[count];
			Vector3[] vertices = new Vector3[count * 4];
			Color32[] colors = new Color32[count * 4];
			Color32 vertexColor = color;
			int line = 0, column = 0;
			bool any = false;
			float maxX = 0f, minY = 0f;
			for (int i = 0; i < count; i++) {
				char c = chars[i];
				if (c == '\n') {
					info.characterInfo[i] = new TMP_CharacterInfo { vertexIndex = 4 * i };
					line++;
					column = 0;
					continue;
				}
				if (column >= perLine) {
					line++;
					column = 0;
				}
				bool visible = !char.IsWhiteSpace(c);
				info.characterInfo[i] = new TMP_CharacterInfo { isVisible = visible, vertexIndex = 4 * i, materialReferenceIndex = 0 };
				if (visible) {
					// Quad corners in the engine's order: bottom left, top left, top right, bottom right.
					float x = column * glyph, top = -line * lineHeight, bottom = top - lineHeight;
					vertices[4 * i] = new Vector3(x, bottom, 0f);
					vertices[4 * i + 1] = new Vector3(x, top, 0f);
					vertices[4 * i + 2] = new Vector3(x + glyph, top, 0f);
					vertices[4 * i + 3] = new Vector3(x + glyph, bottom, 0f);
					for (int k = 0; k < 4; k++) colors[4 * i + k] = vertexColor;
					maxX = Mathf.Max(maxX, x + glyph);
					minY = Mathf.Min(minY, bottom);
					any = true;
				}
				column++;
			}
			info.meshInfo[0].vertices = vertices;
			info.meshInfo[0].colors32 = colors;
			renderedSize = any ? new Vector2(maxX, -minY) : Vector2.zero;
			UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);
		}

		// Width and height of the visible characters as of the last ForceMeshUpdate.
		public Vector2 GetRenderedValues() {
			return renderedSize;
		}

		// Hands the (possibly edited) positions of textInfo to the mesh, whose bounds follow them; colours stay in textInfo, as the mesh keeps none.
		public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) {
			if (flags == TMP_VertexDataUpdateFlags.Vertices) mesh.vertices = textInfo.meshInfo[0].vertices;
		}

		internal float PreferredHeight(float width) {
			return LayoutUtility.TextHeight(new string(ParseCharacters(content).ToArray()), fontSize, width);
		}

		float RectWidth() {
			RectTransform rt = transform as RectTransform;
			return rt != null ? rt.rect.width : 0f;
		}

		int WrapCount(float width) {
			float glyph = fontSize * LayoutUtility.glyphWidthPerSize;
			return width > 0f && glyph > 0f ? Mathf.Max(1, (int)(width / glyph)) : int.MaxValue;
		}

		// The characters that get a character info: rich-text tags are left out, and a <sprite> tag is one character.
		static List<char> ParseCharacters(string s) {
			List<char> chars = new List<char>(s.Length);
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '<') {
					int end = s.IndexOf('>', i + 1);
					if (end > i + 1 && IsTagStart(s[i + 1]) && s.IndexOf('<', i + 1, end - i - 1) < 0) {
						if (string.CompareOrdinal(s, i + 1, "sprite", 0, 6) == 0) chars.Add('\uFFFC');
						i = end;
						continue;
					}
				}
				chars.Add(s[i]);
			}
			return chars;
		}

		static bool IsTagStart(char c) {
			return char.IsLetter(c) || c == '/' || c == '#';
		}
	}
}
