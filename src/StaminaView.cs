/*
 * Draws the selected character's stamina as a row of images, colouring the filled ones with the
 * active colour. On each enable it maps the current character id to its config entry, then to the
 * player's owned unit. It makes sure at least maxStamina images exist, shows exactly that many,
 * and colours the first currentStamina of them. For example, max 5 and current 3 gives images 0–2
 * active, 3–4 inactive, and any extra pooled images hidden.
 */
using System.Collections.Generic;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;

public class StaminaView : MonoBehaviour
{
    [SerializeField] Image _staminaCloneTemp;
    [SerializeField] RectTransform _gridStamina;
    
    [SerializeField] Color _colorStaminaActive;
    [SerializeField] Color _colorStaminaInactive;
    /// <summary>
    /// Images assigned in the inspector are reused before any clones are made.
    /// </summary>
    [SerializeField] List<Image> _staminaImgsList = new List<Image>();
    /// <summary>
    /// This list holds only the visible images, so colouring never touches hidden ones.
    /// </summary>
    List<Image> _staminaImgUsingList = new List<Image>();
    
    void OnEnable()
    {
        UpdateStaminaCharacter();
    }

    public void UpdateStaminaCharacter()
    {
        var indexCharacter = GameManager.Instance.CharacterConfig.characters.IndexOf(
            GameManager.Instance.CharacterDataDictByID[UserData.Instance.PlayerProfile.characterIDCurrent]);
        UpdateStaminaCharacter(indexCharacter);
    }
    
    void UpdateStaminaCharacter(int indexCharacter)
    {
        var characterConfig = GameManager.Instance.CharacterConfig.characters[indexCharacter];
        
        // If the player has no unit for this character, the images are left as they were.
        if (UserData.Instance.CharacterDictByID.ContainsKey(characterConfig.id))
        {
            var characterUnit = UserData.Instance.CharacterDictByID[characterConfig.id];
            SetStaminaImages(characterConfig.maxStamina);
            SetActiveStaminaImages(characterUnit.currentStamina);
        }
    }

    void SetActiveStaminaImages(int currentStamina)
    {
        for (int i = 0; i < _staminaImgUsingList.Count; i++)
        {
            _staminaImgUsingList[i].color = i < currentStamina ? _colorStaminaActive : _colorStaminaInactive;
        }
    }
    
    void SetStaminaImages(int maxValue)
    {
        // The pool only grows, so switching to a character with lower max stamina hides images
        // instead of destroying them.
        while (_staminaImgsList.Count < maxValue)
        {
            var starImage = Instantiate(_staminaCloneTemp, _gridStamina , false);
            _staminaImgsList.Add(starImage);
        }

        _staminaImgUsingList.Clear();
        for (int i = 0; i < _staminaImgsList.Count; i++)
        {
            var img = _staminaImgsList[i];
            if( i < maxValue)
            {
                img.gameObject.SetActive(true);
                
                _staminaImgUsingList.Add(img);
            }
            else
            {
                img.gameObject.SetActive(false);
            }
        }
    }
}
