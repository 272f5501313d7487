using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレハブの使い回し: 解放されたコピーを取っておき、次のGetPrefabで再利用する
/// </summary>
public class PrefabPoolManager : SingletonMonoBehaviour<PrefabPoolManager>
{
	private Dictionary<string, List<GameObject>> free_list = new Dictionary<string, List<GameObject>>();
	private Dictionary<GameObject, string> path_list = new Dictionary<GameObject, string>();

	void Awake()
	{
		///おなじゲームオブジェクトがあったら削除
		if (this != PrefabPoolManager.Instance)
		{
			GameObject.Destroy(this);
			return;
		}
		///シーン切り替えで削除しない
		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// 空いているコピーを使い、なければ生成する
	/// </summary>
	public GameObject GetPrefab(string path, Vector3 position, Quaternion rotation)
	{
		GameObject obj = null;
		List<GameObject> list;
		if (free_list.TryGetValue(path, out list))
		{
			// Copies parented into a scene are gone once that scene is left.
			list.RemoveAll(free => free == null);
			if (list.Count > 0)
			{
				obj = list[0];
				list.RemoveAt(0);
			}
		}
		if (obj == null)
		{
			// New copies hang under the pool, so they are kept across scenes until a caller parents them.
			obj = Instantiate(Resources.Load<GameObject>(path));
			obj.transform.SetParent(this.transform, false);
			path_list[obj] = path;
		}
		obj.transform.position = position;
		obj.transform.rotation = rotation;
		obj.SetActive(true);
		return obj;
	}

	/// <summary>
	/// 非表示にして再利用できるようにする
	/// </summary>
	public void ReleasePrefab(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		obj.SetActive(false);
		string path = path_list[obj];
		if (!free_list.ContainsKey(path))
		{
			free_list[path] = new List<GameObject>();
		}
		free_list[path].Add(obj);
	}
}
