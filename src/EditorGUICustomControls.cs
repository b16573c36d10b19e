/*
 * Static helpers for editor GUI controls: two refresh buttons drawn with the "circular_arrow"
 * texture from Resources, and a thin wrapper around a layout toggle.
 */
using UnityEngine;
using UnityEditor;

public class EditorGUICustomControls : EditorWindow
{
	
	/// <summary>
	/// The texture is reloaded on every GUI pass, and the button is fixed at 25 by 25 pixels.
	/// </summary>
	public static void EditorGUILayoutRefreshButton( GUIStyle style ) {
		var texture = ( Texture )Resources.Load( "circular_arrow" );
		if( GUILayout.Button( texture, style, GUILayout.Width( 25f ), GUILayout.Height( 25f ) ) )
		{
			// Consuming the event stops later controls in the same pass from handling the click.
			Event.current.Use();
		}
	}
	
	public static bool EditorGUIRefreshButton( Rect position, GUIContent content, GUIStyle style ) {
		var texture = ( Texture )Resources.Load( "circular_arrow" );
		return GUI.Button(position, texture, style);
		
	}
	
	/// <summary>
	/// Returns the toggle's new state, so the caller must store it for the next pass.
	/// </summary>
	public static bool ToggleGroup( bool toggle, string label, GUIStyle style )
	{
		return GUILayout.Toggle( toggle, label, style );
	}



}
