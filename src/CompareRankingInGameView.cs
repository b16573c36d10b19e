/*
 * Shows the avatar of the next friend ahead and the score still needed to pass them. Each update
 * either refreshes the text for the same friend or runs ChangeUserShow, which slides the old card
 * out and the new one in. While changingUser is set, incoming updates are dropped. Once a null
 * friend arrives, isBestOfFriends latches, and no later update changes the card for the life of
 * the view.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class CompareRankingInGameView : BasePanelUIView<CompareRankingInGame>
{
    [SerializeField] Image avatarImg;
    [SerializeField] Text scoreDiff;
    [SerializeField] Animator animator;

    private UserInfo currentUserInfo;

    bool changingUser;
    private bool isBestOfFriends;
    private bool firstTime = true;
    
    protected override void Awake()
    {
        base.Awake();
        _main.OnUpdateCompareRanking += UpdateCompareRanking;
    }

    /// <summary>
    /// This polls every 20 ms until the named state is entered, then until normalizedTime passes 1,
    /// which is one full play of that state.
    /// </summary>
    private async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
            await Task.Delay(20);
        do
        {
            await Task.Delay(20);
        } while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f);
    }

    private void UpdateCompareRanking(UserInfo userInfo, int score)
    {
        if (changingUser || isBestOfFriends) return;
        if (userInfo == null)
        {
            BestOfFriends();
            return;
        }
        
        if (currentUserInfo != userInfo)
        {
            ChangeUserShow(userInfo, score);
            currentUserInfo = userInfo;
        }
        else
            SetImageAndText(userInfo, score);
    }
    

    private void BestOfFriends()
    {
        isBestOfFriends = true;
        // On the very first update no card has been shown, so there is nothing to animate out.
        if (!firstTime)
        {
            animator.SetBool("active", false);
        }
        
        firstTime = false;
    }

    private void SetImageAndText(UserInfo userInfo, int score)
    {
        avatarImg.sprite = userInfo.spritePic;
        // N0 adds group separators and no decimals; a friend at 300 against a distance of 130
        // shows "170".
        scoreDiff.text = string.Format("{0:N0}", (userInfo.score - score));
    }

    /// <summary>
    /// This is async void, so callers do not wait; the changingUser flag is what keeps two swaps
    /// from overlapping.
    /// </summary>
    private async void ChangeUserShow(UserInfo userInfo, int score)
    {
        changingUser = true;
        if (!firstTime)
        {
            animator.SetBool("active", false);
            await WaitAnimationEnded(animator, "HighScoreOut");
        }
        else
            firstTime = false;

        SetImageAndText(userInfo, score);
        // The flag is cleared before the slide-in animation finishes, so updates can refresh the
        // text while the card is still entering.
        changingUser = false;
        animator.SetBool("active", true);
        await WaitAnimationEnded(animator, "HighScoreIn");
    }
}
