/*
 * Lets the player pick a display name. The input's end-edit event trims and stores the text, then
 * enables the confirm button only for non-empty text. Confirming starts a coroutine that checks
 * the length, asks the database for any user entry with the same name, and writes the name under
 * the current user's entry. It then updates local user data and hides the panel. Every outcome
 * goes out through DidChooseName as a localized error text, or as an empty string on success. Init
 * must run before confirming, since it sets the database reference the coroutine uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Database;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using NorriLix;

public class ChooseName : BasePanelUI
{
    const string TermNameTaken = "nameTaken";
    const string TermError = "error";
    const string TermNameIsShourt = "nameIsShort";

    public string currentName;

    public UnityAction<string> OnSetCurrentName;
    public UnityAction WillChooseName;
    public UnityAction<bool> OnSetActiveConfirmBtn;
    public UnityAction<string> DidChooseName;

    public DatabaseReference _databaseReference;

    public override void Init()
    {
        _databaseReference = FirebaseDatabase.DefaultInstance.RootReference;
        base.Init();
    }
    void UpdateCurrentName(string userName)
    {
        OnSetCurrentName?.Invoke(userName);
    }

    public void ClickConfirmChooseName()
    {
        UpdateChooseName(currentName);
    }

    void UpdateChooseName(string currentName)
    {
        StartCoroutine(ChooseNameCoroutine(currentName));
    }

    public void OnEndEditName(string name)
    {
        // Trimming here means the stored name, the button state and the later length check all see
        // the same text; a name of only spaces becomes empty and disables confirm.
        currentName = name.Trim();
        UpdateCurrentName(currentName);
        CheckActiveButtonConfirm();
    }

    void CheckActiveButtonConfirm()
    {
        OnSetActiveConfirmBtn?.Invoke(!string.IsNullOrEmpty(currentName));
    }

    IEnumerator ChooseNameCoroutine(string userName)
    {
        WillChooseName?.Invoke();

        // Check name
        if (IncorrectName(userName))
            yield break;

        // Check server
        var task = _databaseReference.Child("UserInfo")
            .OrderByChild("userName").EqualTo(userName).GetValueAsync();

        // Polls once per frame until the query ends; the faulted check inside only logs, and the
        // error is reported after the loop.
        while (!task.IsCompleted)
        {
            if (task.IsFaulted)
                Debug.Log("task faulted");
            yield return null;
        }

        if (task.IsFaulted)
        {
            DidChooseName?.Invoke(I2.Loc.LocalizationManager.GetTranslation(TermError));
            yield break;
        }

        if (task.IsCompleted)
        {

            DataSnapshot snapshot = task.Result;
            // A non-null value means some UserInfo entry already has exactly this userName, so the
            // choice is rejected before anything is written.
            if (snapshot.Value != null)
            {
                DidChooseName?.Invoke(I2.Loc.LocalizationManager.GetTranslation(TermNameTaken));
                yield break;
            }
        }

        // Change name
        Dictionary<string, System.Object> childUpdate = new Dictionary<string, System.Object>();
        // The update key is a full path, so only this user's userName field is written and the
        // entry's other fields stay as they are.
        string pathUserName = string.Format("/UserInfo/{0}/userName", Cloud.UserId);
        childUpdate[pathUserName] = userName;
        // The local name and panel update only once the write has landed. Two players checking at
        // once can both get the same name.
        var updateTask = _databaseReference.UpdateChildrenAsync(childUpdate);
        while (!updateTask.IsCompleted)
            yield return null;

        if (updateTask.IsFaulted)
        {
            Debug.LogError("Saving the name failed");
            DidChooseName?.Invoke(I2.Loc.LocalizationManager.GetTranslation(TermError));
            yield break;
        }

        UserData.Instance.UpdateName(userName);
        // An empty string is the success signal for DidChooseName listeners; the panel is hidden
        // one frame-end later.
        DidChooseName?.Invoke(string.Empty);
        yield return new WaitForEndOfFrame();
        SetPanelActive(false);
        yield return null;
    }

    bool IncorrectName(string userName)
    {
        // Length is counted after trimming, so "a" or " a " is rejected while "ab" passes; the
        // check reports its own error before returning.
        if(userName.Length < 2)
        {
            DidChooseName?.Invoke(I2.Loc.LocalizationManager.GetTranslation(TermNameIsShourt));
            return true;
        }

        return false;
    }
}
