using System;
using System.Collections.Generic;

using UnityEngine;
/// <summary>
/// Puzzle where matching items need to be combined in pairs.
/// </summary>
public class PuzzlePairs : PuzzleBase
{

    #region members

    /// <summary>
    /// All the items that need to be found before getting the final item out.
    /// </summary>
    private List<PuzzlePairsItem> AllItems;

    /// <summary>
    /// The final item that appears after all puzzle pieces were combined
    /// </summary>
    public ScreenObject FinalItem;

    /// <summary>
    /// When player clicks a incorrect combining, this is the default text envoked from the TextBase.
    /// </summary>
    public string WrongAccessID;

    /// <summary>
    /// The last puzzle item that was clicked.
    /// </summary>
    protected PuzzlePairsItem LastItem = null;

    #endregion

    #region puzzle methods

    /// <summary>
    /// Searches all objects with class PuzzlePairsItem and sets this as their parent puzzle master.
    /// This makes sure internal reporting is working correctly.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        this.AllItems = Utils.SearchAllObjects<PuzzlePairsItem>(this.transform);

        foreach (PuzzlePairsItem p in this.AllItems){
            // Each item gets this puzzle as its PairMaster, so its clicks reach ReportClick.
            p.PairMaster = this;
        }
    }

    #region save/load

    /// <summary>
    /// Save all names for found items in this puzzle.
    /// </summary>
    /// <param name="node">Node.</param>
    protected override void OnSavePuzzle(XMLNode node)
    {
        node.DeleteNode("Pairs");
        XMLNode n = node.AddNode("Pairs");

        string s = string.Empty;

        foreach (PuzzlePairsItem p in this.AllItems)
        {
            if (p.Found)
            {
                // Each name is followed by ';'. Names must be unique and must not contain ';',
                // because loading splits on ';' and matches by name.
                s += p.name + ";";
            }
        } 

        // Content is written even when it is empty. Loading skips the empty entries.
        n.Content = s;
    }


    protected PuzzlePairsItem FindByName(string name)
    {
        foreach (PuzzlePairsItem p in this.AllItems)
        {
            if (p.name == name)
                return p;
        }

        return null;
    }


    /// <summary>
    /// Load names of already found items.
    /// </summary>
    /// <param name="node">Node.</param>
    protected override void OnLoadPuzzle(XMLNode node)
    {
        //Set the pieces in the start position and reset puzzle counting and whatnot.
        this.SetStartState();

        node = node.FindNode("Pairs");
        if (node != null)
        {
            string ids = node.Content;
            string[] pieceIds = ids.Split(';');
                
            foreach (string s in pieceIds)
            {
                if (string.IsNullOrEmpty(s))
                    continue;

                PuzzlePairsItem p = FindByName(s);
                if (p == null)
                {
                    Debug.LogError("Can't find saved piece " + s);
                }
                else
                {
                    p.Found = true;
                }

            }

        }

        // This calls the base method, because this class's StartPuzzle would clear the restored
        // Found flags.
        base.StartPuzzle();
    }

    #endregion

    /// <summary>
    /// Starts the puzzle.
    /// </summary>
    public override void StartPuzzle()
    {
        base.StartPuzzle();

        this.SetStartState();
    }


    /// <summary>
    /// Resets the puzzle. Only called when starting a new game.
    /// </summary>
    public override void ResetPuzzle()
    {
        this.SetStartState();
        base.ResetPuzzle();
    }

    /// <summary>
    /// Sets the winning state
    /// </summary>
    public override void SetWinState()
    {

        foreach (PuzzlePairsItem p in this.AllItems)
        {
            // Only paired items are marked found. Unpaired items keep their state.
            if (p.OppositeItem != null)
            {
                p.Found = true;
            }
        }
        // The base method is not called here.
        this.FinalItem.IsEnabled = true;
    }

    /// <summary>
    /// Sets the following items visible / not visible.
    /// </summary>
    public void SetStartState()
    {
        this.FinalItem.IsEnabled = false;
        // Clearing LastItem drops any half-made pair.
        this.LastItem = null;

        foreach (PuzzlePairsItem p in this.AllItems)
        {
            p.Found = false;
        }

    }


    /// <summary>
    /// Checks the state of the puzzle. Make sure all pairs (the ones with Opposite items) are
    /// set in the found state. After that, win the puzzler.
    /// </summary>
    protected void CheckWinState()
    {
        // This starts as true. With no unfound paired items, including when there are none at all,
        // Win is called.
        bool winning = true;

        //Check if the final item should be put visible
        foreach (PuzzlePairsItem p in this.AllItems)
        {
            //Check if this item is already found, and thus do not need to be checked
            if (p.Found)
                continue;

            //Items without pair are simply ignored
            if (p.OppositeItem == null)
                continue;

            //Check if pair is found as well
            winning = false;
            // One unfound paired item is enough to rule out a win.
            break;
        }

        if (winning)
            Win();

    }

    #endregion

    #region public methods

    /// <summary>
    /// Reports to this puzzle master that this item has been clicked.
    /// </summary>
    /// <param name="item">Item.</param>
    public void ReportClick(PuzzlePairsItem item)
    {
        if (this.Finished)
        {
            //We don't have issues around here any more..
            return;
        }

        // Found items are ignored, so one cannot start a new pair.
        if (item.Found)
            return;

        //-last item is null, this is the first in a possible pair
        if (this.LastItem == null)
        {
            this.LastItem = item;
            this.LastItem.Select = true;
            return;
        }

        //-this is the same last item, return
        if (this.LastItem == item)
            return;


        //-Check if we got correct opposite items, hide and show new item
        if (LastItem.OppositeItem == item)
        {
            // The first clicked item's text is used. If it has none, the second item's text is
            // used.
            string msg = LastItem.FoundTextID;
			if (string.IsNullOrEmpty(msg))
				msg = item.FoundTextID;
			
			if (string.IsNullOrEmpty(msg)) {
				Debug.LogError("No text for " + item.name, item);
			} else {
				GameMaster.ShowBlackBar( TextBase.GetText(msg));
			}

            //Make sure both items are deselected and out of the scene.
            LastItem.Select = false;
            LastItem.Found = true;
            item.Found = true;

            //Check if we're done with the puzzle
            CheckWinState();
            LastItem = null;
            return;
        }

        //See if a special failed text is set for these items, otherwise use the default
        string s = LastItem.PairAccessTextID;
        if (string.IsNullOrEmpty(s))
        {
            s = item.PairAccessTextID;
        }
        if (string.IsNullOrEmpty(s))
        {
            s = this.WrongAccessID;
        }
        GameMaster.ShowBlackBar(TextBase.GetText(s));

        //-if those won't fit together, deselect them
        LastItem.Select = false;
        // Both clicks are forgotten, so the next click starts a new pair.
        LastItem = null;
    }
    #endregion

}
