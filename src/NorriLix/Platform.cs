/*
 * Sorts Application.platform into mobile, web, desktop or editor groups. A platform not listed in
 * any check, such as a Linux player, makes all four return false.
 */
using UnityEngine;

namespace NorriLix
{
	public class Platform
	{
		
		public static bool isMobile(){
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		}

		public static bool isWeb(){
			return Application.platform == RuntimePlatform.WebGLPlayer;
		}

		public static bool isDesktop(){
			// Only the Windows and macOS players count as desktop.
			return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer;
		}

		public static bool isEditor(){
			return Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor;
		}
	}
}
