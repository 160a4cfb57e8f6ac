/*
 * Shows a banner with the dungeon name and floor numbers once generation finishes, and "Room
 * Cleared" when combat ends. Each message fades the background image in, then the text, holds for
 * 1.5 seconds, and fades both out before hiding them.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_DungeonMessage : AppBase
, IReactToRoom
{
    private TextMeshProUGUI text;
    private Image image;

    private Vector3 textBasePosition;

    private void Awake()
    {
        image = GetComponentInChildren<Image>();
        text = GetComponentInChildren<TextMeshProUGUI>();
        
        image.enabled = false;
        text.enabled = false;
    }

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
    }

    public void OnRoomEvent(ERoomEvent _event, IntVector2 _gridPos, RoomType _type)
    {
        if (_event == ERoomEvent.GenerationDone)
        {
            var moduleDungeon = GetModule<Module_Dungeon>();
            // Floor and DungeonID are shown one-based, so floor 0 of dungeon 2 reads "1-3".
            StartCoroutine(DisplayMessage($"{moduleDungeon.DungeonName} \n {moduleDungeon.Floor + 1}-{moduleDungeon.DungeonID + 1}"));
        }

        if (_event == ERoomEvent.CombatEnd)
        {
            StartCoroutine(DisplayMessage("Room Cleared"));
        }
    }

    private IEnumerator DisplayMessage(string _message)
    {
        text.SetText(_message);
        text.enabled = true;
        // The text starts transparent so the later DOFade(1) can fade it in.
        text.color = new Color(1,1,1,0);
        
        //Fade in
        image.enabled = true;
        var tweener = image.DOFade(0.02f, .2f);

        // The text fade starts only after the image tween has finished.
        yield return new WaitUntil(() => !tweener.IsPlaying());

        text.DOFade(1, .65f);
        
        yield return new WaitForSeconds(1.5f);
        
        text.DOFade(0, .45f);
        image.DOFade(0, .45f);
        
        yield return new WaitForSeconds(.5f);
        
        text.enabled = false;
        image.enabled = false;


    }
    

}
