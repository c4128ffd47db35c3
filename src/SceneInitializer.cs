/*
 * Keeps a single scene setup object that, on the next scene load, loads the save, spawns players
 * if none exist, places the arriving player at the requested door, reports the transfer, removes
 * cameras without PlayerCamera, applies sky colour and camera offsets, swaps between the kid and
 * old-man prefabs to suit the area, and brings collected but unplaced paintings along. It
 * unsubscribes from sceneLoaded after one run. Static helpers give a shared Destroyer parent and a
 * grayMan query on whichever initializer is found.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneInitializer : MonoBehaviour {

	public bool oldManArea = false;
	public bool awakeArea = false;
	public bool grayMan = false;
	public bool randomSpawn = false;
	/// <summary>
	/// Created on first request and shared by all instances; objects parented here share its
	/// lifetime.
	/// </summary>
	static GameObject destroyer = null;
	
	public bool setSkyColor = true;
	public Color skyColor = new Color(0.5f, 0.8f, 0.8f);

    public bool paintingsAllowed = true;

    static GameObject GetDestroyer(){
    	// Unity's == also treats a destroyed object as null, so a new Destroyer is made after the
    	// old one is gone.
    	if(destroyer == null){
    	  destroyer = new GameObject("Destroyer");
    	}
    	return destroyer;
	}

	public static void DestroyOnLoad(GameObject go){
		go.transform.parent = GetDestroyer().transform;
	}

	void Awake(){
        // Destroying every other SceneInitializer at once leaves this one as the only listener for
        // the coming scene load.
        SceneInitializer[] init = GameObject.FindObjectsOfType<SceneInitializer>();
        foreach(SceneInitializer i in init){
            if(i != this){
                DestroyImmediate(i.gameObject);
            }
        }

		SceneManager.sceneLoaded += InitializeScene;
    }

    public static bool UsingGray(){
        // Reads grayMan from whichever initializer FindObjectOfType returns, and false when there
        // is none.
        SceneInitializer si = GameObject.FindObjectOfType<SceneInitializer>();
        
        if(si != null){
            return si.grayMan;
        }else{
            return false;
        }
    }

	void InitializeScene(Scene scene, LoadSceneMode mode){
    // Order matters: Slot.current is loaded before LoadPainting reads it, and non-player cameras
    // are removed before InitCameras colours the rest.
    SaveLoad.Load();
		SpawnPlayers();

		SpawnAtDoor();

		InformPlayerOfTransfer();

		RemoveNonPlayerCams();

		InitCameras();

    EnforceAgeLaw();

    LoadAllPaintings();

    //STOP LISTENING
		SceneManager.sceneLoaded -= InitializeScene;
	}

	void RemoveNonPlayerCams(){
		Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
		foreach(Camera cam in cameras){
			// Only cameras carrying PlayerCamera survive.
			if(cam.GetComponent<PlayerCamera>() == null){
				Destroy(cam.gameObject);
			}
		}
	}

	void InitCameras(){
		if(setSkyColor){
		  Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
		  foreach(Camera cam in cameras){
		    cam.backgroundColor = skyColor;
		  }
	  }

	  // The first PlayerSpawner found supplies the offset and rotation for every player camera.
	  PlayerSpawner spawner = GameObject.FindObjectOfType<PlayerSpawner>();
	  PlayerCamera[] playerCams = GameObject.FindObjectsOfType<PlayerCamera>();
	  foreach(PlayerCamera cam in playerCams){
	  	cam.offset = spawner.cameraOffset;
	  	cam.transform.rotation = Quaternion.Euler(spawner.cameraEuler);
	  }
	}

	void SpawnPlayers(){
		// Spawners run only when no Player is found in the loaded scene.
		if(GameObject.FindObjectOfType<Player>() == null){ 
		  PlayerSpawner[] spawners = GameObject.FindObjectsOfType<PlayerSpawner>();
		  foreach(PlayerSpawner spawn in spawners){
		  	spawn.Spawn();
		  }
		}
	}

	void EnforceAgeLaw(){
		if(TransferData.transferPlayer != null){
			// An exact type comparison, so subclasses of OldFella don't count as the old man.
			bool isOldMan = TransferData.transferPlayer.GetType() == typeof(OldFella);

			CharacterSelect.Load(false);
      // Outside old-man areas an OldFella becomes kidPrefab, inside them any other player becomes
      // oldmanPrefab; matching cases are left alone.
      if(!oldManArea && isOldMan){
        CharacterSelect.ReplacePlayer(TransferData.transferPlayer, CharacterSelect.kidPrefab, false);
      }else if(oldManArea && !isOldMan){
        CharacterSelect.ReplacePlayer(TransferData.transferPlayer, CharacterSelect.oldmanPrefab, false);
      }
		}
	}

	void InformPlayerOfTransfer(){
	 if(TransferData.transferPlayer != null){	
	   TransferData.transferPlayer.HasBeenTransferred(awakeArea);
	 }
	}

  void LoadAllPaintings(){
    if(paintingsAllowed){
      // Falls back to the scene's player when there is no transfer player.
      Player player = (TransferData.transferPlayer == null ? Player.GetPlayer() : TransferData.transferPlayer);
      
      LoadPainting(PaintingProgress.cat,      ResourcePaths.painting_cat,      player);
      LoadPainting(PaintingProgress.cactus,   ResourcePaths.painting_cactus,   player);
      LoadPainting(PaintingProgress.couple,   ResourcePaths.painting_couple,   player);
    }
  }

  void LoadPainting(PaintingProgress paintingEnum, string prefabPath, Player player){
    // A painting spawns only when collected but not yet placed: collected cat|cactus with placed
    // cat spawns just the cactus, 12 units along world -X from the player, following them.
    if( (Slot.current.paintingsCollected & paintingEnum) == paintingEnum
     && (Slot.current.paintingsPlaced & paintingEnum) != paintingEnum){

      GameObject go = Instantiate(Resources.Load<GameObject>(prefabPath));
      Painting painting = go.GetComponent<Painting>();
      painting.notifyUnlock = false; painting.transform.position = player.transform.position + Vector3.left*12;
      painting.StartFollow(player.transform, true); 
    }
  }

	public virtual void TransferToDoor(){
    if(randomSpawn){
      System.Collections.Generic.List<Door> doors = TransferData.FindDoors(TransferData.arriveAt);

      if(doors.Count > 0){
      // Picks a random matching door; the integer range leaves out Count.
      int i = Random.Range(0, doors.Count);
      Door dest = doors[i];
        dest.PositionPlayer(TransferData.transferPlayer);
        // In InitializeScene this runs before InformPlayerOfTransfer, which calls
        // HasBeenTransferred again with awakeArea.
        dest.ArrivedAt(); TransferData.transferPlayer.HasBeenTransferred();
        Debug.Log("---> Arrive at Door: " + TransferData.arriveAt);
      }else{
        Debug.Log("---> No Doors with name containing ( "+TransferData.arriveAt+" ) could not be found in current scene.");
      }
    }else{	
			// Without randomSpawn, FindDoor returns one door for arriveAt instead of a list to
			// pick from.
			Door dest = TransferData.FindDoor(TransferData.arriveAt); 
		
			if(dest != null){
			  dest.PositionPlayer(TransferData.transferPlayer);
			  dest.ArrivedAt(); TransferData.transferPlayer.HasBeenTransferred();
			  Debug.Log("---> Arrive at Door: " + TransferData.arriveAt);
			}else{
				Debug.Log("---> Door with name ( "+TransferData.arriveAt+" ) could not be found in current scene.");
			}
		}
	}

    public static void SpawnAtDoor(){
      // Static, so it looks up the scene's initializer itself instead of using an instance.
      SceneInitializer init = GameObject.FindObjectOfType<SceneInitializer>();
	 //Emulate the action of "SpawnAtDoor"
	 //If you arrive somewhere with a door name to spawn at
	 //Spawn at it.	
	  if(TransferData.arriveAt != string.Empty && init != null){
	  	init.TransferToDoor();
	  }
	}
}
