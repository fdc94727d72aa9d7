using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Audio/Sound Theme")]
public class SoundTheme : MonoBehaviour {
	//This will allow for one theme to override that parent theme's sounds, but not
	//require it to redo all the sounds
	public string baseTheme;

	public SoundThemeEvent[] events;

	//Also have a runtime dictionary for quick lookups
	private Dictionary<string,SoundThemeEvent> mEvents;

	//All set up we're doing in here
	void Awake()
	{
		//Loop through and build the dictionary
		mEvents = new Dictionary<string, SoundThemeEvent>();
		// If two events share a name, the later one in the array wins.
		for (int i = 0; i < events.Length; i++)
		{
			mEvents[events[i].name] = events[i];
		}

		//Register, we're ready for action
		SoundThemeManager.RegisterTheme(this);
	}

	/// <summary>
	/// Searches this theme, then the baseTheme chain, and returns null if no theme has the event.
	/// The chain must not loop back on itself, or the lookup never ends.
	/// </summary>
	public SoundThemeEvent GetEvent(string theName)
	{
		SoundThemeEvent theEvent;
		if (mEvents.TryGetValue (theName, out theEvent))
			return theEvent;

		//Didn't find it here, look in the parent theme
		if (baseTheme != string.Empty)
		{
			SoundTheme theTheme = SoundThemeManager.GetTheme(baseTheme);
			if (theTheme != null)
				return theTheme.GetEvent(theName);
		}

		return null;
	}
}
