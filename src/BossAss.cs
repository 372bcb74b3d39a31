/*
 * Acts as a boss hit target. While open it is green, it flashes red for 0.1 s on each Cannoneer
 * contact, and it calls Hit on the object named Boss once hits reach MAX_HITS. Close turns it grey
 * and resets hits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BossAss : BaseMonoBehaviour {
	
	const int MAX_HITS = 1;
	Boss boss;
	int hits = 0;
	bool isOpen = false;

	protected override void Start () {
		base.Start ();
		boss = GameObject.Find ("Boss").GetComponent<Boss>();
	}

	public void Open () {
		isOpen = true;
		GetComponent<Renderer> ().material.color = new Color (0,1,0,1);
	}

	public void Close () {
		isOpen = false;
		hits = 0;
		GetComponent<Renderer> ().material.color = new Color (0.5f,0.5f,0.5f,1f);
		StopCoroutines ();
	}

	IEnumerator hitColor () {
		GetComponent<Renderer> ().material.color = new Color (1,0,0,1);
		yield return TickerWait.ForSeconds (0.1f);
		GetComponent<Renderer> ().material.color = new Color (0,1,0,1);
	}

	void OnTriggerEnter (Collider other) {
		if (!isOpen) {
			return;
		}
		Cannoneer cannoneer = Cannoneer.FromCollider (other);
		if (cannoneer != null) {
			hits++;
			RunCoroutine (hitColor ());
			// With MAX_HITS at 1, every hit while open calls boss.Hit, because hits is reset only
			// in Close.
			if (hits >= MAX_HITS) {
				boss.Hit ();	
			}
		}
	}
}
