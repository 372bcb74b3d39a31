/*
 * Base for fire scripts placed on a cannon. Its FireWhenReady ends at once without setting
 * PoliceMan's fired flag.
 */
using System.Collections;
using UnityEngine;

public class PoliceManFireScript : BaseMonoBehaviour
{
	public virtual IEnumerator FireWhenReady(PoliceMan policeMan)
	{
		yield break;
	}
}
