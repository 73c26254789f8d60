/// <summary>
/// Fourteen element kinds, from TEXT to PROGRESS_BAR, with NONE as the last value.
/// </summary>
public enum ELEMENT_TYPE_t { TEXT, IMAGE, BUTTON, TEXTFIELD, PASSWORDFIELD, TEXTAREA, CHECKBOX, SELECTBOX, DIAPOSITIVE, PAGELIST, SCROLLING_SELECTBOX, AUTO_SCROLLVIEW, PROGRESS_BAR, NONE }
