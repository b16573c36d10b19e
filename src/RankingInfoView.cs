/*
 * Fills one leaderboard row from a UserInfo: name, score in metres, profile picture, and rank.
 * Ranks 1 to 3 show a sprite from SpriteListManager instead of a number. A user with no positive
 * rank or no positive score gets "-" and no rank image.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingInfoView : MonoBehaviour
{
    [SerializeField]
    protected Text _nameText = null;
    [SerializeField]
    protected Text _scoreText = null;
    [SerializeField]
    protected Text _rankText = null;
    [SerializeField]
    protected Image _profileImg = null;
    [SerializeField]
    protected Image _rankImg = null;

    public virtual void SetData(UserInfo userInfo)
    {
        _nameText.text = userInfo.userName;
        // N0 adds group separators with no decimals, so a score of 12345 shows as "12,345m" under
        // a culture that uses commas.
        _scoreText.text = string.Format("{0:N0}m", userInfo.score);
        _profileImg.sprite = userInfo.spritePic;
        if (userInfo.rank > 0)
        {
            if (userInfo.score > 0)
            {
                // Top-three ranks leave the text empty because the image below carries the rank;
                // rank 4 and above show only the number.
                _rankText.text = userInfo.rank > 3 ? userInfo.rank.ToString() : string.Empty;
                _rankImg.gameObject.SetActive(userInfo.rank <= 3);
                if (userInfo.rank <= 3)
                {
                    _rankImg.sprite = SpriteListManager.Instance.GetSpriteRank(userInfo.rank);
                }
            }
            else
            {
                _rankText.text = "-";
                _rankImg.gameObject.SetActive(false);
            }
        }
        else
        {
            _rankText.text = "-";
            _rankImg.gameObject.SetActive(false);
        }
    }
}
