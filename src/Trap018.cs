/*
 * Swaps the floor and cliff textures of its two assigned materials to match the maze zone.
 */
using UnityEngine;

public class Trap018 : MazeObstacle {
	
	public Material[] objmaterial;
	public override void ChangeZone(MAZEZONE mz_){
		int number = (int)mz_;
		// Folder names count from one, so zone value 0 loads the zone1 textures.
		number = number + 1;
		objmaterial[1].SetTexture("_MainTex", Resources.Load<Texture>("prefabs/wall/zone"+number+"/floor_zone"+number));
		objmaterial[0].SetTexture("_MainTex", Resources.Load<Texture>("prefabs/wall/zone"+number+"/cliff_zone"+number));

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
