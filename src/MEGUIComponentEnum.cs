/*
 * Horizontal and vertical alignment, a simpler GUI alignment, and three font levels valued 0 to 2.
 */
using UnityEngine;

public enum MEAlignHorizontal {
	
	Left,
	Center,
	Right,
	Stretch
	
};

public enum MEAlignVertical {
	
	Top,
	Middle,
	Bottom,
	Stretch
	
};

public enum MEGUIAlign {
	DEFAULT,
	LEFT,
	RIGHT,
	STRETCH
}

public enum MEFontStyle {
	
	Low = 0,
	Medium = 1,
	High = 2
	
};
