// Stand-in of the game engine's API: GUIStyle, GUIStyleState, RectOffset and GUISkin, with a simple text metric.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the styles with their per-state colours and offsets, and a skin that looks up style
    /// names among nine built-in styles and the custom array. Text size is estimated from character
    /// and line counts, not measured from font glyphs as the engine does.
    /// </summary>
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        static GUIStyle s_none;

        public string name = string.Empty;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public GUIStyleState onHover = new GUIStyleState();
        public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public bool stretchWidth = true;
        public float fixedWidth, fixedHeight;

        public GUIStyle() { }

        /// <summary>A deep copy: the states and offsets are copied too.</summary>
        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active);
            onHover = Copy(other.onHover);
            border = Copy(other.border); margin = Copy(other.margin); padding = Copy(other.padding);
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            stretchWidth = other.stretchWidth;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
        }

        static GUIStyleState Copy(GUIStyleState a_s) { return new GUIStyleState { background = a_s.background, textColor = a_s.textColor }; }
        static RectOffset Copy(RectOffset a_o) { return new RectOffset(a_o.left, a_o.right, a_o.top, a_o.bottom); }

        /// <summary>The style of that name in the current skin.</summary>
        public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

        public static GUIStyle none
        {
            get
            {
                if (s_none == null) s_none = new GUIStyle { name = "none" };
                return s_none;
            }
        }

        // Text metric: a character is half the font size wide, a line 1.2 font sizes high (font size 0 means 13).
        float FontSize { get { return fontSize > 0 ? fontSize : 13; } }

        static string[] Lines(GUIContent a_content)
        {
            string l_text = a_content != null && a_content.text != null ? a_content.text : string.Empty;
            return l_text.Replace("\0", string.Empty).Split('\n');
        }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] l_lines = Lines(content);
            int l_max = 0;
            foreach (string l_line in l_lines) l_max = Math.Max(l_max, l_line.Length);
            // Unity measures each glyph of the font, but here width is only the longest line's
            // character count times half the size. For example, "Hello" at font size 0 gives 5 ×
            // 13 × 0.5 = 32.5, plus padding.
            float l_w = l_max * FontSize * 0.5f;
            float l_h = l_max > 0 || l_lines.Length > 1 ? l_lines.Length * FontSize * 1.2f : 0f;
            if (content != null && content.image != null)
            {
                l_w += content.image.width;
                l_h = Math.Max(l_h, content.image.height);
            }
            if (l_h == 0f) l_h = FontSize * 1.2f;
            return new Vector2(fixedWidth > 0 ? fixedWidth : l_w + padding.horizontal, fixedHeight > 0 ? fixedHeight : l_h + padding.vertical);
        }

        /// <summary>Height at that width: with wordWrap, each line takes as many rows as its width needs.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0) return fixedHeight;
            if (!wordWrap) return CalcSize(content).y;
            float l_avail = width - padding.horizontal;
            float l_charW = FontSize * 0.5f;
            int l_rows = 0;
            foreach (string l_line in Lines(content))
            {
                l_rows += l_avail >= l_charW ? Math.Max(1, (int)Math.Ceiling(l_line.Length * l_charW / l_avail)) : Math.Max(1, l_line.Length);
            }
            float l_h = l_rows * FontSize * 1.2f;
            if (content != null && content.image != null) l_h = Math.Max(l_h, content.image.height);
            return l_h + padding.vertical;
        }
    }

    /// <summary>The built-in styles and the custom ones, found by name whatever the case.</summary>
    public sealed class GUISkin : ScriptableObject
    {
        readonly HashSet<string> m_warned = new HashSet<string>();

        public GUIStyle box = Style("box", 4, 4, TextAnchor.UpperCenter, true);
        public GUIStyle button = Style("button", 6, 4, TextAnchor.MiddleCenter, false);
        public GUIStyle toggle = Style("toggle", 3, 4, TextAnchor.UpperLeft, false);
        public GUIStyle label = Style("label", 2, 4, TextAnchor.UpperLeft, true);
        public GUIStyle textField = Style("textfield", 3, 4, TextAnchor.UpperLeft, false);
        public GUIStyle textArea = Style("textarea", 3, 4, TextAnchor.UpperLeft, true);
        public GUIStyle window = Style("window", 8, 0, TextAnchor.UpperCenter, false);
        public GUIStyle verticalSlider = Style("verticalslider", 0, 4, TextAnchor.UpperLeft, false, 12, 0);
        public GUIStyle verticalScrollbar = Style("verticalscrollbar", 0, 1, TextAnchor.UpperLeft, false, 15, 0);
        public GUIStyle[] customStyles = new GUIStyle[0];

        static GUIStyle Style(string a_name, int a_padding, int a_margin, TextAnchor a_alignment, bool a_wordWrap, float a_fixedWidth = 0, float a_fixedHeight = 0)
        {
            return new GUIStyle
            {
                name = a_name,
                padding = new RectOffset(a_padding, a_padding, a_padding, a_padding),
                margin = new RectOffset(a_margin, a_margin, a_margin, a_margin),
                alignment = a_alignment,
                wordWrap = a_wordWrap,
                fixedWidth = a_fixedWidth,
                fixedHeight = a_fixedHeight,
                stretchWidth = a_fixedWidth == 0,
            };
        }

        /// <summary>
        /// Only these nine built-in styles and the custom array are searched. Unity's skin also
        /// holds styles such as horizontalSlider, horizontalScrollbar and scrollView, for which
        /// FindStyle returns null here.
        /// </summary>
        IEnumerable<GUIStyle> All()
        {
            foreach (GUIStyle l_s in new[] { box, button, toggle, label, textField, textArea, window, verticalSlider, verticalScrollbar }) yield return l_s;
            if (customStyles != null) foreach (GUIStyle l_s in customStyles) yield return l_s;
        }

        public GUIStyle FindStyle(string styleName)
        {
            foreach (GUIStyle l_s in All())
            {
                if (l_s != null && string.Equals(l_s.name, styleName, StringComparison.OrdinalIgnoreCase)) return l_s;
            }
            return null;
        }

        /// <summary>Never null: a missing style is warned about (once per name) and a blank one returned.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle l_s = FindStyle(styleName);
            if (l_s != null) return l_s;
            if (m_warned.Add(styleName)) Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            // Unity returns the skin's shared error style and warns on every miss. This stub hands
            // back a fresh blank GUIStyle on each call, so changes made to it are not kept.
            return new GUIStyle();
        }

        internal override Object CloneObject()
        {
            GUISkin l_copy = (GUISkin)base.CloneObject();
            l_copy.box = new GUIStyle(box); l_copy.button = new GUIStyle(button); l_copy.toggle = new GUIStyle(toggle);
            l_copy.label = new GUIStyle(label); l_copy.textField = new GUIStyle(textField); l_copy.textArea = new GUIStyle(textArea);
            l_copy.window = new GUIStyle(window); l_copy.verticalSlider = new GUIStyle(verticalSlider); l_copy.verticalScrollbar = new GUIStyle(verticalScrollbar);
            l_copy.customStyles = Array.ConvertAll(customStyles ?? new GUIStyle[0], a_s => a_s != null ? new GUIStyle(a_s) : null);
            return l_copy;
        }
    }
}
