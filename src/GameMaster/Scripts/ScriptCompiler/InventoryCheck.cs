/*
 * Checks the player's inventory items, clues or diary entries against a list compiled from a
 * script command. Compile decodes the command word into flags (any or all; clue, diary or item;
 * placed clues). It then turns the arguments into ItemData entries, where an integer argument sets
 * the required count for the next name. Evaluate tests each entry through GameMaster and combines
 * the results as AND or OR.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace GameCommands
{
    [CommandCompilerData("PCHasClue")]
    [CommandCompilerData("PCHasAllDiary")]
    [CommandCompilerData("PCCluePlaced")]
    [CommandCompilerData("PCHas")]
    [CommandCompilerData("PCHasAll")]
    [CommandCompilerData("PCHasDiary")]
    [CommandCompilerData("PCHasAllClues")]
    public class InventoryCheck : BoolGameCondition
    {
        public struct ItemData
        {
            public bool IsClue;
            public bool IsDiary;
            public string ID;
            public int Count;
            public ItemData(string id, bool clue = false, bool diary = false, int count = 1)
            {
                ID = id;
                Count = count;
                IsClue = clue;
                IsDiary = diary;
            }
        }
        
        /// <summary>
        /// True for the PCHasAll variants, where every entry must match; otherwise one match is
        /// enough.
        /// </summary>
        public bool All = false;
        /// <summary>
        /// Only PCCluePlaced sets this, and Evaluate then ignores each entry's kind and asks
        /// whether the clue was placed.
        /// </summary>
        public bool CluePlaced = false;
        public List<ItemData> Items = new List<ItemData>();
        
        public override void Compile(Compiler cc, string[] words)
        {
            if(words.Length < 2)
                throw new Exception("No parameters for inventory test");
            
            All = words[0] == "PCHasAll" || words[0] == "PCHasAllClues" || words[0] == "PCHasAllDiary";
            bool isClue = words[0] == "PCHasClue" || words[0] == "PCHasAllClues" || words[0] == "PCCluePlaced";
            bool isDiary = words[0] == "PCHasDiary" || words[0] == "PCHasAllDiary";
            bool isItem = !(isClue || isDiary);

            CluePlaced = words[0] == "PCCluePlaced";
            bool countw = false;
            int ct = 1;
            // "PCHas 3 key rope" yields key with count 3 and rope with count 1, because the count
            // resets after each name.
            for(int i = 1; i < words.Length; ++i)
            {
                string word = words[i];
                int number;
                // countw stops a second number from becoming the count: in "PCHas 2 5 key", the 5
                // is validated as a name, and if it is invalid it is logged and resets the count,
                // so key gets count 1.
                if(!countw && int.TryParse(word, out number))
                {
                    ct = number;
                    countw = true;
                    continue;
                }
                bool val = isClue && TortadexProjectSettings.IsValidClue(word) || isDiary && TortadexProjectSettings.IsValidDiaryEntry(word) || isItem && TortadexProjectSettings.IsValidInventoryItem(word);
                // An invalid name is skipped and also drops any pending count, so the count does
                // not carry over to the next name.
                if(!val)
                {
                    Debug.LogError(word + " is not valid inventory item or clue!");
                    countw = false;
                    ct = 1;
                    continue;
                }

                if(isClue||isDiary)
                {
                    if(ct != 1)
                        Debug.LogWarning("Warning, clue " + word + " has set number, this is valid only for the inventory!");
                }
                
                Items.Add(new ItemData(word, isClue, isDiary, ct));
                ct = 1;
                countw = false;
            }
        }
        public override bool Evaluate()
        {
            foreach(var i in Items)
            {
                bool has = false;
                if(CluePlaced)
                    has = GameMaster.CluePlaced(i.ID);
                else
                    has = i.IsDiary && GameMaster.HasDiaryEntry(i.ID) || i.IsClue && GameMaster.HasClue(i.ID) || !i.IsClue && !i.IsDiary && GameMaster.HasItem(i.ID, i.Count);
                
                // The loop exits early on the first miss for an All check and on the first hit for
                // an any check.
                if(All && !has)
                    return false;
                if(!All && has)
                    return true;
            }
            // Reaching here means no early exit happened, so for All every entry matched (also
            // true when Items is empty); otherwise nothing matched.
            if(All)
                return true;
            return false;
        }
    }
}
