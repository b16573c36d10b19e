/*
 * Adds a Window/Stores menu entry that opens the SKU list window.
 */
using UnityEngine;
using UnityEditor;
using Stores;

class IAPEditor : EditorWindow {

	[MenuItem("Window/Stores/SKUs Editor")]
	public static void ShowWindow() {
		ESTEditorSKUListWindow.ShowWindow();
	}
}
