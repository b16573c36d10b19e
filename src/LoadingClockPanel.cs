/*
 * Reference-counted loading indicator: Open raises OnActive(true) and adds one to openCount; Close
 * raises OnActive(false) only when the count drops to zero or below.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using NorriLix;

public class LoadingClockPanel : MonoBehaviour
{
	private static LoadingClockPanel instance;
	public static LoadingClockPanel Instance => instance;

	public UnityAction<bool> OnActive;
	private int openCount;

	private void Awake()
	{
		instance = this;
		// The count goes from 0 to -1, is clamped to 0, and the panel starts hidden.
		Close();
	}

	public void Open()
	{
		OnActive?.Invoke(true);
		openCount++;
	}

	public void Close()
	{
		openCount--;
		if (openCount <= 0)
		{
			openCount = 0;
			OnActive?.Invoke(false);
		}
	}
}
