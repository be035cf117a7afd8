/*
 * Shows a profile picture on a selectable button with a tick mark. Assigning heartHandle sets
 * fbId. Each fbId assignment frees the current icon texture and starts a coroutine that downloads
 * the picture, either from inviteURL or from the fetched user profile. Clicks flip the selected
 * state and report it to every callback added through AddSelectedCallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class HeartHandleButton : MonoBehaviour {

    [SerializeField]
    private GameObject goTick;
    [SerializeField]
    private UITexture textureIcon;

    private Plugins.FBConnect.FBHeartHandle _heartHandle;
    public Plugins.FBConnect.FBHeartHandle heartHandle {
        get {
            return _heartHandle;
        }
        set {
            _heartHandle = value;
            // The value goes through the fbId property rather than the field, which is what starts
            // the picture load for the new handle.
            fbId = heartHandle.fbId;
        }
    }

    private string _fbId = string.Empty;
    private IEnumerator loading;
    public string fbId {
        get {
            return _fbId;
        }
        set {
            _fbId = value;
            
            
            // The previous icon texture is destroyed before the new load begins, so it is not held
            // while the download runs.
            if(textureIcon.mainTexture != null)
            {
                Destroy(textureIcon.mainTexture);
                textureIcon.mainTexture = null;
            }
            
            // Each assignment starts its own load and stops the one still running, so a late
            // older picture cannot replace the newer one.
            if (loading != null)
                StopCoroutine(loading);
            loading = LoadProfilePicture(fbId);
            StartCoroutine(loading);
        }
    }




    public string inviteURL;
    private bool _selected;
    public bool selected {
        get {
            return _selected;
        }
        set {
            _selected = value;
            goTick.gameObject.SetActive(selected);
        }
    }

	void Start () {
        selected = false;
    }

    void OnDestroy()
    {
        // Any exception while releasing the texture during teardown is swallowed.
        try
        {
            if (textureIcon.mainTexture != null)
            {
                Destroy(textureIcon.mainTexture);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// This starts as an empty lambda, so ButtonClick can invoke it without a null check before any
    /// callback is added.
    /// </summary>
    private System.Action<bool> onClickCallback = isSelected => { };

    /// <summary>
    /// Flipping selected through the property also shows or hides the tick, and then the new state
    /// is reported.
    /// </summary>
    private void ButtonClick(GameObject goButton) {
        selected = !selected;
        onClickCallback(selected);
    }

    private IEnumerator LoadProfilePicture(string fbId)
    {
        
        // The icon is sized to 90% of the button's widget, floored, and placed one depth below it;
        // a 75 by 64 widget gives a 67 by 57 icon.
        UIWidget widget = GetComponent<UIWidget>();
        textureIcon.depth = widget.depth - 1;
        textureIcon.width = Mathf.FloorToInt(widget.width * 0.9f);
        textureIcon.height = Mathf.FloorToInt(widget.height * 0.9f);
        
        WWW www = null;
        // With no inviteURL the picture address comes from the user profile; if that profile comes
        // back null, an empty request fails and no picture is shown.
        if (String.IsNullOrEmpty(inviteURL))
        {
            Plugins.FBConnect.FBInterface.GetUserProfile(fbId, delegate(Plugins.FBConnect.FBFriend inFriend)
            {
            	if (inFriend != null) 
                	www = new WWW(inFriend.picture.data.url);
                else
                	www = new WWW(string.Empty);
            });
        }
        else
        {
            www = new WWW(inviteURL);
        }
        // GetUserProfile may call back later, so the coroutine waits frame by frame until the
        // request object exists before it yields on the download.
        while (www == null)
        {
            yield return null;
        }
        yield return www;

        if (www.error == null)
        {
            
            // A texture loaded from empty bytes is the reference for undecodable data. When the
            // downloaded picture re-encodes to the same PNG bytes, it held no usable image, and
            // the default picture from Resources is used instead.
            Texture2D texture = new Texture2D(64, 64, TextureFormat.RGB24, false);
            Texture2D textureQuestion = new Texture2D(64, 64, TextureFormat.RGB24, false);
            textureQuestion.LoadImage(new byte[]{});
            
            texture.LoadImage(www.bytes);
            
            byte[] textureByte = texture.EncodeToPNG();
            byte[] textureQuestionByte = textureQuestion.EncodeToPNG();            
            if(Equivalent(textureQuestionByte, textureByte))
            {
                string filePath = Data.StreamAssetsPath("facebookDefault");
                Destroy(texture);
                texture = Resources.Load(filePath, typeof(Texture2D)) as Texture2D;    
            }
            Destroy(textureQuestion);
            if(textureIcon!=null)
                textureIcon.mainTexture = texture;
        }
        else
        {
            textureIcon.mainTexture = null;     
        }
        System.GC.Collect();
    }


    /// <summary>
    /// The arrays are compared byte by byte; arrays of different length are never equal, while two
    /// empty arrays are.
    /// </summary>
    private bool Equivalent(byte[] bytes1, byte[] bytes2)
    {
        if(bytes1.Length != bytes2.Length)
            return false;
        for (int i =0;i<bytes1.Length;++i)
        {
            if (!bytes1[i].Equals(bytes2[i]))
                return false;
        }
        return true;
    }


    /// <summary>
    /// Callbacks are chained with +=, so adding the same one twice makes it run twice per click.
    /// </summary>
    public void AddSelectedCallback(System.Action<bool> callback) {
        onClickCallback += callback;
    }
  
      	
}
