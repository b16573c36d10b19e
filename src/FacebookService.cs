/*
 * Turns a Facebook user id into a profile picture sprite. The Graph API callback writes the
 * picture URL into a local that the async method polls every 50 ms; string.Empty means still
 * pending and null means the request failed or was cancelled. The texture is then downloaded with
 * UnityWebRequest, polled the same way, stored in a static dictionary and wrapped in a fresh
 * Sprite.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public static class FacebookService
{
    private static Dictionary<string, Texture2D> profilePictures = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Returns a 320x320 sprite for the user and caches the downloaded texture per userId, so only
    /// the first call for an id touches the network. A failed picture request gives null. The
    /// callback parameter is never invoked.
    /// </summary>
    public static async Task<Sprite> GetSpriteProfilePicture(string userId, UnityAction<Sprite> callback = null)
    {
        if (profilePictures.ContainsKey(userId))
        {
            return GetProfilePicture(userId);
        }

        string imageUrl = string.Empty;
        // redirect=false asks the Graph API for JSON holding the picture URL rather than the image
        // bytes.
        Facebook.Unity.FB.API( $"{userId}/picture?height=320&width=320&redirect=false", Facebook.Unity.HttpMethod.GET, delegate(Facebook.Unity.IGraphResult result)
        {
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) 
            {
                Debug.LogError(result.Error);
                imageUrl = null;
                return;
            }

            imageUrl = GetPictureUrl(result.RawResult);
        }); 

        while (imageUrl == string.Empty)
        {
            await Task.Delay(50);
        }
        if (imageUrl == null)
        {
            return null;
        }
        
        using UnityWebRequest www = UnityWebRequestTexture.GetTexture(imageUrl);
        var send = www.SendWebRequest();

        while (!send.isDone)
        {
            await Task.Delay(50);
        }
        // Nothing in this class removes entries, so every downloaded texture stays cached for the
        // process lifetime.
        profilePictures[userId] = DownloadHandlerTexture.GetContent(www);

        return GetProfilePicture(userId);
    }

    private static Sprite GetProfilePicture(string userId)
    {
        // The rect matches the 320x320 size requested, with a centred pivot and 1 pixel per unit.
        Rect rect = new Rect(0, 0, 320, 320);
        return Sprite.Create(profilePictures[userId], rect, Vector2.one * 0.5f, 1f);
    }
    
    private static string GetPictureUrl(string response)
    {
        // Expects JSON shaped as {"data": {"url": ...}}.
        Dictionary<string, object> data = Facebook.MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
        Dictionary<string, object> pictureData = data["data"] as Dictionary<string, object>;
        return (string)pictureData["url"];
    }
}
