using UnityEngine;

/// <summary>
/// Gives the text of each LocaleConstantKeys member: line n of Resources/Strings.txt holds the text
/// of the member with value n.
/// </summary>
public class LocaleManager {
	private static LocaleManager instance;
	private string[] lines;

	public static LocaleManager Instance {
		get {
			if (instance == null) {
				instance = new LocaleManager();
			}
			return instance;
		}
	}

	private LocaleManager() {
		TextAsset strings = (TextAsset)Resources.Load("Strings");
		lines = strings.text.Split("\n"[0]);
	}

	public string GetString(string key) {
		return lines[(int)System.Enum.Parse(typeof(LocaleConstantKeys), key)];
	}
}
