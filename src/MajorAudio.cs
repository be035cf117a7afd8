/*
 * Plays sound effects on any object and looping background music on one persistent, lazily created
 * object, with a saved global mute flag. Every static call reaches that object through Instance();
 * LateUpdate keeps it at a followed transform.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MajorAudio : MonoBehaviour {
	
	Transform tranFollowing;
	
	static MajorAudio instance;

	/// <summary>
	/// Kept in PlayerPrefs as 1 or 0; setting it saves, then re-reads the value to set listener
	/// volume to 0 or 1.
	/// </summary>
	public static bool isMute
	{
		get{
			return PlayerPrefs.GetInt("mute",0)==1;
		}
		set{
			PlayerPrefs.SetInt("mute",value?1:0);
			PlayerPrefs.Save();
			AudioListener.volume = isMute?0f:1f;
		}
	}
	
	/// <summary>
	/// AddComponent also adds an AudioSource through RequireComponent.
	/// </summary>
	static MajorAudio Instance(){
		if(instance==null){
			GameObject go = new GameObject("Major Audio");
			instance = go.AddComponent<MajorAudio>();
			AudioListener.volume = isMute?0f:1f;
		}
		return instance;
	}
	
	public static void SetFollowing(Transform tran){
		Instance().tranFollowing = tran;
	}
	
	public static AudioSource Playsfx(GameObject trgobj,string path){
		return Playsfx(trgobj,path,0.0f);
	}
	/// <summary>
	/// On a failed load the target's existing source, possibly null, is returned; the same clip is
	/// stopped first so it restarts.
	/// </summary>
	public static AudioSource Playsfx(GameObject trgobj,string path,float delay){
		AudioClip clip = Resources.Load<AudioClip>(path);
		if(clip==null){
			return trgobj.audio;
		}
		if(trgobj.audio==null){
			trgobj.AddComponent<AudioSource>();
		}
		if(trgobj.audio.clip==clip){
			trgobj.audio.Stop();
		}
		trgobj.audio.clip = clip;
		trgobj.audio.PlayDelayed(delay);
		return trgobj.audio;
	}

	public static void StopBGM(){
		Instance().audio.Stop();
	}
	
	public static void PlayBGM(string path){
		AudioClip bgm = Resources.Load<AudioClip>(path);
		if(bgm==null){
			return;
		}
		// Same clip: resume only if stopped, never restart.
		if(Instance().audio.clip==bgm){
			if(!Instance().audio.isPlaying)
				Instance().audio.Play();
			return;
		}
		// Detach before unloading the old clip.
		if(Instance().audio.clip!=null){
			Instance().audio.Stop();
			AudioClip oldbgm = Instance().audio.clip;
			Instance().audio.clip = null;
			Resources.UnloadAsset(oldbgm);
		}
		Instance().audio.clip = bgm;
		Instance().audio.Play();
	}

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
		audio.playOnAwake = false;
		audio.loop = true;
		AudioListener[] listeners = Object.FindObjectsOfType<AudioListener>();
		if(listeners.Length==0){
			//attach a listener
			gameObject.AddComponent<AudioListener>();
		}
	}
	
	void OnLevelWasLoaded(int level){
		// ensure there is only one audiolistener: this one!
		AudioListener ownListener = GetComponent<AudioListener>();
		AudioListener[] listeners = Object.FindObjectsOfType<AudioListener>();
		if(ownListener==null){
			if(listeners.Length==0){
				//attach a listener
				gameObject.AddComponent<AudioListener>();
			}
		}
		else{
			// The count includes this listener, so above one means the scene has its own.
			if(listeners.Length>1){
				Destroy(ownListener);
			}
		}
	}
	
	// 保证该对象的位置一直被跟随
	void LateUpdate(){
		if(tranFollowing != null){
			transform.position = tranFollowing.position;
		}
	}
}
