/*
 * Keeps a MainUI scene loaded on top of every scene: Deploy spawns this component before the first
 * scene loads, and its Update adds MainUI additively whenever no loaded scene has that name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Linq;

public class AutoUIDeployer : MonoBehaviour
{
	void Start()
	{
		DontDestroyOnLoad(this.gameObject);
	}

	void Update()
	{
		if (false == Scenes().Any(e => e.name == "MainUI"))
		{
			SceneManager.LoadScene("MainUI", LoadSceneMode.Additive);
		}
	}

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void Deploy()
	{
		new GameObject().AddComponent<AutoUIDeployer>();
	}

	public static IEnumerable<Scene> Scenes()
	{
		var count = SceneManager.sceneCount;
		for (var i = 0; i < count; i++)
		{
			yield return SceneManager.GetSceneAt(i);
		}
	}
}
