/*
 * Regenerates character stamina against server time. Init fetches a timestamp from a web service
 * and stores its offset from the local clock. Only then does it start a check every
 * _secCheckRecoverStamina seconds. Each check adds one point per full recoverTime since the
 * character's timestamp, up to its maximum. Spending a point resets the timestamp to now. Both
 * paths save the profile and refresh the main menu's stamina display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Footpath;

public class StaminaCharacter : MonoBehaviour
{
    [SerializeField] int _secCheckRecoverStamina = 5;

    void Start()
    {

    }

    public void Init()
    {
        StartCoroutine(SetTimeDifferenceFromServer());
    }

    IEnumerator SetTimeDifferenceFromServer()
    {
        using UnityWebRequest www = UnityWebRequest.Get("https://timeservice.example/timestamp");
        yield return www.Send();
        var json = JObject.Parse(www.downloadHandler.text);
        int now = (int)json["timestamp"];

        Footpath.Utils.SetTimeDifference(now);
        InvokeRepeating("CheckRecoverCharacters", 0, _secCheckRecoverStamina);
    }

    public void CheckRecoverCharacters()
    {
        bool isNeedToSave = false ;

        foreach (NorriLix.CharacterData cd in UserData.Instance.CharacterProfile.characters)
        {
            var dataChar = GameManager.Instance.CharacterDataDictByID[cd.id];
            // Moving the timestamp forward by recoverTime, instead of setting it to now, keeps the
            // leftover time. With recoverTime 300 and 750 seconds elapsed, two points are added
            // and the timestamp moves 600, leaving 150 toward the next point; exactly 300 elapsed
            // does not yet count.
            while (cd.currentStamina < dataChar.maxStamina
                && Footpath.Utils.DateTimeToUnixTimestampToTimeServer(System.DateTime.Now) - cd.timestamp > dataChar.recoverTime)
            {
                cd.currentStamina++;
                cd.timestamp += dataChar.recoverTime;
                Debug.Log(string.Format("{0} : Recover stamina", cd.id));
                isNeedToSave = true;
            }
        }

        // Saves and refreshes only when at least one character gained stamina.
        if (isNeedToSave)
        {
            UserData.Instance.SaveProfile();
            MainUIManager.Instance.mainMenu.UpdateStaminaByCurrentCharacter();
        }
    }

    public void DecreaseStamina(string idCharacter)
    {
        // At zero stamina nothing changes, not even the timestamp.
        if(UserData.Instance.CharacterDictByID[idCharacter].currentStamina > 0)
        {
            // The timestamp is reset on every spend, so recovery time already built up toward the
            // next point is dropped.
            UserData.Instance.CharacterDictByID[idCharacter].timestamp  = (int)Footpath.Utils.DateTimeToUnixTimestampToTimeServer(System.DateTime.Now);
            UserData.Instance.CharacterDictByID[idCharacter].currentStamina--;
            UserData.Instance.SaveProfile();
            MainUIManager.Instance.mainMenu.UpdateStaminaByCurrentCharacter();
            Debug.Log("Decrease stamina : " + idCharacter);
        }
    }
}
