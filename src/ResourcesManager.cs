using UnityEngine;

/// <summary>
/// Resources 폴더의 프리팹을 경로로 읽는다. ("Unit3", "Sound/soundUnitupgrade")
/// </summary>
public class ResourcesManager
{
	public static GameObject Load(string path)
	{
		return Resources.Load(path) as GameObject;
	}
}
