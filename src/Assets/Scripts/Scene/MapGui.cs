/*
 * Shows one block of map locations at a time and lets the player page through the unlocked blocks.
 * Start opens on the block containing GameMaster.LastLocation, plays the open sound and wires the
 * close, previous and next buttons. The CurrentBlock setter is the single place that picks the
 * block: it skips locked ones and enables only the chosen block, with its name shown. The paging
 * buttons are active only when more than one block is unlocked.
 */
using UnityEngine;

public class MapGui : ScreenObject
{
    [HideInInspector]
    public Sprite LockedIcon;

    public AudioClip MapOpenSound;

    public MapLocationBlock[] AllBlocks;

    public ScreenText LocationName;

    public ScreenButton PreviousButton;

    public ScreenButton NextButton;

    protected int _currentBlock = -1;

    protected int CurrentBlock
    {
        get { return _currentBlock; }
        set
        {
            // Out-of-range input is clamped first, so -1 from a failed location lookup opens block
            // 0.
            value = Mathf.Clamp(value, 0, AllBlocks.Length - 1);
            int failsafe = 0;
            // Walks forward and wraps past the end: with 4 blocks and blocks 2 and 3 locked, 2
            // goes to 3, then to 0.
            while (!IsBlockUnlocked(value))
            {
                // dont show disabled blocks
                value++;
                failsafe++;

                if (value >= AllBlocks.Length)
                {
                    value = 0;
                }

                // After ten full rounds without finding an unlocked block, the walk stops at block
                // 0 with an error.
                if (failsafe > AllBlocks.Length * 10)
                {
                    Debug.LogError("Sanity break in map - all blocks are locked!");
                    value = 0;
                    break;
                }
            }
            _currentBlock = value;
            ShowLocationBlock(AllBlocks[_currentBlock]);
        }
    }

    /// <summary>
    /// Asks the block each time, and the block recomputes its status on every query.
    /// </summary>
    protected bool IsBlockUnlocked(int idx)
    {
        MapLocationBlock loc = AllBlocks[idx];
        return loc.IsAvailable;
    }

    protected void SetupLocationBlock(MapLocationBlock block)
    {
        block.IsEnabled = true;
        LocationName.LocalizedTextID = block.MapBlockNameID;
    }

    protected int BlockIndex(MapLocation block)
    {
        if (block == null)
        {
            return -1;
        }
        for (int i = 0; i < AllBlocks.Length; i++)
        {
            if (AllBlocks[i] == block)
            {
                return i;
            }
        }
        return -1;
    }

    protected void ShowLocationBlock(MapLocationBlock block)
    {
        foreach (MapLocationBlock b in AllBlocks)
        {
            bool show = b == block;
            if (show)
            {
                SetupLocationBlock(b);
            }
            else
            {
                b.IsEnabled = show;
            }
        }
        // A null block leaves every block disabled, so the first block is set instead through
        // CurrentBlock.
        if (block == null)
        {
            Debug.LogWarning("null block location set, setting first block");
            if (AllBlocks.Length == 0)
            {
                Debug.LogError("no block1");
            }
            else
            {
                CurrentBlock = 0;
            }
        }
    }

    protected int GetBlockIndexForLocation(string location)
    {
        for (int i = 0; i < AllBlocks.Length; i++)
        {
            MapLocationBlock block = AllBlocks[i];
            if (block.ContainsLocation(location))
            {
                return i;
            }
        }
        return -1;
    }

    protected MapLocationBlock GetBlockForLocation(string location)
    {
        foreach (MapLocationBlock block in AllBlocks)
        {
            if (block.ContainsLocation(location))
            {
                return block;
            }
        }
        return null;
    }

    protected override void Start()
    {
        base.Start();
        string lastLocation = GameMaster.LastLocation;
        CurrentBlock = GetBlockIndexForLocation(lastLocation);

        ScreenButton closeButton = GetSubobject("closebutton", false) as ScreenButton;
        closeButton.UserClick = (x) =>
            {
                GameMaster.ReturnToPreviousLocation();
            };

        SoundManager.PlaySound(MapOpenSound);

        PreviousButton.UserClick = (x) =>
        {
            int block = CurrentBlock;
            block--;
            if (block < 0)
            {
                block = AllBlocks.Length - 1;
            }
            // Steps down with wraparound: from block 2, with block 1 locked and 0 unlocked, 1 goes
            // to 0; the loop stops if it reaches the current block again.
            while (block != CurrentBlock && !IsBlockUnlocked(block)) // the setter skips locked blocks upward only
            {
                block = (block + AllBlocks.Length - 1) % AllBlocks.Length;
            }
            CurrentBlock = block;
        };
        NextButton.UserClick = (x) =>
        {
            int block = CurrentBlock;
            block++;
            if (block >= AllBlocks.Length)
            {
                block = 0;
            }
            // No locked check is needed here, since the setter skips locked blocks upward.
            CurrentBlock = block;
        };
        int unlocked = 0;
        for (int i = 0; i < AllBlocks.Length; i++)
        {
            if (IsBlockUnlocked(i))
            {
                unlocked++;
            }
        }
        bool shouldShow = unlocked > 1;
        PreviousButton.ButtonActive = shouldShow;
        NextButton.ButtonActive = shouldShow;
    }
}
