/*
 * Runs one level door on a map. Awake finds the door's label, cover, current marker, three friend
 * slots and three stars under the first child, hides the optional parts, and adds a trigger
 * collider and a UIButtonMessage. Start then points that message at knockkonck, so a click on an
 * opened door passes its number to MapControl. Opened and OpenCurrent mark the door open.
 * SetFriendImage starts a coroutine that downloads a friend's profile picture and swaps in a
 * default texture when the download decodes like empty data.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Plugins.FBConnect;

public class Map_Door : MonoBehaviour {

    public GameObject doorfront;
    public GameObject current;
    public UILabel uilabel;
    public int doornum;
    public Animator anim;

    public GameObject[] friend = new GameObject[3];
    public GameObject[] star = new GameObject[3];
    private UIButtonMessage buttonMessage;
    public bool opened = false;

	void Awake () {
        uilabel = System.Array.Find(gameObject.GetComponentsInChildren<UILabel>(),
                    delegate(UILabel label) { return label.name == "door_no"; });

        // The number comes from the object name, so "door_12" gives 12; a name whose remainder is
        // not an integer leaves doornum at 0.
        int.TryParse(name.Replace("door_", string.Empty), out doornum);
        uilabel.text = "" + doornum;


        // Every lookup below expects these exact child names under the first child; a missing one
        // makes .gameObject throw in Awake.
        GameObject doorObj = transform.GetChild(0).gameObject;
        doorfront = doorObj.transform.FindChild("close").gameObject;
        current = doorObj.transform.FindChild("current").gameObject;

        friend[0] = doorObj.transform.FindChild("top_friend_1").gameObject;
        friend[1] = doorObj.transform.FindChild("top_friend_2").gameObject;
        friend[2] = doorObj.transform.FindChild("top_friend_3").gameObject;

        star[0] = doorObj.transform.Find("stars/star_1").gameObject;
        star[1] = doorObj.transform.Find("stars/star_2").gameObject;
        star[2] = doorObj.transform.Find("stars/star_3").gameObject;


        current.SetActive(false);
        friend[0].SetActive(false);
        friend[1].SetActive(false);
        friend[2].SetActive(false);

        star[0].SetActive(false);
        star[1].SetActive(false);
        star[2].SetActive(false);

        this.anim = this.gameObject.GetComponentInChildren<Animator>();

        // The trigger collider gives the button message a surface to receive clicks.
        BoxCollider boxCollider =  doorObj.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
        boxCollider.size = new Vector3(100,100,0);
        buttonMessage=doorObj.AddComponent<UIButtonMessage>();
	}
    public void knockkonck(){
        Debug.Log("knockkonck");

        if (opened) {
            MapControl.instance.SelLevel(doornum);
        }
    }
    /// <summary>
    /// Turns on the first starnum stars; more than three throws, and stars already shown are never
    /// switched off here.
    /// </summary>
    public void SetStar(int starnum)
    {
        for (int i = 0; i < starnum; i++ )
        {
            star[i].SetActive(true);
        }
    }


    public void Opened() {

        opened = true;
        doorfront.SetActive(false);
        current.SetActive(false);
    }

    public void OpenCurrent() {
        opened = true;
        doorfront.SetActive(false);
        current.SetActive(true);
    }

	void Start () {
        // This runs in Start because buttonMessage only exists once Awake has added it.
        buttonMessage.target = gameObject;
        buttonMessage.functionName = "knockkonck";
	}
	void Update () {
		
	}

    public void SetFriendImage(int index, string fbId)
    {
        // A negative index is not rejected here, but the empty catch swallows the resulting
        // exception, like any other error in this block.
        if (index <= 2){

            try
            {
                friend[index].SetActive(true);
                // Animations are always gathered from friend[0]'s children, inactive ones
                // included, whatever the index.
                UIPlayAnimation[] uiPAnims = friend[0].GetComponentsInChildren<UIPlayAnimation>(true);
                StartCoroutine(LoadProfilePicture(index, fbId));
                foreach (UIPlayAnimation uiPAnim in uiPAnims)
                {
                    uiPAnim.ifDisabledOnPlay = AnimationOrTween.EnableCondition.DoNothing;
                    // For example, index 1 enables every clip whose name contains "2".
                    if (uiPAnim.clipName.Contains((index + 1).ToString()))
                    {
                        uiPAnim.enabled = true;
                    }
                }

            }
            catch { }
        }
    }

    /// <summary>
    /// Compares length first, then each byte in order.
    /// </summary>
    private bool Equivalent(byte[] bytes1, byte[] bytes2)
    {
        if (bytes1.Length != bytes2.Length)
            return false;
        for (int i = 0; i < bytes1.Length; i++)
        {
            if (!bytes1[i].Equals(bytes2[i]))
                return false;
        }
        return true;
    }

    IEnumerator LoadProfilePicture(int index, string fbId)
    {
        UITexture uiTexture = friend[index].GetComponentInChildren<UITexture>();

        // The "top_friend" texture is kept because it is the shared placeholder; any other earlier
        // download is destroyed to free it.
        if (uiTexture.mainTexture != null)
        {
            if (uiTexture.mainTexture.name != "top_friend")
                Destroy(uiTexture.mainTexture);
            uiTexture.mainTexture = null;
        }
        WWW www = null;

        FBInterface.GetUserProfile(fbId, delegate(FBFriend inFriend)
        {
            if (inFriend != null)
            {
                www = new WWW(inFriend.picture.data.url);
            }
            else
            {
                www = new WWW(string.Empty);
            }
        });
        // The profile callback assigns www, and the coroutine checks again each frame until it
        // does; if the callback never runs, it waits forever.
        while (www == null)
        {
            yield return null;
        }
        yield return www;
        if (www.error == null)
        {
            Texture2D texture = new Texture2D(64, 64, TextureFormat.RGB24, false);
            Texture2D textureQuestion = new Texture2D(64, 64, TextureFormat.RGB24, false);

            // Loading an empty array builds the reference image that a download with no usable
            // picture matches.
            textureQuestion.LoadImage(new byte[] { });
            texture.LoadImage(www.bytes);
            // Convert it into a Byte array
            byte[] textureByte = texture.EncodeToPNG();
            byte[] textureQuestionByte = textureQuestion.EncodeToPNG();

            // Through test, if the picture have no profile picture, the unity will have error: 
            // 1. return a 100X66 question mark
            // 2. return same data as textureQuestionByte

            if (Equivalent(textureQuestionByte, textureByte))
            {
                string filePath = Data.StreamAssetsPath("facebookDefault");
                Destroy(texture);
                texture = Resources.Load<Texture2D>(filePath);

            }
            // The comparison texture is destroyed here; the downloaded texture, or the loaded
            // default, becomes the shown texture.
            Destroy(textureQuestion);
            uiTexture.mainTexture = texture;
        }
        else
        {
            // This clears the texture on friend[index] itself, not on the child UITexture found at
            // the start.
            friend[index].GetComponent<UITexture>().mainTexture = null;

        }

    }


}
