/*
 * Drives a minimap camera that hovers 5 units above the main player, and shows up to three earned
 * stars with particle bursts.
 */
using UnityEngine;

public class MinMapControl : MonoBehaviour {
	public static MinMapControl instance;
	
	public Camera maincam;
	
	public float osize;
	
	public GameObject[] star;
	public ParticleSystem[] starps;
	
	/// <summary>
	/// Keeps a fixed on-screen size across aspect ratios. At 1920x1080, scale = 1.5/1.778 = 0.844, so
	/// the viewport starts at x = 0.034 and is 0.105 wide.
	/// </summary>
	public void Setup()
	{
		if(PlayerControl.instance.mainplayer)
		{
			maincam.gameObject.transform.position = PlayerControl.instance.mainplayer.transform.position+new Vector3(0,5,0);
			maincam.orthographicSize = osize;
			
			 float scale = 1.5f/((float)Screen.width/(float)Screen.height);
			float left = 0.04f*scale;
			float width = 0.125f*scale;
			// The viewport sits 75% of the way up the screen and takes 20% of its height.
			maincam.rect = new Rect(left,0.75f,width,0.2f);
		}
	}
	
	
	void Awake(){
		instance = this;
	}
	
	/// <summary>
	/// Re-centres on the player each frame; the viewport rect is set only in Setup.
	/// </summary>
	void Update(){
		if(PlayerControl.instance.mainplayer)
		{
			maincam.gameObject.transform.position = PlayerControl.instance.mainplayer.transform.position+new Vector3(0,5,0);
			maincam.orthographicSize = osize;
		}
	}
	
	/// <summary>
	/// Lights the star for the given count, so 2 shows star[1] and plays starps[1]; other stars are
	/// not touched, and counts outside 1 to 3 do nothing.
	/// </summary>
	public void SetStar(int count)
	{
		if(count == 1)
		{
			star[0].SetActive(true);
			UISprite sprite = star[0].GetComponent<UISprite>();
			sprite.color = new Color(1,1,1,1);
			starps[0].particleSystem.Play();
		}
		if(count == 2)
		{
			star[1].SetActive(true);
			UISprite sprite = star[1].GetComponent<UISprite>();
			sprite.color = new Color(1,1,1,1);
			starps[1].particleSystem.Play();
		}
		
		if(count == 3)
		{
			star[2].SetActive(true);
			UISprite sprite = star[2].GetComponent<UISprite>();
			sprite.color = new Color(1,1,1,1);
			starps[2].particleSystem.Play();
		}
	}
}
