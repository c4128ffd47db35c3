/*
 * Gives this object a random GUID string, set on Reset only while value is empty.
 */
using UnityEngine;

public class UniqueID : MonoBehaviour {
	public string value = string.Empty;

	public void GenerateID() {
		if(value == string.Empty) {
			System.Guid guid = System.Guid.NewGuid();
			value = guid.ToString();
		}
	}

	void Reset() {
		GenerateID();
	}
}
