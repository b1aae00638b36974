/*
 * Invokes an inspector-set UnityEvent once, m_delay seconds of scaled game time after Start, by
 * running a coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class DelayTrigger : MonoBehaviour
{
	[SerializeField]
	float m_delay;
	[SerializeField]
	UnityEvent OnTrigger;

	void Start()
	{
		StartCoroutine(Delay());
	}

	IEnumerator Delay()
	{
		yield return new WaitForSeconds(m_delay);
		if (OnTrigger != null)
		{
			OnTrigger.Invoke();
		}
	}
}
