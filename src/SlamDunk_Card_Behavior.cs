/*
 * Drives one dunk card on the dunk selection screen. It shows the dunk's art, texts and price,
 * lets the player buy the dunk or put it into the first free selected-dunk slot, and expands or
 * collapses the card to show the description. configure must run first, since every other method
 * reads the dunk definition it stores. refresh re-reads purchase and slot state from
 * PersistenceManager after each change.
 */
using System;
using System.Collections;
using Framework.Audio;
using Framework.GUI;
using Framework.Utils;
using RalreVio;
using UnityEngine;

public class SlamDunk_Card_Behavior : MonoBehaviour
{
    DunkDef _dunkDef;
    public enum DunkState
    {
        OnSale,
        Sold
    }
    
    [SerializeField]
    UILabel _Price;
    [SerializeField]
    UILabel _lblValue;
    [SerializeField]
    UILabel _DunkTitle;
    [SerializeField]
    UILabel _DunkDescript;
    [SerializeField]
    UISprite _Thumbail;
    [SerializeField]
    UISprite _StarDifficult;
    [SerializeField]
    UISprite _iconBtn;
    [SerializeField]
    UISpriteAnimation _DunkPrefix;
    [SerializeField]
    UIButton _btnSelect;
    Screen_SelectDunk _screenSelectDunk;
    
    /// <summary>
    /// Looks up the definition by the item index as a string and wires the select button and the
    /// card's own press handler without duplicates. It grants dunks priced 0 automatically and
    /// starts the card collapsed.
    /// </summary>
    public void configure(int itemIdx, Screen_SelectDunk screen)
    {
        _screenSelectDunk = screen;
        _dunkDef = RalreVio.DunkData.Instance.GetDunkDef(itemIdx.ToString());

        ControlInput control = _btnSelect.GetComponent<ControlInput>();
        if (control != null)
        {
            control.OnPressEvent -= _OnSelectPressed;
            control.OnPressEvent += _OnSelectPressed;
        }

        control = gameObject.GetComponent<ControlInput>();
        if (control != null)
        {
            control.OnPressEvent -= _ActiveTab;
            control.OnPressEvent += _ActiveTab;
        }

        if (_dunkDef.Price == 0)
            RalreVio.PersistenceManager.Instance.buyDunk(_dunkDef);

        StartCoroutine(_ActiveAnim(false));
        refresh();

    }

    public void refresh()
    {
        // Art and text keys come from the numeric id. For example, Id "5" gives the thumbnail
        // "Compo06", the keys "_DUNK_NAME_05" and "_DUNK_DESCRIP_05", and the animation prefix
        // "Dunk06".
        int dunkIndex = int.Parse(_dunkDef.Id);
        _Thumbail.spriteName = "Compo" + (dunkIndex + 1).ToString("00") ;
        _StarDifficult.spriteName = "Icn_Star_Mini" + (_dunkDef.StarDifficulty);
        _DunkTitle.text = Localization.Get("_DUNK_NAME_" + (dunkIndex).ToString("00"));
        _DunkDescript.text = Localization.Get("_DUNK_DESCRIP_" + (dunkIndex).ToString("00"));
        _DunkPrefix.namePrefix = "Dunk" + (dunkIndex + 1).ToString("00");
        // Sent after the prefix changes, so the animation object's ConfigAnim handler sees the new
        // name.
        _DunkPrefix.gameObject.SendMessage("ConfigAnim");
        _Price.text = _dunkDef.Price.ToString();

        bool boughtDunk = PersistenceManager.Instance.isDunkBought(_dunkDef.Id);
        _iconBtn.spriteName = boughtDunk ? "Icn_Accept" : "Icn_Unlocked";
        _Price.transform.parent.gameObject.SetActive(!boughtDunk);

        // The slot index is shown 1-based, so slot 2 shows "3". A negative index hides the label,
        // and the select button is shown exactly when the label is hidden, so a dunk already in a
        // slot offers no select button.
        int nSlot = PersistenceManager.Instance.getDunkSlotIdx(_dunkDef);
        _lblValue.text = string.Empty + (nSlot + 1);
        _lblValue.gameObject.SetActive(nSlot >= 0);
        _btnSelect.gameObject.SetActive(!_lblValue.gameObject.activeSelf);

    }

    /// <summary>
    /// Toggles by the card sprite's current height: below 200 it expands, above 200 it collapses,
    /// and at exactly 200 nothing happens.
    /// </summary>
    void _ActiveTab(GameObject go, bool isDown)
    {
        UISprite boxContent = gameObject.GetComponent<UISprite>();

        if(boxContent.height < 200)
        {
            StartCoroutine(_ActiveAnim(true));
        }
        else if (boxContent.height > 200)
        {
            StartCoroutine(_ActiveAnim(false));
        }
    }

    /// <summary>
    /// A bought dunk goes into the first empty entry of SelectedDunks, along with a tutorial hint
    /// that TutorialManager shows at most once per message. If no entry is empty, only the sound
    /// plays. An unbought dunk opens a Yes/Cancel purchase dialog that OnDialogClose handles.
    /// </summary>
    void _OnSelectPressed( GameObject go, bool isDown )
    {
        // Check input locked
        if (_screenSelectDunk && _screenSelectDunk.IsInputLocked()) return;

        SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX);
        bool boughtDunk = PersistenceManager.Instance.isDunkBought(_dunkDef.Id);

        if (boughtDunk)
        {
            for (int i = 0; i < PersistenceManager.Instance.SelectedDunks.Count; i++)
            {
                if (string.IsNullOrEmpty(PersistenceManager.Instance.SelectedDunks[i]))
                {
                    PersistenceManager.Instance.selectDunk(i, _dunkDef);

                    TutorialManager.Instance.ShowTutorialPopup("_TUTORIAL_DUNK_UNSELECT_TITLE", "_TUTORIAL_DUNK_UNSELECT", GameManager.eGameType._SlamDunks);

                    refresh();
                    break;
                }
            }
        }
        else
        {
            Screen_DialogBehaviour.StartDialog(string.Empty,
                                               "_BUY_DUNK_CONFIRMAION",
                                               new Screen_DialogBehaviour.OnCloseDelegate(OnDialogClose),
                                               Screen_DialogBehaviour.eDialogFlags.ShowYes | Screen_DialogBehaviour.eDialogFlags.ShowCancel | Screen_DialogBehaviour.eDialogFlags.IsPopUp,
                                               730,
                                               516);
        }
    }

    /// <summary>
    /// Only YES buys the dunk; any other result leaves the card unchanged.
    /// </summary>
    void OnDialogClose(Screen_DialogBehaviour.eDialogResult result)
    {
        if (result == Screen_DialogBehaviour.eDialogResult.YES)
        {
            PersistenceManager.Instance.buyDunk(_dunkDef);
            refresh();

        }
    }


    /// <summary>
    /// Expanding grows the height first and fades the description in half a second later.
    /// Collapsing fades the description out first and shrinks the card after the same delay, so the
    /// fade and the height change never start in the same frame.
    /// </summary>
    IEnumerator _ActiveAnim(bool Action)
    {

        if (Action == true)
        {
            TweenHeight Open = gameObject.GetComponent<TweenHeight>();
            Open.PlayForward();

            UISprite boxContent = gameObject.GetComponent<UISprite>();


            yield return new WaitForSeconds(.5f);
            TweenAlpha alpha = _DunkDescript.transform.parent.gameObject.GetComponent<TweenAlpha>();
            alpha.PlayForward();

        }
        else if( Action == false )
        {
            TweenAlpha alpha = _DunkDescript.transform.parent.gameObject.GetComponent<TweenAlpha>();
            alpha.PlayReverse();

            yield return new WaitForSeconds(.5f);
            TweenHeight Open = gameObject.GetComponent<TweenHeight>();
            Open.PlayReverse();
        }
        
    }


}
