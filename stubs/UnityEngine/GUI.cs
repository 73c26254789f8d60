// Stand-in of the game engine's API: immediate-mode GUI and GUILayout, GUIContent and Event; drawing is only recorded.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12 }

    public class Event
    {
        internal Vector2 m_mouse;
        internal bool m_typed;

        public EventType type { get; set; }
        public int button { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public void Use() { type = EventType.Used; }

        public static Event current { get; set; }
    }

    public class GUIContent
    {
        public string text;
        public Texture image;

        public GUIContent() : this(string.Empty) { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { text = string.Empty; this.image = image; }
        public GUIContent(GUIContent src) { text = src.text; image = src.image; }

        internal string Shown { get { return !string.IsNullOrEmpty(text) ? text : image != null ? image.name : string.Empty; } }
    }

    public static class GUI
    {
        static GUISkin s_skin, s_defaultSkin;
        internal static MonoBehaviour s_owner;
        internal static int s_id, s_blockId;
        static string s_nextName;
        internal static Vector2 s_offset;
        static readonly Stack<Vector2> s_offsets = new Stack<Vector2>();
        internal static List<GUIControlRecord> s_records;
        static bool s_hasHot, s_hasFocus;
        static MonoBehaviour s_hotOwner, s_focusOwner;
        static int s_hotId, s_focusId;
        static string s_focusName;

        public static GUISkin skin
        {
            get
            {
                if (s_skin != null) return s_skin;
                if (s_defaultSkin == null) s_defaultSkin = new GUISkin { name = "GameSkin" };
                return s_defaultSkin;
            }
            set { s_skin = value; }
        }
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        // Kept per component: the engine orders the OnGUI calls by the depth each one last set.
        public static int depth
        {
            get { return s_owner != null ? s_owner.m_guiDepth : 0; }
            set { if (s_owner != null) s_owner.m_guiDepth = value; }
        }

        // Each OnGUI call starts from the default state, as in the engine.
        internal static void BeginCall(MonoBehaviour a_owner)
        {
            s_owner = a_owner;
            s_id = s_blockId = 0;
            s_nextName = null;
            s_offset = Vector2.zero;
            s_offsets.Clear();
            GUILayout.s_blocks.Clear();
            s_skin = null;
            contentColor = Color.white;
            enabled = true;
            changed = false;
        }

        internal static void ClearState()
        {
            s_hasHot = s_hasFocus = false;
            s_defaultSkin = null;
            GUILayout.s_memory.Clear();
            BeginCall(null);
        }

        // After an event's pass: a release ends the pressed control; a press nobody took removes the keyboard focus.
        internal static void EndEvent(EventType a_type, Event a_event)
        {
            if (a_type == EventType.MouseUp) s_hasHot = false;
            if (a_type == EventType.MouseDown && a_event.type == EventType.MouseDown) s_hasFocus = false;
        }

        static int NextId(out string a_name)
        {
            a_name = s_nextName;
            s_nextName = null;
            return ++s_id;
        }

        internal static Rect ToScreen(Rect a_r) { return new Rect(a_r.x + s_offset.x, a_r.y + s_offset.y, a_r.width, a_r.height); }

        internal static void Record(string a_kind, Rect a_rect, string a_text, int a_index = -1)
        {
            if (s_records == null) return;
            GUIControlRecord l_r = new GUIControlRecord { Kind = a_kind, Rect = ToScreen(a_rect), Text = (a_text ?? string.Empty).Replace("\0", string.Empty) };
            if (a_index < 0) s_records.Add(l_r);
            else s_records.Insert(a_index, l_r);
        }

        internal static void PushOffset(float a_dx, float a_dy)
        {
            s_offsets.Push(s_offset);
            s_offset = s_offset + new Vector2(a_dx, a_dy);
        }

        internal static void PopOffset()
        {
            if (s_offsets.Count > 0) s_offset = s_offsets.Pop();
        }

        static bool IsHot(int a_id) { return s_hasHot && s_hotOwner == (object)s_owner && s_hotId == a_id; }

        static void SetHot(int a_id)
        {
            s_hasHot = true;
            s_hotOwner = s_owner;
            s_hotId = a_id;
        }

        // Pressed inside, then released inside: a click. A disabled GUI reports nothing.
        static bool DoButton(Rect a_position, string a_kind, string a_text)
        {
            string l_name;
            int l_id = NextId(out l_name);
            Record(a_kind, a_position, a_text);
            Event l_e = Event.current;
            if (l_e == null || !enabled) return false;
            bool l_inside = ToScreen(a_position).Contains(l_e.m_mouse);
            if (l_e.type == EventType.MouseDown && l_inside)
            {
                SetHot(l_id);
                l_e.Use();
            }
            else if (l_e.type == EventType.MouseUp && IsHot(l_id))
            {
                s_hasHot = false;
                changed = true;
                l_e.Use();
                return l_inside;
            }
            return false;
        }

        public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton(position, "Button", content.Shown); }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, new GUIContent(text), style); }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
        {
            if (DoButton(position, "Toggle", (value ? "[x] " : "[ ] ") + content.Shown))
            {
                value = !value;
                changed = true;
            }
            return value;
        }

        public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", position, content.Shown); }

        public static void Box(Rect position, string text) { Box(position, new GUIContent(text), skin.box); }
        public static void Box(Rect position, Texture image) { Box(position, new GUIContent(image), skin.box); }
        public static void Box(Rect position, string text, GUIStyle style) { Box(position, new GUIContent(text), style); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box", position, content.Shown); }

        public static void DrawTexture(Rect position, Texture image) { Record("DrawTexture", position, image != null ? image.name : string.Empty); }
        /// <summary>
        /// texCoords is ignored and the call is recorded as a plain DrawTexture. Unity uses those
        /// coordinates to draw only part of the texture.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { DrawTexture(position, image); }

        public static void SetNextControlName(string name) { s_nextName = name; }
        public static string GetNameOfFocusedControl() { return s_hasFocus ? s_focusName ?? string.Empty : string.Empty; }

        static bool HasFocus(int a_id, string a_name)
        {
            if (!s_hasFocus) return false;
            if (!string.IsNullOrEmpty(a_name) || !string.IsNullOrEmpty(s_focusName)) return a_name == s_focusName;
            return s_focusOwner == (object)s_owner && s_focusId == a_id;
        }

        // A press inside focuses the field; while focused, typed characters are appended and Backspace deletes.
        static string DoText(Rect a_position, string a_text, int a_maxLength, bool a_multiline, string a_kind, char a_mask)
        {
            string l_text = a_text ?? string.Empty;
            string l_name;
            int l_id = NextId(out l_name);
            Event l_e = Event.current;
            if (l_e != null && enabled)
            {
                if (l_e.type == EventType.MouseDown && ToScreen(a_position).Contains(l_e.m_mouse))
                {
                    s_hasFocus = true;
                    s_focusName = l_name;
                    s_focusOwner = s_owner;
                    s_focusId = l_id;
                    l_e.Use();
                }
                else if (l_e.type == EventType.KeyDown && HasFocus(l_id, l_name))
                {
                    if (l_e.keyCode == KeyCode.Backspace)
                    {
                        if (l_text.Length > 0) l_text = l_text.Substring(0, l_text.Length - 1);
                        l_e.Use();
                    }
                    else if (l_e.character == '\n' ? a_multiline : l_e.character >= ' ')
                    {
                        // Characters are only ever added at the end, and Backspace only ever
                        // removes the last one. There is no caret, selection, arrow keys, Delete
                        // key or clipboard. Unity edits at the caret position and supports all of
                        // those.
                        if (a_maxLength < 0 || l_text.Length < a_maxLength) l_text += l_e.character;
                        l_e.Use();
                    }
                    if (l_text != a_text) changed = true;
                }
            }
            Record(a_kind, a_position, a_mask != '\0' ? new string(a_mask, l_text.Length) : l_text);
            return l_text;
        }

        public static string TextField(Rect position, string text) { return TextField(position, text, -1, skin.textField); }
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return DoText(position, text, maxLength, false, "TextField", '\0'); }

        public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style)
        {
            return DoText(position, password, maxLength, false, "PasswordField", maskChar);
        }

        public static string TextArea(Rect position, string text, int maxLength, GUIStyle style) { return DoText(position, text, maxLength, true, "TextArea", '\0'); }

        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue)
        {
            return VerticalSlider(position, value, topValue, bottomValue, skin.verticalSlider, null);
        }

        /// <summary>Pressing or dragging sets the value from the pointer's height in the slider.</summary>
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb)
        {
            string l_name;
            int l_id = NextId(out l_name);
            Event l_e = Event.current;
            Rect l_screen = ToScreen(position);
            if (l_e != null && enabled)
            {
                bool l_set = false;
                if (l_e.type == EventType.MouseDown && l_screen.Contains(l_e.m_mouse))
                {
                    SetHot(l_id);
                    l_set = true;
                }
                else if (l_e.type == EventType.MouseDrag && IsHot(l_id)) l_set = true;
                else if (l_e.type == EventType.MouseUp && IsHot(l_id))
                {
                    s_hasHot = false;
                    l_e.Use();
                }
                if (l_set)
                {
                    value = topValue + (bottomValue - topValue) * Mathf.Clamp01((l_e.m_mouse.y - l_screen.y) / l_screen.height);
                    changed = true;
                    l_e.Use();
                }
            }
            value = Mathf.Clamp(value, Mathf.Min(topValue, bottomValue), Mathf.Max(topValue, bottomValue));
            Record("VerticalSlider", position, value.ToString("0.##", CultureInfo.InvariantCulture));
            return value;
        }

        /// <summary>
        /// BeginGroup only shifts the coordinates of what follows. Unity also clips the contents to
        /// the group's rect. Here a control lying outside the group is still recorded, and a click
        /// on it still counts.
        /// </summary>
        public static void BeginGroup(Rect position) { PushOffset(position.x, position.y); }
        public static void EndGroup() { PopOffset(); }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return BeginScrollView(position, scrollPosition, viewRect, false, false);
        }

        /// <summary>The contents are offset by the position less the scroll, which is kept within the view rect.</summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            string l_name;
            NextId(out l_name);
            // The two alwaysShow flags are ignored, no scrollbars are drawn or handled, and
            // nothing is clipped. The scroll position changes only through the value the caller
            // passes back in. Unity draws scrollbars that take space from the view and respond to
            // input.
            scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(viewRect.width - position.width, 0f));
            scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(viewRect.height - position.height, 0f));
            PushOffset(position.x - scrollPosition.x - viewRect.x, position.y - scrollPosition.y - viewRect.y);
            return scrollPosition;
        }

        public static void EndScrollView() { PopOffset(); }
    }

    public static class GUIUtility
    {
        /// <summary>Turns the GUI drawn after it; nothing is rendered, so nothing turns.</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }

    public sealed class GUILayoutOption
    {
        internal readonly int m_kind;
        internal readonly float m_value;
        internal GUILayoutOption(int a_kind, float a_value) { m_kind = a_kind; m_value = a_value; }
    }

    /// <summary>
    /// Unlike Unity, which returns the dummy rect (0,0,1,1) during the Layout event, GetLastRect
    /// gives the computed rect in every pass. It gives the dummy rect only before the current block
    /// has placed anything.
    /// </summary>
    public static class GUILayoutUtility
    {
        /// <summary>The last control or closed block of the current layout block, in its space.</summary>
        public static Rect GetLastRect() { return GUILayout.s_blocks.Count > 0 ? GUILayout.s_blocks.Peek().last : new Rect(0, 0, 1, 1); }
    }

    /// <summary>A one-pass flow layout: controls stack down a vertical block or along a horizontal one.</summary>
    public static class GUILayout
    {
        internal sealed class Block
        {
            public bool horizontal, isArea, isScroll;
            public Rect rect, outer, last = new Rect(0, 0, 1, 1);
            public RectOffset pad, margin;
            public float cursor, usedW, usedH;
            public int id, recordIndex;
            public GUILayoutOption[] options;
            public GUIStyle style;
        }

        struct Opts
        {
            public float? w, minW, maxW, minH, maxH;
            public bool? expW;
        }

        internal static readonly Stack<Block> s_blocks = new Stack<Block>();
        // Per block of a behaviour's OnGUI: a scroll view's content size.
        internal static readonly Dictionary<(MonoBehaviour, int), Vector2> s_memory = new Dictionary<(MonoBehaviour, int), Vector2>();

        static Opts Parse(GUILayoutOption[] a_options)
        {
            Opts l_o = new Opts();
            if (a_options == null) return l_o;
            foreach (GUILayoutOption l_opt in a_options)
            {
                switch (l_opt.m_kind)
                {
                    case 0: l_o.w = l_opt.m_value; break;
                    case 2: l_o.minW = l_opt.m_value; break;
                    case 3: l_o.maxW = l_opt.m_value; break;
                    case 4: l_o.minH = l_opt.m_value; break;
                    case 5: l_o.maxH = l_opt.m_value; break;
                    case 6: l_o.expW = l_opt.m_value != 0; break;
                }
            }
            return l_o;
        }

        static float Clamp(float a_v, float? a_min, float? a_max)
        {
            if (a_max.HasValue && a_v > a_max.Value) a_v = a_max.Value;
            if (a_min.HasValue && a_v < a_min.Value) a_v = a_min.Value;
            return Math.Max(a_v, 0f);
        }

        static Block NewBlock(bool a_horizontal, Rect a_rect, RectOffset a_pad)
        {
            Block l_b = new Block { horizontal = a_horizontal, rect = a_rect, pad = a_pad, margin = new RectOffset(), id = ++GUI.s_blockId };
            l_b.cursor = a_horizontal ? a_rect.x + a_pad.left : a_rect.y + a_pad.top;
            return l_b;
        }

        static Block Current
        {
            get
            {
                if (s_blocks.Count == 0)
                {
                    Block l_root = NewBlock(false, new Rect(0, 0, Screen.width, Screen.height), new RectOffset());
                    l_root.isArea = true;
                    s_blocks.Push(l_root);
                }
                return s_blocks.Peek();
            }
        }

        static float AvailW(Block a_b, RectOffset a_m)
        {
            float l_w = a_b.horizontal ? a_b.rect.xMax - a_b.pad.right - a_b.cursor : a_b.rect.width - a_b.pad.left - a_b.pad.right;
            return Math.Max(l_w - a_m.left - a_m.right, 0f);
        }

        static float AvailH(Block a_b, RectOffset a_m)
        {
            float l_h = a_b.horizontal ? a_b.rect.height - a_b.pad.top - a_b.pad.bottom : a_b.rect.yMax - a_b.pad.bottom - a_b.cursor;
            return Math.Max(l_h - a_m.top - a_m.bottom, 0f);
        }

        static Vector2 Origin(Block a_b, RectOffset a_m)
        {
            return a_b.horizontal ? new Vector2(a_b.cursor + a_m.left, a_b.rect.y + a_b.pad.top + a_m.top)
                : new Vector2(a_b.rect.x + a_b.pad.left + a_m.left, a_b.cursor + a_m.top);
        }

        static Rect Place(Block a_b, float a_w, float a_h, RectOffset a_m)
        {
            Vector2 l_o = Origin(a_b, a_m);
            Rect l_r = new Rect(l_o.x, l_o.y, a_w, a_h);
            a_b.cursor = a_b.horizontal ? l_r.xMax + a_m.right : l_r.yMax + a_m.bottom;
            a_b.usedW = Math.Max(a_b.usedW, l_r.xMax + a_m.right + a_b.pad.right - a_b.rect.x);
            a_b.usedH = Math.Max(a_b.usedH, l_r.yMax + a_m.bottom + a_b.pad.bottom - a_b.rect.y);
            a_b.last = l_r;
            return l_r;
        }

        // Size from the options, else the style's size; a vertical block stretches its controls to its width.
        static Rect Control(GUIContent a_content, GUIStyle a_style, GUILayoutOption[] a_options)
        {
            // An expanding control takes all the width left at its point in the block. Unity
            // shares the free space among all expanding controls in the group. Height never
            // expands here, since no ExpandHeight option exists.
            GUIStyle l_style = a_style ?? GUIStyle.none;
            Block l_b = Current;
            Opts l_o = Parse(a_options);
            Vector2 l_natural = l_style.CalcSize(a_content);
            float l_w = l_o.w ?? (l_style.fixedWidth > 0 ? l_style.fixedWidth
                : (l_o.expW ?? (!l_b.horizontal && l_style.stretchWidth)) ? AvailW(l_b, l_style.margin) : l_natural.x);
            l_w = Clamp(l_w, l_o.minW, l_o.maxW);
            float l_h = l_style.fixedHeight > 0 ? l_style.fixedHeight : l_style.wordWrap ? l_style.CalcHeight(a_content, l_w) : l_natural.y;
            l_h = Clamp(l_h, l_o.minH, l_o.maxH);
            return Place(l_b, l_w, l_h, l_style.margin);
        }

        static void BeginBlock(bool a_horizontal, GUIStyle a_style, GUILayoutOption[] a_options)
        {
            Block l_p = Current;
            Opts l_o = Parse(a_options);
            RectOffset l_m = a_style != null ? a_style.margin : new RectOffset();
            Vector2 l_org = Origin(l_p, l_m);
            float l_w = Clamp(l_o.w ?? AvailW(l_p, l_m), l_o.minW, l_o.maxW);
            float l_h = Clamp(AvailH(l_p, l_m), l_o.minH, l_o.maxH);
            Block l_b = NewBlock(a_horizontal, new Rect(l_org.x, l_org.y, l_w, l_h), a_style != null ? a_style.padding : new RectOffset());
            l_b.margin = l_m;
            l_b.options = a_options;
            l_b.style = a_style;
            l_b.recordIndex = GUI.s_records != null ? GUI.s_records.Count : -1;
            s_blocks.Push(l_b);
        }

        // Closes the block: in a vertical parent it takes the full width, else its content's; the parent then places it.
        static void EndBlock()
        {
            if (s_blocks.Count == 0 || s_blocks.Peek().isArea || s_blocks.Peek().isScroll) return;
            Block l_b = s_blocks.Pop();
            Block l_p = Current;
            Opts l_o = Parse(l_b.options);
            float l_w = l_o.w ?? ((l_o.expW ?? !l_p.horizontal) ? l_b.rect.width : l_b.usedW);
            float l_h = l_b.usedH;
            Rect l_r = Place(l_p, Clamp(l_w, l_o.minW, l_o.maxW), Clamp(l_h, l_o.minH, l_o.maxH), l_b.margin);
            if (l_b.style != null && l_b.recordIndex >= 0) GUI.Record("Box", l_r, string.Empty, l_b.recordIndex);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) { BeginBlock(true, null, options); }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { BeginBlock(true, style, options); }
        public static void EndHorizontal() { EndBlock(); }
        public static void BeginVertical(params GUILayoutOption[] options) { BeginBlock(false, null, options); }
        public static void EndVertical() { EndBlock(); }

        public static void BeginArea(Rect screenRect) { BeginArea(screenRect, null); }

        /// <summary>A new layout at the rect, in the rect's own space; a style draws its box and pads the content.</summary>
        public static void BeginArea(Rect screenRect, GUIStyle style)
        {
            if (style != null) GUI.Record("Box", screenRect, string.Empty);
            GUI.BeginGroup(screenRect);
            Block l_b = NewBlock(false, new Rect(0, 0, screenRect.width, screenRect.height), style != null ? style.padding : new RectOffset());
            l_b.isArea = true;
            s_blocks.Push(l_b);
        }

        public static void EndArea()
        {
            bool l_area = false;
            while (s_blocks.Count > 0 && !l_area) l_area = s_blocks.Pop().isArea;
            GUI.EndGroup();
        }

        /// <summary>A view that fills the space left in its block; its content is a vertical block scrolled by the position.</summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            Block l_p = Current;
            Opts l_o = Parse(options);
            RectOffset l_none = new RectOffset();
            Vector2 l_org = Origin(l_p, l_none);
            float l_w = Clamp(l_o.w ?? AvailW(l_p, l_none), l_o.minW, l_o.maxW);
            float l_h = Clamp(AvailH(l_p, l_none), l_o.minH, l_o.maxH);
            Block l_b = NewBlock(false, new Rect(0, 0, l_w, l_h), l_none);
            Vector2 l_content;
            s_memory.TryGetValue((GUI.s_owner, l_b.id), out l_content);
            scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Math.Max(l_content.x - l_w, 0f));
            scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Math.Max(l_content.y - l_h, 0f));
            l_b.isScroll = true;
            l_b.outer = new Rect(l_org.x, l_org.y, l_w, l_h);
            GUI.PushOffset(l_org.x - scrollPosition.x, l_org.y - scrollPosition.y);
            s_blocks.Push(l_b);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            if (s_blocks.Count == 0 || !s_blocks.Peek().isScroll) return;
            Block l_b = s_blocks.Pop();
            s_memory[(GUI.s_owner, l_b.id)] = new Vector2(l_b.usedW, l_b.usedH);
            GUI.PopOffset();
            Place(Current, l_b.outer.width, l_b.outer.height, new RectOffset());
        }

        public static void Space(float pixels)
        {
            Block l_b = Current;
            Place(l_b, l_b.horizontal ? pixels : 0f, l_b.horizontal ? 0f : pixels, new RectOffset());
        }

        public static void Label(string text, params GUILayoutOption[] options) { Label(new GUIContent(text), GUI.skin.label, options); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(new GUIContent(text), style, options); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(Control(content, style, options), content, style); }

        public static void Box(Texture image, params GUILayoutOption[] options) { Box(new GUIContent(image), GUI.skin.box, options); }
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { Box(new GUIContent(image), style, options); }
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(Control(content, style, options), content, style); }

        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return Button(content, GUI.skin.button, options); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(new GUIContent(text), style, options); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(Control(content, style, options), content, style); }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, new GUIContent(text), style, options); }
        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Toggle(Control(content, style, options), value, content, style);
        }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(0, width); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(2, minWidth); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(3, maxWidth); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(4, minHeight); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(5, maxHeight); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(6, expand ? 1 : 0); }
    }
}
