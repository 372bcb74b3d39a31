// Part of the portal stand-ins: a SendMessage from the page or the SDK, delivered on the next frame as the player does.
using System.Collections;
using UnityEngine;

static class PageReply
{
	public static void Send(string objectName, string method, string value)
	{
		var target = GameObject.Find(objectName);
		var behaviour = target != null ? target.GetComponent<MonoBehaviour>() : null;
		if (behaviour == null)
		{
			Debug.LogWarning("SendMessage: object " + objectName + " not found (" + method + ")");
			return;
		}
		behaviour.StartCoroutine(Deliver(target, method, value));
	}

	static IEnumerator Deliver(GameObject target, string method, string value)
	{
		yield return null;
		target.SendMessage(method, value);
	}
}
