/*
 * Shows the signed-in state in a UI panel: each Set method tints the frame and writes the name
 * label, guest names get the prefix "GUEST-" and the not-logged state shows fixed text. Only
 * SetAsGoogle fetches an avatar, downloading img_url in a coroutine and turning the texture into a
 * sprite with its pivot at the bottom-left corner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserLoggedVisual : MonoBehaviour
{
    public Image frame;
    public Text userName;
    public Image userImage;
    public Sprite GuestImage;

    public void SetAsFacebook(String username, String img_url)
    {
        frame.color = new Color(0f, 0.6039216f, 1f, 0f);
        userName.text = username;
    }


    public void SetAsGoogle(String username, String img_url)
    {
        Debug.Log("DOWNLOAD IMAGE ... set as google");
        frame.color = new Color(1f, 0f, 0f, 0f);
        userName.text = username;


        Debug.Log("DOWNLOAD IMAGE ... coroutine");
        StartCoroutine(DownloadImage(img_url));
    }

    /// <summary>
    /// Resumes once the WWW request completes and uses the whole texture, so a 96x96 image gives
    /// Rect(0, 0, 96, 96).
    /// </summary>
    IEnumerator DownloadImage(String url)
    {
        Debug.Log("DOWNLOAD IMAGE ...");
        WWW www = new WWW(url);
        Debug.Log("DOWNLOAD IMAGE ... yield");
        yield return www;
        Debug.Log("DOWNLOAD IMAGE ...sprite");
        userImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
        Debug.Log("DOWNLOAD IMAGE ...end method");
    }

    public void SetAsGuest(String username)
    {
        this.frame.color = new Color(0.6313726f, 0.59607846f, 0.6901961f, 0f);
        userName.text = "GUEST-" + username;
    }

    public void SetNotLogged()
    {
        this.frame.color = new Color(0.3882353f, 0.3882353f, 0.3882353f, 0f);
        userName.text = "Not Logged";
    }


    private void SetData(String username, Texture2D image)
    {
    }
}
