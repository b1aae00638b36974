/*
 * Deactivates every GameObject in the serialized target list when the component starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableOnStart : MonoBehaviour
{
	[SerializeField]
	List<GameObject> m_targets;

    void Start()
	{
		m_targets.ForEach((GameObject obj) => {
			obj.SetActive(false);
		});
	}
}
