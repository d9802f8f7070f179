/*
 * Maps a palette button to the painter's mode. Index 0 clears the canvas and any sibling TempColor
 * sprite, 1 selects multi-colour mode with the whole palette, and 2 upward selects one palette
 * colour. Init starts the painter in multi-colour mode.
 */
using UnityEngine;

public class ToolNailColor : MonoBehaviour {	
	public RenderTexturePainter _painter;
		
	public Color[] _arrayColor = { 
		new Color32(103, 12, 210, 255),
		new Color32(207, 34, 95, 255),
		new Color32(39, 36, 35, 255),
		new Color32(49, 213, 23, 255),
		new Color32(234, 200, 12, 255),
		new Color32(225, 40, 26, 255),
		new Color32(14, 130, 36, 255),
		new Color32(35, 112, 216, 255),
		new Color32(218, 74, 36, 255),
		new Color32(236, 63, 144, 255),
		new Color32(11, 181, 230, 255),
		new Color32(233, 16, 185, 255)
	};

	public void Init() {
		_painter.paintType = RenderTexturePainter.PaintType.COLORFUL;
		_painter.paintColorful = _arrayColor;
	}

	public void OnChangeColor(int index) {
		if (index == 0) {
			Transform temp = _painter.transform.parent.Find ("TempColor");
			if (null != temp) {
				temp.GetComponent<SpriteRenderer> ().sprite = null;
			}
			_painter.ClearCanvas ();
		}
		else if (index == 1) {
			_painter.paintType = RenderTexturePainter.PaintType.COLORFUL;
			_painter.paintColorful = _arrayColor;
		}
		 else {
			// The first two indexes are actions, so colours start at 2: index 5 gives colour 3,
			// and with 12 colours index 14 becomes 12, out of range, and is ignored.
			index -= 2;

			if (index < 0 || index >= _arrayColor.Length) {
				return;
			}

			_painter.paintType = RenderTexturePainter.PaintType.SINGLE;
			_painter.penColor = _arrayColor [index];
		}
	}
}
