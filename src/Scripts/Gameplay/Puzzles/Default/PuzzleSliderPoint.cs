/*
 * A clickable junction in the slider puzzle. It shows its sprite only while hovered, forwards
 * clicks to its PuzzleSlider, and keeps the lines that meet at it. Position is cached from the
 * transform in Awake and is used for its own distance checks and by the lines' projections.
 * UnfinishedCount and ClosestLine both treat a line as still to do while its game object is
 * inactive, so only those lines are counted or searched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleSliderPoint : ScreenObject
{
    [Serializable]
    public class PuzzleSliderLineConnection
    {
        public PuzzleSliderLine Line1;
        public PuzzleSliderLine Line2;
    }

    public List<PuzzleSliderLine> Lines = new List<PuzzleSliderLine>();
    public List<PuzzleSliderLineConnection> Connections = new List<PuzzleSliderLineConnection>();

    /// <summary>
    /// Set once in Awake; moving the transform afterwards does not update it.
    /// </summary>
    public Vector2 Position;

    public PuzzleSlider PuzzleMaster;

    public string ID;
    protected Sprite SpritePoint;

    public override void OnMouseEnter(Sprite sprite, float x, float y)
    {
        base.OnMouseEnter(sprite, x, y);
        SpritePoint.renderer.enabled = true;
    }

    public override void OnMouseExit(float x, float y)
    {
        base.OnMouseExit(x, y);
        SpritePoint.renderer.enabled = false;
    }

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        PuzzleMaster.PointClicked(this);
    }

    public int UnfinishedCount
    {
        get
        {
            int count = 0;
            foreach (PuzzleSliderLine l in Lines)
            {
                if (!l.Activated)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public PuzzleSliderLine ClosestLine(float x, float y)
    {
        // Returns null when Lines is empty or every line is already activated; on equal distances
        // the earlier line in the list wins.
        PuzzleSliderLine best = null;
        float closestDistance = float.MaxValue;

        foreach (PuzzleSliderLine l in Lines)
        {
            if (l.Activated)
            {
                continue;
            }

            float currentDistance = l.Distance(x, y);
            if (currentDistance < closestDistance)
            {
                closestDistance = currentDistance;
                best = l;
            }
        }

        return best;
    }

    public float Distance(float x, float y)
    {
        return Mathf.Sqrt((x - Position.x) * (x - Position.x) + (y - Position.y) * (y - Position.y));
    }

    protected override void Awake()
    {
        base.Awake();
        Position = transform.position;
    }

    protected override void Start()
    {
        base.Start();
        SpritePoint = GetComponent<Sprite>();
        // The highlight sprite stays hidden until the mouse enters.
        SpritePoint.renderer.enabled = false;
        SpritePoint.IsClickable = true;
    }
}
