using UnityEngine;
using Xunit;

public class CarryTests : GameTest
{
	public CarryTests()
	{
		CharacterSelect.isChoosing = false;
		BoxCollider ground = Make<BoxCollider>(new Vector3(0, -0.5f, 0), "Ground");
		ground.size = new Vector3(40, 1, 40);
		ground.gameObject.layer = LayerMask.NameToLayer("Surface");
	}

	internal static Player Spawn(string prefab, Vector3 at)
	{
		PlayerSpawner spawner = Make<PlayerSpawner>(at);
		spawner.playerPrefab = Resources.Load<GameObject>("Players/" + prefab).GetComponent<Player>();
		spawner.cameraPrefab = Resources.Load<GameObject>("Players/CameraPrefab").GetComponent<PlayerCamera>();
		spawner.Spawn();
		return Player.GetPlayer();
	}

	/// <summary>A pickup as a scene holds it: body, solid box, a reach trigger and an outline.</summary>
	internal static T MakePickup<T>(Vector3 at) where T : Pickup
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.position = at;
		go.AddComponent<Rigidbody>();
		go.AddComponent<Animator>();
		GameObject solid = Child(go, "Collider");
		solid.AddComponent<BoxCollider>();
		BoxCollider reach = Child(go, "Reach").AddComponent<BoxCollider>();
		reach.isTrigger = true;
		reach.size = Vector3.one * 3;
		Child(go, "HELLO").AddComponent<SpriteRenderer>();
		MeshRenderer outline = Child(go, "Highlight").AddComponent<MeshRenderer>();
		outline.sharedMaterial = new Material();
		outline.sharedMaterial.SetColor("_OutlineColor", new Color(1, 1, 1, 0.8f));
		T pu = go.AddComponent<T>();
		pu.myCollider = solid.GetComponent<Collider>();
		return pu;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static float OutlineAlpha(Pickup pu)
	{
		return pu.transform.FindChild("Highlight").GetComponent<MeshRenderer>().material.GetColor("_OutlineColor").a;
	}

	[Fact]
	public void KidPicksUpCarriesAndThrows()
	{
		Player kid = Spawn("KidPrefab", Vector3.zero);
		Skeleton bone = MakePickup<Skeleton>(new Vector3(1, 0.5f, 0));
		Frames(40);
		Assert.Equal(0.8f, OutlineAlpha(bone), 3);

		Input.SetButton("Special", true);
		Frames(30);
		Input.SetButton("Special", false);
		Assert.Same(bone, kid.GetHeldObject());
		Assert.Same(kid.transform.Find("HoldTransform"), bone.transform.parent);
		Assert.Equal(kid.transform.Find("HoldTransform").position, bone.transform.position);
		System.Console.WriteLine("alpha after pick " + OutlineAlpha(bone));

		Input.SetAxis("Horizontal", 1f);
		Frames(30);
		Vector3 v = kid.rig.velocity;
		System.Console.WriteLine("kid v " + v);
		Input.SetButton("Special", true);
		Frames(1);
		Input.SetButton("Special", false);
		Input.SetAxis("Horizontal", 0f);
		Frames(1);
		System.Console.WriteLine("bone parent " + bone.transform.parent.name + " v " + bone.GetComponent<Rigidbody>().velocity);
		Assert.Null(kid.GetHeldObject());
	}
}
