using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the sound themes by name, and the custom effects that themes' events can ask for.
/// </summary>
public class SoundThemeManager {
	private static Dictionary<string,SoundTheme> themes = new Dictionary<string, SoundTheme>();
	private static List<SoundThemeCustomEffect> customEffects = new List<SoundThemeCustomEffect>();

	public static void RegisterTheme(SoundTheme theme)
	{
		themes[theme.name] = theme;
	}

	/// <summary>
	/// Returns null when no theme of that name is registered.
	/// </summary>
	public static SoundTheme GetTheme(string theName)
	{
		SoundTheme theTheme;
		themes.TryGetValue(theName, out theTheme);
		return theTheme;
	}

	public static void RegisterCustomEffect(SoundThemeCustomEffect effect)
	{
		if (effect.alreadyRegistered)
			return;

		customEffects.Add(effect);
		effect.alreadyRegistered = true;
	}
}
