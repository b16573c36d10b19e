/*
 * One character card. SetData fills the name, image and price from a config entry, and SetOwned
 * sets the used tag and the buy overlay. A click selects the character if it is owned and
 * otherwise tries to buy it.
 */
using UnityEngine;
using NorriLix;
using UnityEngine.UI;

public class CharacterSelectInfoView : MonoBehaviour
{
    [SerializeField] Text _nameCharacter;
    [SerializeField] Image _imgCharacter;

    [SerializeField] GameObject _tagObjUsed;
    [SerializeField] GameObject _buyObjUsed;
    [SerializeField] Text _priceText;

    [SerializeField] Button _btnSelect;
    CharacterSelect _main;
    I2.Loc.Localize localize;

    public bool IsUsing { get; private set; }
    public bool IsOwned { get; private set; }
    public string IDCharacter { get; private set; }
    public int Price { get; private set; }

    public void SetData(Character data)
    {
        // The localize component is added and its term set only on the first call, so later
        // SetData calls keep the first name term.
        if (!localize)
        {
            localize = _nameCharacter.gameObject.AddComponent<I2.Loc.Localize>();
            localize.SetTerm(data.keyName);
        }
        // A positive price is shown with digit grouping, e.g. 1500 as 1,500 in cultures that group
        // with commas; zero or less shows a fixed label.
        _priceText.text = data.price > 0 ? string.Format("{0:N0}", data.price) : "ฟรี";
        Price = data.price;
        IDCharacter = data.id;

        _imgCharacter.sprite = SpriteListManager.Instance.GetSpriteCharacter(data.id);
    }

    public void RegisterMainView(CharacterSelect main)
    {
        _main = main;
    }

    public void SetOwned(bool isOwned, bool isUsing)
    {
        IsUsing = isUsing;
        IsOwned = isOwned;

        _tagObjUsed.SetActive(isUsing);
        _buyObjUsed.SetActive(!isOwned);
    }

    public void CheckActiveButtonSelect()
    {
        _btnSelect.interactable = !IsUsing;
    }

    public void ClickButton()
    {
        if (IsOwned)
        {
            _main.SelectCharacter(this);
            SoundManager.Instance.PlaySFX(SFXType.BUTTON);
        }
        else
        {
            _main.BuyCharacter(this);
        }
    }
}
