/*
 * Drives a creature's animated parts from one state value: the child fangs and irises get their
 * motion per state, and notifier children report trespassers through GetNotified. In the eating
 * state the player is sent to the Hell scene at the Death door with halved velocity. Any other
 * rigidbody gets a Devoured component that points back here and later reports through
 * DevourCompleted, so each notifier drops it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloralBeast : MonoBehaviour {
	public BeastState state;
	Chomp_Fangs[] fangs;
	List<Wobble> irises = new List<Wobble>();
	List<NotifyBeast> notifiers = new List<NotifyBeast>();
	void Awake() {
		Transform f = transform.FindChild("Fangs");
		fangs = f.GetComponentsInChildren<Chomp_Fangs>();
		FillList(ref irises, "Iris");
		FillList(ref notifiers, "Notifier");
	}
	/// <summary>
	/// Scans only direct children whose names contain nameContains, and skips children that lack a
	/// T component.
	/// </summary>
	void FillList<T>(ref List<T> list, string nameContains) {
		Transform t;
		T tComponent;
		for(int i = 0; i < transform.childCount; i++) {
			t = transform.GetChild(i);
			if(t.name.Contains(nameContains)) {
				tComponent = t.GetComponent<T>();
				if(tComponent != null) {
					list.Add(tComponent);
				}
			}
		}
	}
	void SetWobble(List<Wobble> wobbles, Vector3 magnitude, float rate) {
		foreach(Wobble iris in wobbles) {
			iris.magnitude = magnitude;
			iris.rate = rate;
		}
	}
	/// <summary>
	/// Iris wobble grows from 2 at rate 1, to 5 at rate 12, to 10 at rate 24 across idle, sucking
	/// and chomping. Eating has no case here and only updates state.
	/// </summary>
	public void SetState(BeastState setAs) {
		switch(setAs) {
			case BeastState.idle:
				SetWobble(irises, Vector3.right * 2, 1f);
				SetFangState(Chomp.ChompState.closing);
				DeclareAfterState(Chomp.ChompState.waiting);
			break;
			case BeastState.sucking:
				SetWobble(irises, Vector3.right * 5, 12f);
				SetFangState(Chomp.ChompState.opening);
				DeclareAfterState(Chomp.ChompState.jitter);
			break;
			case BeastState.chomping:
				SetWobble(irises, Vector3.right * 10, 24f);
				SetFangState(Chomp.ChompState.chomping);
			break;
		}
		state = setAs;
	}
	public void GetNotified(Rigidbody trespasser, BeastState setState) {
		SetState(setState);
		Player player = Player.GetPlayer();
		if(setState == BeastState.eating) {
			if (trespasser == player.rig) {
				player.DreamFadeIn(true, "Hell", "Death", true);
				player.rig.velocity *= 0.5f;
			} else 
				Devour(trespasser, trespasser.gameObject);
		}
	}
	void Devour(Rigidbody rig, GameObject obj) {
			Devoured devoured = obj.AddComponent<Devoured>();
			devoured.rig = rig;
			devoured.beast = this;
	}
	public void DevourCompleted(Rigidbody rig) {
		foreach(NotifyBeast notifier in notifiers) {
			notifier.LostOne(rig);
		}
	}
	void SetFangState(Chomp.ChompState setAs) {
		foreach(Chomp_Fangs fang in fangs) {
			fang.SetState(setAs);
		}
	}
	void DeclareAfterState(Chomp.ChompState setAs) {
		foreach(Chomp_Fangs fang in fangs) {
			fang.DeclareAfterState(setAs);
		}
	}
	void Update() {
		
	}
}
