/*
 * Lets the player rename themselves and pick an avatar, storing both under their UserInfo record
 * in Firebase Realtime Database and then in UserData. The panel holds no widgets: it raises
 * UnityAction events that a view subscribes to, and gets input back through OnEndEditName,
 * ClickConfirmChangeName and SelectAvatar. A rename goes through WillEditUserInfo, a length check,
 * a uniqueness query, the write and the local update, and each outcome is reported as a translated
 * message through DidChangeName. currentName is the shared pending name, reset from UserData
 * whenever the panel is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Database;
using Firebase;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Firebase.Analytics;
using I2.Loc;

public class EditUserInfoPanelUI : BasePanelUI
{
    const string TermNameTaken = "nameTaken";
    const string TermError = "error";
    const string TermChangedName = "changeNameSuccessfully";
    const string TermNameIsShourt = "nameIsShort";

    public UnityAction<string> OnSetCurrentName;

    public string currentName;

    public DatabaseReference _databaseReference;
    public UnityAction WillEditUserInfo;
    public UnityAction<string> DidChangeName;
    public UnityAction<bool> OnSetActiveConfirmBtn;
    public UnityAction OnSetAvatarSelectBtn;
    public UnityAction<string, string> DidEditAvatar;

    /// <summary>
    /// The avatar grid is built here, before base.Init, so a subscriber must already be attached.
    /// With none attached, only an error is logged.
    /// </summary>
    public override void Init()
    {
        _databaseReference = FirebaseDatabase.DefaultInstance.RootReference;
        SetAvatarSelectButton();
        base.Init();
    }

    public void SetAvatarSelectButton()
    {
        if (OnSetAvatarSelectBtn != null)
        {
            OnSetAvatarSelectBtn.Invoke();
        }
        else
        {
            Debug.LogError("UnityAction is null!!");
        }
    }

    public void SelectAvatar(AvatarSelectInfoView info)
    {
        if (WillEditUserInfo != null) WillEditUserInfo.Invoke();
        StartCoroutine(ChangeAvatarCoroutine(info.AvatarID));
    }

    /// <summary>
    /// Each time the panel is enabled, any unsaved edit is discarded: the field, the pending name
    /// and the confirm button all go back to the stored name.
    /// </summary>
    private void OnEnable()
    {
        UpdateCurrentName(UserData.Instance.UserName);
        currentName = UserData.Instance.UserName;
        CheckActiveButtonConfirm();
    }

    void UpdateCurrentName(string userName)
    {
        if (OnSetCurrentName !=null)
        {
            OnSetCurrentName.Invoke(userName);
        }
    }

    public void ClickClosePanel()
    {
        SetPanelActive(false);
    }

    public void ClickConfirmChangeName()
    {
        ChangeName(currentName);
    }

    void ChangeName(string currentName)
    {
        StartCoroutine(ChangeNameCoroutine(currentName));
    }

    /// <summary>
    /// Trimming makes " Sam " equal to a stored "Sam", which keeps the confirm button disabled.
    /// </summary>
    public void OnEndEditName(string name)
    {
        currentName = name.Trim();
        UpdateCurrentName(currentName);
        CheckActiveButtonConfirm();
    }

    /// <summary>
    /// The button is enabled only for a non-empty name that differs from the stored one. With "Sam"
    /// stored, a pending "Sam" or "" disables it and "Sami" enables it.
    /// </summary>
    void CheckActiveButtonConfirm()
    {
        if(OnSetActiveConfirmBtn != null)
        {
            OnSetActiveConfirmBtn.Invoke(!string.IsNullOrEmpty(currentName) && currentName != UserData.Instance.UserName);
        }
    }

    IEnumerator ChangeNameCoroutine(string userName)
    {
        if(WillEditUserInfo !=null)
        {
            WillEditUserInfo.Invoke();
        }

        // A failed check has already reported through DidChangeName, which also ends what
        // WillEditUserInfo began, so the coroutine can just stop.
        if (IncorrectName(userName))
        {
            yield break;
        }

        Footpath.Gameplay.ConnectionFail.Instance.SetInvokeConnection(this);
        // Any UserInfo child whose userName equals the requested name makes the snapshot value
        // non-null, and that counts as taken.
        var task = _databaseReference.Child("UserInfo").OrderByChild("userName").EqualTo(userName).GetValueAsync();
        while (!task.IsCompleted) yield return null;

        if(task.IsFaulted)
        {
            if (DidChangeName != null) DidChangeName.Invoke(LocalizationManager.GetTranslation(TermError));
            yield break;
        }

        Footpath.Gameplay.ConnectionFail.Instance.CancelInvokeConnection();

        var snapshot = task.Result;
        if (snapshot.Value != null)
        {
            if (DidChangeName != null) DidChangeName.Invoke(LocalizationManager.GetTranslation(TermNameTaken));
            yield break;
        }

        Dictionary<string, System.Object> childUpdate = new Dictionary<string, System.Object>();
        // The multi-path update is keyed by the current user's ID, so only the userName field of
        // that record is written.
        string pathUserName = $"/UserInfo/{NorriLix.Cloud.UserId}/userName"; //path at child userInfo
        childUpdate[pathUserName] = userName;

        // The local name and success message are applied only once the write has landed.
        var updateTask = _databaseReference.UpdateChildrenAsync(childUpdate);
        while (!updateTask.IsCompleted) yield return null;

        if (updateTask.IsFaulted)
        {
            Debug.LogError("Saving the name failed");
            if (DidChangeName != null) DidChangeName.Invoke(LocalizationManager.GetTranslation(TermError));
            yield break;
        }

        UserData.Instance.UpdateName(userName);

        if (DidChangeName != null) DidChangeName.Invoke(LocalizationManager.GetTranslation(TermChangedName));
        SetPanelActive(false);

        yield return null;
    }

    IEnumerator ChangeAvatarCoroutine(string idAvatar)
    {
        // Captured before the write so DidEditAvatar can give the view both the previous ID and
        // the new one.
        string idAvatarOld = UserData.Instance.IDProfilePicture;
        Dictionary<string, System.Object> childUpdate = new Dictionary<string, System.Object>();
        string path = $"/UserInfo/{NorriLix.Cloud.UserId}/profileImg";
        childUpdate[path] = idAvatar;
        var task = _databaseReference.UpdateChildrenAsync(childUpdate);
        while (!task.IsCompleted) yield return null;

        if (task.IsFaulted)
        {
            Debug.LogError("Saving the avatar failed");
            // Avatar failures reuse DidChangeName so they go through the same alert and
            // loading-close path.
            if (DidChangeName != null) DidChangeName.Invoke(LocalizationManager.GetTranslation(TermError));
            yield break;
        }

        UserData.Instance.UpdateProfileSprite(idAvatar);

        if(DidEditAvatar != null) DidEditAvatar.Invoke(idAvatarOld, idAvatar);

        yield return null;
    }

    /// <summary>
    /// Returns true and reports the short-name message for names under two characters: "A" fails
    /// and "Al" passes. No upper limit or character check is made here.
    /// </summary>
    bool IncorrectName(string userName)
    {
        if (userName.Length < 2)
        {
            if (DidChangeName != null) DidChangeName.Invoke(LocalizationManager.GetTranslation(TermNameIsShourt));
            return true;
        }

        return false;
    }
}
