using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using NorriLix;

/// <summary>
/// Reference-counted busy indicator: each Open needs a matching Close, and it hides only when the
/// count falls back to zero.
/// </summary>
public class LoadingClockPanel : MonoBehaviour
{
	private static LoadingClockPanel instance;
	public static LoadingClockPanel Instance => instance;

	public UnityAction<bool> OnActive;
	private int timeOpen;

	private void Awake()
	{
		instance = this;
		Close();
	}

	public void Open()
	{
		OnActive?.Invoke(true);
		timeOpen++;
	}

	public void Close()
	{
		timeOpen--;
		// Extra Close calls clamp the count at zero instead of going negative.
		if (timeOpen <= 0)
		{
			timeOpen = 0;
			OnActive?.Invoke(false);
		}
	}
}
