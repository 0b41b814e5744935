/*
 * Turns one script line into an inventory, clue, diary, collectible or task change and applies it
 * when run. Compile reads the command word to pick Type and whether the step removes. It then
 * reads the ID, an optional count and an optional sound, checking IDs against the project settings
 * and only logging errors. Execute later dispatches on Remove and Type to the matching GameMaster
 * call and always finishes in a single call.
 */
using System;
using UnityEngine;

namespace GameCommands
{
    [CommandCompilerData("AddTask")]
    [CommandCompilerData("AddClue")]
    [CommandCompilerData("RemoveItem")]
    [CommandCompilerData("PickItem")]
    [CommandCompilerData("PickItemQuiet")]
    [CommandCompilerData("AddCollectible")]
    [CommandCompilerData("AddDiary")]
    [CommandCompilerData("AddDiaryCenterScreen")]
    [CommandCompilerData("FinishTask")]
    [CommandCompilerData("PlaceClue")]
    public class PickItem : GameCommand
    {
        //using this for adding task also
        public enum ItemType{Item, Clue, Collectible, Diary, Task, PlaceClue};
        
        /// <summary>
        /// Compile sets this true only for AddDiaryCenterScreen; when true, Execute passes null in
        /// place of GameMaster.Instance.LastClickedSprite.
        /// </summary>
        public bool CenterScreen = false;

        public bool QuietPick = false;
        
        public ItemType Type;
        public string ItemID;
        /// <summary>
        /// Set from the third script word, where "all" stores int.MaxValue; it stays 1 when no
        /// count word is given.
        /// </summary>
        public int Count = 1;
        public bool Remove = false;
        
        /// <summary>
        /// Filled only when a fourth word names a clip; it stays null otherwise, and becomes null
        /// when the load finds nothing.
        /// </summary>
        AudioClip CustomSound = null;
        
        public override bool Execute()
        {
            // Only Item and Task can be removed; FinishTask arrives here as Task with Remove set,
            // and any other type only logs an error.
            if(Remove)
            {
                switch(Type)
                {
                    case ItemType.Item:
                        GameMaster.RemoveItem(ItemID, Count);
                        break;
                    case ItemType.Task:
                        GameMaster.FinishTask(ItemID);
                        break; 
                    default:
                        Debug.LogError("Wrong item type to remove!");
                        break;
                }
            }
            else
            {
                
                switch(Type)
                {
                    case ItemType.Clue:
                        GameMaster.AddClue(ItemID, true, CenterScreen ? null : GameMaster.Instance.LastClickedSprite, CustomSound, false);
                        break;
                    case ItemType.PlaceClue:
                        GameMaster.PlaceClue(ItemID);
                        break;
                    case ItemType.Collectible:
                        GameMaster.AddCollectible();
                        break;
                    case ItemType.Diary:
                        GameMaster.AddDiaryEntry(ItemID, CenterScreen ? null : GameMaster.Instance.LastClickedSprite);
                        break;
                    case ItemType.Item:
                        // A quiet pick passes neither a sprite nor a custom sound.
                        if(QuietPick)
                            GameMaster.PickItemQuiet(ItemID, Count);
                        else
                            GameMaster.PickItem(ItemID, CenterScreen ? null : GameMaster.Instance.LastClickedSprite, Count, CustomSound, false);
                        break;
                    case ItemType.Task:
                        GameMaster.AddTask(ItemID);
                        break; 
                }
            }
            return true;
        }

        public override void Compile(Compiler cc, string[] words)
        {
            // Each command word fixes Type; only RemoveItem and FinishTask set Remove, and only
            // PickItemQuiet sets QuietPick. PickItem itself matches no case and keeps Type at its
            // default, the first enum value, Item.
            switch(words[0])
            {
                case "PickItemQuiet":
                    this.Remove = false;
                    Type = ItemType.Item;
                    this.QuietPick = true;
                    break;
                case "RemoveItem":
                    this.Remove = true;
                    Type = ItemType.Item;
                    break;
                case "AddClue":
                    Type = ItemType.Clue;
                    break;
                case "PlaceClue":
                    Type = ItemType.PlaceClue;
                    break;
                case "AddCollectible":
                    Type = ItemType.Collectible;
                    break;
                case "AddDiary":
                case "AddDiaryCenterScreen":
                    Type = ItemType.Diary;
                    break;
                case "FinishTask":
                    this.Remove = true;
                    this.Type = PickItem.ItemType.Task;
                    break;
                case "AddTask":
                    this.Type = PickItem.ItemType.Task;
                    break;
            }
            
            switch (words[0])
            {
                case "AddDiaryCenterScreen":
                    this.CenterScreen = true;
                    break;
                default:
                    this.CenterScreen = false;
                    break;
            }
            
            
            //collectibles have no ID
            if(Type == ItemType.Collectible)
                return;
            
            
            // Every command except AddCollectible takes its ID from the second word.
            ItemID = words[1];
            
            switch(Type)
            {
                case ItemType.Clue:
                case ItemType.PlaceClue:
                    if(!TortadexProjectSettings.IsValidClue(ItemID))
                    {
                        Debug.LogError("Script contains invalid clue " + ItemID);    
                    }
                    break;
                case ItemType.Diary:
                    if(!TortadexProjectSettings.IsValidDiaryEntry(ItemID))
                    {
                        Debug.LogError("Script contains invalid diary " + ItemID);    
                    }
                    // Diary commands stop here, so any count or sound word after the ID is never
                    // read.
                    return;
                case ItemType.Item:
                    if(!TortadexProjectSettings.IsValidInventoryItem(ItemID))
                    {
                        Debug.LogError("Script contains invalid inventory item " + ItemID);    
                    }
                    break;
            }
            
            // Count and sound are optional trailing words: "PickItem key 3 click" gives Count 3
            // and loads Sounds/Objects/click.
            if(words.Length > 2)
            {
                if(words[2] == "all")
                {
                    Count = int.MaxValue;
                }
                else if(!int.TryParse(words[2], out Count))
                {
                    // A failed TryParse leaves Count at 0, and the sound word is then skipped by
                    // the return.
                    Debug.LogError("Script contains invalid number for inventory item " + ItemID);    
                    return;
                }
                
                // Only a count other than 1 is checked, so "all" on a nonstackable item is also
                // reported.
                if(Type == ItemType.Item && Count != 1 && !TortadexProjectSettings.IsStackableItem(ItemID))
                {
                    Debug.LogError("Script contains multiple item pickup for nonstackable item " + ItemID);     
                }
                
                
                //sound
                if(words.Length > 3)
                {
                    string AudioPath = words[3];
                    if(AudioPath != "null")
                    {
                        // A bare name is looked up under Sounds/Objects/, and a path already
                        // starting with Sounds/ is used as given; the word "null" keeps no custom
                        // sound.
                        if(!AudioPath.StartsWith("Sounds/"))
                            AudioPath = "Sounds/Objects/" + AudioPath;
                        AudioClip Desc = Resources.Load(AudioPath, typeof(AudioClip)) as AudioClip;
                        if(Desc == null)
                        {   
                            Debug.LogError("Can't find audio file " + AudioPath);
                        }
                        this.CustomSound = Desc;
                    }
                }
                
            }
        }
    }
}
